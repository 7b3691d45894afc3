/*
 * Exercises small components and tools against the test host: camera and screen shots checked by
 * reading back the PNG files they write, object lifetime and pooling, the quake shake, UI root
 * sizing, the ball generator, model defaults and skinned-mesh inflation. Tests advance the host
 * with Host.Step or Host.Run and assert after a set number of frames, so changing a component's
 * timing moves these counts.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class ToolsTests : Scene
{
	/// <summary>
	/// Made once for the class; every shot file these tests write goes under it.
	/// </summary>
	static readonly string dir = Directory.CreateTempSubdirectory("shots").FullName;

	/// <summary>Width, height and the top-left pixel of a PNG the program wrote.</summary>
	static (int w, int h, Color32 first) Png(string file)
	{
		byte[] b = File.ReadAllBytes(file);
		// The first four bytes must match the PNG signature before anything is parsed.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, b[..4]);
		int Int(int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
		// Assumes IDAT directly follows IHDR: the 8-byte signature plus IHDR (4 length, 4 type, 13
		// data, 4 CRC) ends at 33, so the next chunk's length is at 33, its type at 37 and its
		// data at 41.
		int idat = 33 + 4;
		var raw = new MemoryStream();
		new ZLibStream(new MemoryStream(b, idat + 4, Int(idat - 4)), CompressionMode.Decompress).CopyTo(raw);
		byte[] p = raw.ToArray();
		// Width and height are the first IHDR fields, at 16 and 20; inflated row data starts with
		// a filter byte, so the first pixel is bytes 1 to 4, assuming 8-bit RGBA.
		return (Int(16), Int(20), new Color32(p[1], p[2], p[3], p[4]));
	}

	/// <summary>
	/// Value equality lets Assert.Equal compare pixels; inside this class the name hides
	/// UnityEngine.Color32.
	/// </summary>
	public record struct Color32(byte r, byte g, byte b, byte a);

	[Fact]
	public void CameraShotRendersIntoAFilmRingAndWritesTheFirstFilm()
	{
		var films = new[] { Make("Film0", g => g.AddComponent<UnityEngine.UI.RawImage>()), Make("Film1", g => g.AddComponent<UnityEngine.UI.RawImage>()) };
		var finder = Make("Finder", g => { g.AddComponent<MeshRenderer>(); g.transform.localScale = new Vector3(4, 1, 1); });
		var go = Make("Shot", g =>
		{
			var s = g.AddComponent<CameraShot>();
			s.film = films; s.finder = finder; s.pictureSize = new Vector2(8, 4); s.Filename = Path.Combine(dir, "film.png");
		});
		var cam = go.GetComponent<Camera>();
		var shot = go.GetComponent<CameraShot>();
		// The first film is the starting target, and the finder keeps the 8 by 4 picture shape: x
		// scale 4 gives y 4 * 4 / 8 = 2.
		Assert.Equal((films[0].GetComponent<UnityEngine.UI.RawImage>().texture, 2f), (cam.targetTexture, finder.transform.localScale.y));
		shot.Shot();
		Assert.Equal(films[1].GetComponent<UnityEngine.UI.RawImage>().texture, cam.targetTexture);
		shot.Shot();
		cam.backgroundColor = Color.red;
		cam.Render();
		shot.Shutter();
		Host.Step();
		shot.OutputFile();
		// The file has the picture size, not the camera's, and its top-left pixel is the red just
		// rendered.
		Assert.Equal((8, 4, new Color32(255, 0, 0, 255)), Png(shot.Filename));
		Host.DrawGizmos();
		Assert.Equal(("Frustum", 11), (Host.gizmos[0].kind, Host.gizmos.Count));
		// Drawing gizmos leaves Gizmos.matrix at identity afterwards.
		Assert.Equal(Matrix4x4.identity.m00, Gizmos.matrix.m00);
	}

	[Fact]
	public void ScreenShotWritesAreaMaxSizeAndGameViewCapturesWithACounter()
	{
		// A portrait 18 by 32 screen; the counter numbers the three captures below 0, 1 and 2.
		Screen.SetResolution(18, 32, false);
		var go = Make("Camera", g => { var s = g.AddComponent<EasyScreenShot>(); s.Filename = Path.Combine(dir, "shot"); s.pictureSize = new Vector2(6, 4); s.maxScale = 16; s.gameViewScale = 9; });
		var shot = go.GetComponent<EasyScreenShot>();
		var cam = go.GetComponent<Camera>();
		cam.backgroundColor = Color.green;
		shot.areaCap = true;
		Host.Step();
		shot.On = true;
		Host.Step();
		shot.GameViewCap = true;
		Host.Step();
		Assert.Equal((6, 4, new Color32(0, 0, 0, 255)), Png(shot.Filename + "0.png"));
		Assert.Equal((9, 16), (Png(shot.Filename + "1.png").w, Png(shot.Filename + "1.png").h));
		// The game view capture is 72 by 128, four times the 18 by 32 screen.
		Assert.Equal((72, 128), (Png(shot.Filename + "2.png").w, Png(shot.Filename + "2.png").h));
		// After capturing, the camera's background and target texture are as before.
		Assert.Equal((3, Color.green, (RenderTexture)null), (shot.counter, cam.backgroundColor, cam.targetTexture));
		Host.DrawGizmos();
		// Frame gizmos are drawn only while drawFrame is on.
		Assert.Empty(Host.gizmos);
		shot.drawFrame = true;
		Host.DrawGizmos();
		Assert.Equal(11, Host.gizmos.Count);
		Assert.Equal(cam.ViewportToWorldPoint(new Vector3(0.5f + 0.75f * 32 / 18, 0, 10)), Host.gizmos[1].from);
	}

	[Fact]
	public void OnlyTheFirstKeptObjectSurvivesAndTimedObjectsDie()
	{
		var first = Make("Keep", g => g.AddComponent<DestroyOnLoad>());
		var second = Make("Keep", g => g.AddComponent<DestroyOnLoad>());
		var timed = Make("Timed", g => g.AddComponent<destroyObj>().killTime = 0.5f);
		Host.Run(20);
		// The second DestroyOnLoad object is gone while the first stays; the timed one outlives 20
		// frames but not 30 more.
		Assert.True(first && timed);
		Assert.True(second == null);
		Host.Run(10);
		Assert.True(timed == null);
	}

	[Fact]
	public void QuakeShakesThenFadesAndReturnsHome()
	{
		var go = Make("Quake", g => { g.transform.position = new Vector3(1, 2, 0); g.AddComponent<Quake>(); });
		Host.Step();
		go.SendMessage("QuakeOn", 0.5f);
		Host.Step();
		// The first shake frame lifts the object 0.1 above its start.
		Assert.Equal(new Vector3(1, 2.1f, 0), go.transform.position);
		Host.Run(19);
		// After 19 more frames the offset has faded below 0.01 but is not yet zero.
		Assert.InRange(Mathf.Abs(go.transform.position.y - 2), 0.000001f, 0.01f);
		Host.Run(10);
		// Once the shake ends the object is set exactly back at its start.
		Assert.Equal(new Vector3(1, 2, 0), go.transform.position);
	}

	[Fact]
	public void RootHeightKeepsTheWidthAt640()
	{
		var root = Make("Root", g => { g.AddComponent<UIRoot>(); g.AddComponent<UIRootVerticalAdjuster>(); }).GetComponent<UIRoot>();
		Host.Step();
		Assert.Equal(1137, root.manualHeight);
		Screen.SetResolution(1920, 1080, false);
		Host.Step();
		// The height is 640 scaled by height over width: 640 * 1080 / 1920 = 360.
		Assert.Equal(360, root.manualHeight);
	}

	[Fact]
	public void GeneratorDropsPooledBallsThatLeaveEffectsAndLevelsUpEachPass()
	{
		Make("GameMaster", g => g.AddComponent<game>());
		var ball = Host.Prefab("ball");
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<ChackObject>();
		var crash = Host.Prefab("crash");
		crash.AddComponent<ParticleSystem>().duration = 0.5f;
		crash.AddComponent<ParticleDestroy>();
		var jene = Make("Jene", g => { g.transform.position = new Vector3(0, 5, 0); var j = g.AddComponent<Jeneretor>(); j.ball = ball; j.crashEffect = crash; j.active = true; }).GetComponent<Jeneretor>();
		// No ball exists before the first frame.
		Assert.Empty(Object.FindObjectsOfType(typeof(ChackObject)));
		Host.Step(0.1f);
		var balls = (ChackObject[])Object.FindObjectsOfType(typeof(ChackObject));
		// A new ball starts at the generator's position, at rest.
		Assert.Equal((new Vector3(0, 5, 0), Vector3.zero), (balls[0].transform.position, balls[0].GetComponent<Rigidbody>().velocity));
		// A hit takes the ball out of play and leaves a crash effect where it was.
		balls[0].SendMessage("OnCollisionEnter", new Collision(null));
		var effect = (ParticleDestroy)Object.FindObjectsOfType(typeof(ParticleDestroy))[0];
		Assert.Equal((false, new Vector3(0, 5, 0)), (balls[0].gameObject.activeSelf, effect.transform.position));
		Host.Run(6, 0.1f);
		// After 0.6 s the effect, whose particles last 0.5 s, has switched itself off.
		Assert.False(effect.gameObject.activeSelf);
		Host.Run(110, 0.1f);
		// By now the level has risen to 1, with 17 balls made.
		Assert.Equal((1, 17), (game.g.level, Object.FindObjectsOfType(typeof(ChackObject)).Length));
		Host.Run(20, 0.1f);
		var v = ((ChackObject[])Object.FindObjectsOfType(typeof(ChackObject)))[^1].GetComponent<Rigidbody>().velocity;
		// A ball made after that falls at 0.2 with only a small sideways spread.
		Assert.Equal(-0.2f, v.y, 4);
		Assert.InRange(v.x, -0.1f, 0.1f);
	}

	[Fact]
	public void PoolHandsOutIdleCopiesGrowsWhenEmptyAndTakesThemBack()
	{
		var prefab = Host.Prefab("thing");
		prefab.AddComponent<ParticleDestroy>();
		var task = new ObjectTask();
		// Two copies are made ahead of time.
		task.Set(prefab, 2);
		var a = task.Instantiate(prefab, Vector3.one, Quaternion.identity);
		var b = task.Instantiate(prefab, Vector3.one, Quaternion.identity);
		var c = task.Instantiate(prefab, new Vector3(2, 0, 0), Quaternion.identity);
		// The sum is 3 only if the copies differ: with both copies out, a third request grows the
		// pool and still places the copy where asked.
		Assert.Equal((3, new Vector3(2, 0, 0)), (new[] { a, b, c }.Length - (a == b || b == c ? 1 : 0), c.transform.position));
		a.GetComponent<ParticleDestroy>().Set(task, 0.3f);
		// Given 0.3 s to live, the copy is still on after 10 frames and off after 6 more.
		Host.Run(10);
		Assert.True(a.activeSelf);
		Host.Run(6);
		Assert.False(a.activeSelf);
		// The next request hands back that idle copy, reactivated, instead of growing.
		Assert.Same(a, task.Instantiate(prefab, Vector3.zero, Quaternion.identity));
		Assert.True(a.activeSelf);
	}

	[Fact]
	public void ModelDataStartsWithEmptyListsAndSizedVertexWeights()
	{
		var model = new Model();
		Assert.Empty(model.Group);
		Assert.Empty(model.Bone);
		Assert.Empty(model.Relation);
		Assert.Equal(-1, new Group().tex);
		var v = new ORIGINAL_VERTEX();
		// set sizes the weight and index arrays together.
		v.set(4);
		Assert.Equal((4, 4), (v.Weight.Length, v.Index.Length));
	}

	[Fact]
	public void SkinnedMeshInflatesACopyAlongItsNormalsWithoutAccumulating()
	{
		var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right }, normals = new[] { Vector3.up, Vector3.right } };
		var smr = Make("Body", g => g.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh).GetComponent<SkinnedMeshRenderer>();
		var fat = Make("Fat", g => g.AddComponent<ModifySkinnedMesh>().meshRenderer = smr).GetComponent<ModifySkinnedMesh>();
		// Two frames show the offset is taken from the source mesh each time, not added onto the
		// last result.
		Host.Run(2);
		// Each vertex moves one unit along its normal: zero + up = up, right + right = (2, 0, 0).
		Assert.Equal(new[] { Vector3.up, new Vector3(2, 0, 0) }, smr.sharedMesh.vertices);
		// The mesh first assigned is left untouched; the renderer now holds a copy.
		Assert.Equal(new[] { Vector3.zero, Vector3.right }, mesh.vertices);
		fat.fat = 0;
		Host.Step();
		// With fat 0 the copy matches the source again.
		Assert.Equal(mesh.vertices, smr.sharedMesh.vertices);
	}
}
