/*
 * Exercises the sprite-animation, mesh-deform and small utility scripts inside the Scene test
 * base: each test builds objects with Make, advances time with Host.Step or Host.Run, then checks
 * fields, material values, transforms or recorded gizmos. The atlas and pattern reader objects are
 * built first, and the players and sprite setters are pointed at them to get parsed data. Private
 * reads non-public playback fields such as pNo, add and nowtime so direction and position within
 * an act can be checked directly.
 */
using System;
using UnityEngine;
using Xunit;

public class ControlPointTests : Scene
{
	/// <summary>
	/// Reassigned by every call to Readers, so the helpers below always link to the latest reader
	/// objects.
	/// </summary>
	GameObject atlas, pattern;

	/// <summary>
	/// Passing patternText swaps the default pattern.txt data for inline text.
	/// </summary>
	void Readers(TextAsset patternText = null)
	{
		atlas = Make("Atras", g => g.AddComponent<AtrasRead>().txtDataFile = Data("atlas.json"));
		pattern = Make("Pattern", g => g.AddComponent<ActPatternRead>().txtDataFile = patternText ?? Data("pattern.txt"));
	}

	/// <summary>
	/// Builds fresh readers and one sprite whose ActPattern2D plays from act number act and whose
	/// AtrasSet2D reads the atlas reader.
	/// </summary>
	ActPattern2D Player(int act, TextAsset patternText = null)
	{
		Readers(patternText);
		return Make("Sprite", g =>
		{
			g.AddComponent<MeshRenderer>();
			var p = g.AddComponent<ActPattern2D>();
			p.patternObj = pattern;
			p.firstActNo = act;
			g.AddComponent<AtrasSet2D>().AtrasReaderObj = atlas;
		}).GetComponent<ActPattern2D>();
	}

	/// <summary>
	/// Allows 0.001 for float drift: five 0.02 steps toward 0.1 may sum to 0.0999999, which is not
	/// below 0.099, so the loop stops there instead of stepping on to 0.12.
	/// </summary>
	static void RunTo(float time) { while (Time.time < time - 0.001f) Host.Step(0.02f); }

	[Fact]
	public void PatternReaderParsesHeadersAndFrameGroups()
	{
		Readers();
		Host.Step();
		var r = pattern.GetComponent<ActPatternRead>();
		Assert.True(r.loadOk);
		// The default pattern file holds four acts with these types in this order, and act 1 names
		// act 2 as its next act.
		Assert.Equal(new[] { "loop", "next", "stop", "revloop" }, Array.ConvertAll(r.act, a => a.type));
		Assert.Equal(2, r.act[1].nextAct);
		Assert.Equal(3, r.act[3].pattern.Length);
		var f = r.act[3].pattern[1];
		Assert.Equal(new[] { 2f, 0.2f, 1f, 50f, 0f }, new[] { f.no, f.time, f.hold, f.ofsX, f.ofsY });
		// The inline text shows the parsed layout: a bracketed header per act, frame lines in the
		// field order checked above (no, time, hold, ofsX, ofsY), and a dashed line closing each
		// act.
		Readers(new TextAsset("[0,a,loop,0]\n1,0.1,1,0,0,\n-----\n[1,b,stop,0]\n2,0.1,1,0,0,\n-----\n"));
		Host.Step();
		r = pattern.GetComponent<ActPatternRead>();
		Assert.Equal(new[] { "a", "b" }, Array.ConvertAll(r.act, a => a.name));
	}

	[Fact]
	public void AtlasReaderReadsFramesAndTextureSize()
	{
		Readers();
		Host.Step();
		var r = atlas.GetComponent<AtrasRead>();
		Assert.Equal(8, r.atrasCount);
		// Frame 5 covers 128 by 64 pixels starting at (128, 128) in a 256 by 256 texture; the next
		// test's numbers follow from this.
		Assert.Equal((256, 256), (r.TexsizeX, r.TexsizeY));
		var d = r.atrasData[5];
		Assert.Equal((128, 128, 128, 64), (d.uvX0, d.uvY0, d.sizeX, d.sizeY));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AtlasFrameSetsUvAndFitsScale(bool gui)
	{
		Readers();
		var sprite = Make("Sprite", g =>
		{
			g.transform.localPosition = new Vector3(1, 1, 1);
			g.transform.localScale = new Vector3(2, 2, 2);
			g.AddComponent<MeshRenderer>();
			var s = g.AddComponent<AtrasSet2D>();
			s.AtrasReaderObj = atlas;
			s.atrasNo = 5; s.scaleFit = true; s.GuiMesh = gui; s.offsetX = 0.5f; s.offsetY = 0.25f;
		});
		Host.Step();
		var m = sprite.GetComponent<Renderer>().material;
		// Offset x is 128/256 = 0.5 and offset y is 1 - (128 + 64)/256 = 0.25, the frame's bottom
		// edge counted up from the texture's bottom; scale is 128/256 by 64/256.
		Assert.Equal(new Vector2(0.5f, 0.25f), m.mainTextureOffset);
		Assert.Equal(new Vector2(0.5f, 0.25f), m.mainTextureScale);
		// In plain mode the 128 by 64 pixels become 1.28 by 0.64 on x and y and z keeps its 2; in
		// GUI mode x and z take the size doubled and y keeps its 2.
		var fit = gui ? new Vector3(2.56f, 2, 1.28f) : new Vector3(1.28f, 0.64f, 2);
		Assert.Equal(fit, sprite.transform.localScale);
		// Starting from (1, 1, 1), offsetX is added to x and offsetY to y, or to z in GUI mode.
		Assert.Equal(gui ? new Vector3(1.5f, 1, 1.25f) : new Vector3(1.5f, 1.25f, 1), sprite.transform.localPosition);
		var set = sprite.GetComponent<AtrasSet2D>();
		// Switching away and back must give the same scale, so each fit starts afresh rather than
		// compounding on the last fitted scale.
		set.SetAtrasNo(1);
		set.SetAtrasNo(5);
		Assert.Equal(fit, sprite.transform.localScale);
	}

	[Fact]
	public void PlayerShowsFramesWithOffsetsAndChainsActs()
	{
		var p = Player(1);
		var set = p.GetComponent<AtrasSet2D>();
		RunTo(0.1f);
		Assert.Equal((4, 0.1f), (set.atrasNo, set.offsetY));
		RunTo(0.5f);
		Assert.Equal((5, 0.2f), (set.atrasNo, set.offsetY));
		// Frame 5's uv offset, the same as in the fit test, shows the player drives AtrasSet2D's
		// material.
		Assert.Equal(new Vector2(0.5f, 0.25f), p.GetComponent<Renderer>().material.mainTextureOffset);
		RunTo(0.7f);
		Assert.Equal(6, set.atrasNo);
		// By 3 s act 1 has handed over to its next act 2, the stop act, which holds frame 7.
		RunTo(3f);
		Assert.Equal(7, set.atrasNo);
		p.PatternSet(3);
		RunTo(3.3f);
		Assert.Equal(-0.5f, set.offsetX);
	}

	[Fact]
	public void LoopActRestartsAtItsFirstFrame()
	{
		var p = Player(0);
		RunTo(0.7f);
		// The cast drops the blend fraction that hold-0 frames add, leaving the frame number.
		Assert.Equal(3, (int)p.value);
		RunTo(0.95f);
		Assert.Equal(0, (int)p.value);
	}

	[Fact]
	public void StopActHoldsItsLastFrameUntilAnotherActIsSet()
	{
		var p = Player(2);
		RunTo(2f);
		Assert.Equal(7, (int)p.value);
		p.PatternSet(0);
		RunTo(2.3f);
		Assert.Equal(1, (int)p.value);
	}

	[Fact]
	public void RevloopActPlaysBackThroughFrameZeroThenForward()
	{
		var p = Player(3);
		RunTo(0.75f);
		// add is the play direction, -1 while running backward; pNo is the index in the act's
		// frame list, so at 1.4 s the act has reached index 0 and turned forward.
		Assert.Equal((3, -1), ((int)p.value, Private<int>(p, "add")));
		RunTo(0.97f);
		Assert.Equal(2, (int)p.value);
		RunTo(1.2f);
		Assert.Equal(0, (int)p.value);
		RunTo(1.4f);
		Assert.Equal((0, 1), (Private<int>(p, "pNo"), Private<int>(p, "add")));
	}

	[Fact]
	public void HoldZeroBlendsTowardTheNextFrameInEitherDirection()
	{
		var p = Player(1);
		RunTo(0.1f);
		// Act 1's first frame has hold 0, so value moves from 4 toward frame 5 by nowtime divided
		// by 0.3.
		Assert.Equal(4 + Private<float>(p, "nowtime") / 0.3f, p.value, 4);
		p = Player(0, new TextAsset("blend\n[0,r,revloop,0]\n0,0.1,1,0,0,\n2,1,0,0,0,\n4,0.1,1,0,0,\n-----\n"));
		RunTo(2f);
		Assert.Equal((1, -1), (Private<int>(p, "pNo"), Private<int>(p, "add")));
		// The inline act's middle frame lasts 1 s with hold 0, so the expected value lies between
		// frame numbers 0 and 2 according to nowtime; the range check keeps the sample away from
		// both whole frames so a real blend is seen.
		Assert.Equal(2 - 2 * (1 - Private<float>(p, "nowtime")), p.value, 4);
		Assert.InRange(p.value, 0.2f, 1.8f);
	}

	/// <summary>
	/// Builds two atlas-linked planes and an ActPattern2D_2Plane that drives them from the pattern
	/// reader.
	/// </summary>
	ActPattern2D_2Plane TwoPlanes(int act)
	{
		Readers();
		GameObject Plane(string n) => Make(n, g => { g.AddComponent<MeshRenderer>(); g.AddComponent<AtrasSet2D>().AtrasReaderObj = atlas; });
		var planes = new[] { Plane("p0"), Plane("p1") };
		return Make("Two", g => { var t = g.AddComponent<ActPattern2D_2Plane>(); t.planeObj = planes; t.patternObj = pattern; t.firstActNo = act; }).GetComponent<ActPattern2D_2Plane>();
	}

	[Fact]
	public void TwoPlanesCrossFadeOnFrameChangeAtTenfoldTimes()
	{
		var two = TwoPlanes(0);
		GameObject p0 = two.planeObj[0], p1 = two.planeObj[1];
		RunTo(1.9f);
		Assert.Equal((0, 0f), (p0.GetComponent<AtrasSet2D>().atrasNo, p1.GetComponent<Renderer>().material.color.a));
		RunTo(3.2f);
		Assert.Equal((1, 0), (p0.GetComponent<AtrasSet2D>().atrasNo, p1.GetComponent<AtrasSet2D>().atrasNo));
		// Mid-fade, p1's alpha equals pat and p0's is its complement, so the two alphas sum to 1.
		Assert.InRange(two.pat, 0.3f, 0.7f);
		Assert.Equal(two.pat, p1.GetComponent<Renderer>().material.color.a, 3);
		Assert.Equal(1 - two.pat, p0.GetComponent<Renderer>().material.color.a, 3);
	}

	[Fact]
	public void TwoPlanesPlayReverseFramesAtTenfoldTimesToo()
	{
		var two = TwoPlanes(3);
		while (Private<int>(two, "add") != -1) Host.Step(0.02f);
		RunTo(Time.time + 1.5f);
		Assert.Equal(2, Private<int>(two, "pNo"));
		RunTo(Time.time + 6f);
		Assert.Equal(1, Private<int>(two, "add"));
	}

	static Mesh MeshOf(params Vector3[] v)
	{
		var uv = new Vector2[v.Length];
		// Each vertex's u coordinate is its index, so vertex 0 reads the weight map's first pixel
		// and vertex 1 the second, as the weight-map test shows.
		for (int i = 0; i < v.Length; i++) uv[i] = new Vector2(i, 0);
		return new Mesh { vertices = v, uv = uv };
	}

	static MeshDeform3_wait2 Deform(Mesh mesh, params dammyBone[] bones) => Make("Deform", g =>
	{
		g.AddComponent<MeshFilter>().mesh = mesh;
		g.AddComponent<MeshDeform3_wait2>().bone = bones;
	}).GetComponent<MeshDeform3_wait2>();

	/// <summary>
	/// The bone's scale of 2 sets the distance at which weights run out in the deform test.
	/// </summary>
	static dammyBone Bone(Vector3 at, Texture2D map = null) => new dammyBone
	{
		percent = 0.5f, weightMap = map,
		targetObject = Make("Bone", g => { g.AddComponent<MeshRenderer>(); g.transform.position = at; g.transform.localScale = new Vector3(2, 2, 2); })
	};

	[Fact]
	public void DeformMovesVerticesWithTheBoneByDistanceWeight()
	{
		var mesh = MeshOf(Vector3.zero, new Vector3(2, 0, 0), new Vector3(1.5f, 0, 0));
		var bone = Bone(Vector3.zero);
		var d = Deform(mesh, bone);
		Assert.False(bone.targetObject.GetComponent<Renderer>().enabled);
		// Weight falls with distance from the bone: 0 away gives 1, 1.5 away gives 0.5, and 2
		// away, equal to the bone's scale, adds no entry.
		Assert.Equal(new[] { 1f }, d.meshwait[0].m);
		Assert.Empty(d.meshwait[1].m);
		Assert.Equal(new[] { 0.5f }, d.meshwait[2].m);
		bone.targetObject.transform.position = new Vector3(1, 0, 0);
		Host.Step();
		// Moving the bone by 1 on x moves each vertex by its weight: 0 goes to 1, 1.5 goes to 2,
		// and 2 stays.
		Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 0, 0) }, mesh.vertices);
	}

	[Fact]
	public void WeightMapRedChannelWeightsAreNormalisedOnlyPastOne()
	{
		Texture2D Map(float a, float b) { var t = new Texture2D(2, 1); t.SetPixel(0, 0, new Color(a, 0, 0)); t.SetPixel(1, 0, new Color(b, 0, 0)); return t; }
		// Both bones sit 50 units off, so the weights come from the red channel; vertex 0's reds
		// sum to 1.4 and are divided by it, while vertex 1's sum of 0.5 is kept as is.
		var d = Deform(MeshOf(Vector3.zero, Vector3.one), Bone(new Vector3(50, 0, 0), Map(0.8f, 0.3f)), Bone(new Vector3(-50, 0, 0), Map(0.6f, 0.2f)));
		Assert.Equal(0.8f / 1.4f, d.meshwait[0].m[0], 4);
		Assert.Equal(0.6f / 1.4f, d.meshwait[0].m[1], 4);
		Assert.Equal(new[] { 0.3f, 0.2f }, d.meshwait[1].m);
	}

	[Fact]
	public void AxisGizmoDrawsThreeArrowsAndASphereOnlyWhenEnabled()
	{
		var p = Make("Point", g => { g.AddComponent<ControlPoint.js>(); g.transform.position = new Vector3(1, 2, 3); });
		Host.DrawGizmos();
		// One sphere plus five entries per arrow makes 16; entry 1 starts the blue z arrow and
		// entry 11 the red x arrow, each ending 0.5 from the point.
		Assert.Equal(16, Host.gizmos.Count);
		Assert.Equal(("Sphere", 0.05f), (Host.gizmos[0].kind, Host.gizmos[0].values[0]));
		Assert.Equal((Color.blue, new Vector3(1, 2, 3.5f)), (Host.gizmos[1].color, Host.gizmos[1].to));
		Assert.Equal((Color.red, new Vector3(1.5f, 2, 3)), (Host.gizmos[11].color, Host.gizmos[11].to));
		Host.gizmos.Clear();
		p.GetComponent<ControlPoint.js>().enabled = false;
		Host.DrawGizmos();
		Assert.Empty(Host.gizmos);
	}

	[Fact]
	public void HomeOrEscapeQuits()
	{
		Make("End", g => g.AddComponent<appliEnd>());
		Host.Step();
		Assert.False(Host.quitRequested);
		Host.keys.Add(KeyCode.Home);
		Host.Step();
		Assert.True(Host.quitRequested);
	}

	[Fact]
	public void ClickTurnsTowardThePointAndGlidesThere()
	{
		Make("Camera", g => { g.tag = "MainCamera"; g.AddComponent<Camera>(); g.transform.position = new Vector3(0, 10, 0); g.transform.rotation = Quaternion.Euler(90, 0, 0); });
		var mover = Make("Mover", g => { g.transform.position = Vector3.up; g.AddComponent<clickCheck>().smooth = 5; });
		// Without a click, ten frames leave the mover in place.
		Host.Run(10);
		Assert.Equal(Vector3.up, mover.transform.position);
		// The mover is 9 units below a camera looking straight down; x is that depth times tan 30°
		// times 1080/1920, the expected point under the click.
		float x = 9 * Mathf.Tan(30 * Mathf.Deg2Rad) * 1080f / 1920f;
		Mouse(new Vector2(1080, 960), true);
		Host.Step(0.02f);
		// smooth 5 times the 0.02 s step gives 0.1, so the first frame covers a tenth of the way,
		// while the mover already faces +x.
		Assert.Equal(new Vector3(x * 0.1f, 1, 0), mover.transform.position);
		Assert.Equal(Vector3.right, mover.transform.forward);
		Mouse(new Vector2(1080, 960), false);
		// After release the glide continues until the clicked point is reached.
		Host.Run(200);
		Assert.Equal(new Vector3(x, 1, 0), mover.transform.position);
	}

	[Fact]
	public void SoundPlaysAtStartAndOnCollision()
	{
		var a = AudioClip.Create("start", 44100, 1, 44100, false);
		var b = AudioClip.Create("hit", 44100, 1, 44100, false);
		var go = Make("Se", g => { var s = g.AddComponent<sePlay>(); s.se_Clip[0] = a; s.se_Clip[1] = b; });
		var src = go.GetComponent<AudioSource>();
		// sePlay's AudioSource already holds and plays clip 0 right after Make.
		Assert.Equal(a, src.clip);
		Assert.True(src.isPlaying);
		go.SendMessage("OnCollisionEnter", new Collision(null));
		Assert.Equal(b, src.clip);
	}

	[Fact]
	public void SideScrollFitsCameraArrowsAndResetButtonsToTheScreen()
	{
		var cam = Make("Camera", g => { g.tag = "MainCamera"; g.AddComponent<Camera>(); g.transform.position = new Vector3(0, 1, 10); g.transform.rotation = Quaternion.Euler(0, 180, 0); });
		GameObject L = new GameObject("L"), R = new GameObject("R"), LR = new GameObject("LR"), RR = new GameObject("RR");
		LR.transform.position = new Vector3(0, 0, 2);
		RR.transform.position = new Vector3(0, 0, -2);
		var gui = Make("GUI", g => { var s = g.AddComponent<sideScrollSet>(); s.L_allow = L; s.R_allow = R; s.L_reset = LR; s.R_reset = RR; });
		for (int turn = 0; turn < 2; turn++)
		{
			Host.Step();
			// aspect is height over width; the second pass uses 1920 by 1080, where aspect 0.5625
			// gives a 22.8125° view and camera height 1.5625.
			float aspect = (float)Screen.height / Screen.width, camAspect = 1 / aspect;
			Assert.Equal(20 + 5 * aspect, cam.GetComponent<Camera>().fieldOfView, 4);
			Assert.Equal(1 + aspect, cam.transform.position.y, 4);
			// h and w are the half-height and half-width of the view 10 units out, where the GUI
			// and arrows sit; top is the height, in those units, of the row 100 pixels below the
			// screen top.
			float h = 10 * Mathf.Tan((20 + 5 * aspect) * Mathf.Deg2Rad / 2), w = h * camAspect, top = (2 * (Screen.height - 100f) / Screen.height - 1) * h;
			Assert.Equal(new Vector3(0, 1 + aspect - h, 0), gui.transform.position);
			Assert.Equal(new Vector3(w, 1 + aspect - h, 0), L.transform.position);
			Assert.Equal(new Vector3(-w, 1 + aspect - h, 0), R.transform.position);
			// The camera looks along -z, so the screen's left edge is at +x; each reset sits at its
			// own depth (8 and 12 from the camera), 100 pixels below the top.
			Assert.Equal(new Vector3(0.8f * w, 1 + aspect + 0.8f * top, 2), LR.transform.position);
			Assert.Equal(new Vector3(-1.2f * w, 1 + aspect + 1.2f * top, -2), RR.transform.position);
			Screen.SetResolution(1920, 1080, false);
		}
	}
}
