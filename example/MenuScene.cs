// The menu scene as the host builds it: what the scene file holds (objects, components and their
// inspector values), made in code. The corn base models are blank placeholders registered as prefabs.
using System;
using UnityEngine;

/// <summary>
/// Holds what Build creates, so the host can click buttons, step frames and read labels afterwards.
/// </summary>
public class MenuScene
{
	/// <summary>
	/// Build takes each vertex count from the digits between "sin" and ".mdl": for "sin12.mdl" (9
	/// characters), Substring(3, 9 - 7) gives "12", and for "sin8.mdl", Substring(3, 1) gives "8".
	/// </summary>
	public static readonly string[] models = { "sin8.mdl", "sin10.mdl", "sin12.mdl", "sin13.mdl", "sin14.mdl", "sin16.mdl" };
	public GameObject master, select, tips, stageAdd, play, ranking, grid, rankingGrid, bgmSlider, seSlider, rankingButton;
	public GameObject[] cornBases;
	public Lobi lobi;
	public Snd snd;

	/// <summary>An object whose components get their inspector values before Awake, as a scene load does.</summary>
	public static GameObject Make(string name, Transform parent = null, Action<GameObject> setup = null, bool active = true)
	{
		var go = new GameObject(name);
		// Components added by setup are not woken while the object is inactive; SetActive(active)
		// wakes them afterwards, and with active false they wait for a later activation.
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		setup?.Invoke(go);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// A named child object whose UILabel is returned, so callers can keep the label itself.
	/// </summary>
	static UILabel Label(string name, Transform parent) => Make(name, parent, g => g.AddComponent<UILabel>()).GetComponent<UILabel>();

	static SoundResources Bank(GameObject g, string name, params string[] calls)
	{
		var bank = g.AddComponent<SoundResources>();
		bank.name = name;
		// Each call name gets a two-second mono clip (44100 * 2 samples at 44100 Hz), named in
		// lower case.
		foreach (var c in calls) bank.SE.Add(new SoundBlock { callName = c, wav = AudioClip.Create(c.ToLower(), 44100 * 2, 1, 44100, false) });
		return bank;
	}

	/// <summary>A placeholder corn base: a ring of n vertices, one corn prefab for its map.</summary>
	static GameObject CornBase(string model, int n, GameObject corn)
	{
		var b = Host.Prefab(model);
		b.tag = "back";
		var v = new Vector3[n];
		// Vertex i sits at 360 * i / n degrees around the up axis, 2 units out, with height 0 for
		// even i and 1 for odd i; for n = 8, vertex 1 is at 45 degrees and height 1.
		for (int i = 0; i < n; i++) v[i] = Quaternion.AngleAxis(360f * i / n, Vector3.up) * new Vector3(0, i % 2, 2);
		// The mesh holds vertices only, so there are no triangles; map is left unset and is not
		// filled in here.
		b.AddComponent<MeshFilter>().mesh = new Mesh { vertices = v };
		b.AddComponent<setCorn_vertex>().corn = corn;
		return b;
	}

	public static MenuScene Build()
	{
		var m = new MenuScene();
		var corn = Host.Prefab("corn");
		corn.tag = "block";
		// A half-unit box, so raycasts can hit a corn; the kinematic body takes the velocity that
		// setCorn_vertex.cornJump sets.
		corn.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		corn.AddComponent<Rigidbody>().isKinematic = true;
		m.cornBases = Array.ConvertAll(models, s => CornBase(s, int.Parse(s.Substring(3, s.Length - 7)), corn));
		var rankingPanel = Host.Prefab("RankingPanel");
		foreach (var n in new[] { "no", "score", "topscore", "order" }) Label(n, rankingPanel.transform);
		// The TweenColor starts disabled, so its OnEnable reset runs only when something enables
		// it.
		Make("Back", rankingPanel.transform, g => g.AddComponent<TweenColor>().enabled = false);

		m.play = Make("Play", active: false);
		// The labels are made before GameMaster, because its setup hands them to game before
		// game.Awake runs.
		var marks = new[] { Label("mark0", m.play.transform), Label("mark1", m.play.transform), Label("mark2", m.play.transform) };
		m.master = Make("GameMaster", null, g =>
		{
			var gm = g.AddComponent<game>();
			gm.uiMarkTime = marks[0]; gm.uiMarkTime2 = marks[1]; gm.uiMarkTime3 = marks[2];
		});
		// The cover starts inactive; FadeManager activates it only for a fade.
		var cover = Make("Cover", null, g => g.AddComponent<MeshRenderer>(), false);
		Make("Fade", null, g => g.AddComponent<FadeManager>().cover = cover);
		// Snd's object stays inactive until all three sound banks are attached and assigned, so
		// Snd wakes with them in place; the sliders are wired to it before then.
		var sndObj = Make("Snd", active: false);
		m.bgmSlider = Make("BGMslider", null, g => { var s = g.AddComponent<UISlider>(); s.eventReceiver = sndObj; s.functionName = "BgmVolume"; });
		m.seSlider = Make("SEslider", null, g => { var s = g.AddComponent<UISlider>(); s.eventReceiver = sndObj; s.functionName = "SeVolume"; });
		m.snd = sndObj.AddComponent<Snd>();
		m.snd.BGM_soundResources = Bank(sndObj, "BGM", "TITLE", "GAME");
		m.snd.SE_soundResources = Bank(sndObj, "SE", "JUMP", "QUAKE");
		m.snd.VOICE_soundResources = Bank(sndObj, "VOICE", "HELLO");
		sndObj.SetActive(true);
		m.lobi = Make("Lobi", null, g => { var l = g.AddComponent<Lobi>(); l.uil = Label("LobiStatus", g.transform); l.RankingID = "stage"; }).GetComponent<Lobi>();

		m.select = Make("Select", active: false);
		var view = Make("View", m.select.transform, g => g.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 300));
		m.grid = Make("Grid", view.transform, g =>
		{
			var grid = g.AddComponent<UIGrid>();
			// Vertical with three per line: once Reposition lays the six panels out, panel i is at
			// (200 * (i / 3), -100 * (i % 3)).
			grid.arrangement = UIGrid.Arrangement.Vertical; grid.maxPerLine = 3; grid.cellWidth = 200; grid.cellHeight = 100;
			g.AddComponent<UICenterOnChild>();
		});
		for (int i = 0; i < 6; i++)
			Make("Panel" + i, m.grid.transform, g =>
			{
				// No target is set, so a click sends "Next" to the panel itself, with the panel as
				// the argument.
				g.AddComponent<UIButtonMessage>().functionName = "Next";
				g.AddComponent<UIButtonScale>();
				foreach (var n in new[] { "score", "no", "time", "star" }) Label(n, g.transform);
				Make("Texture", g.transform);
			});
		var loader = m.select.AddComponent<SelectLoader>();
		loader.ViewPanel = view.transform; loader.parentGrid = m.grid; loader.uic = m.grid.GetComponent<UICenterOnChild>();
		loader.positionSet = true; loader.cornBase = m.cornBases;
		// game gets the loader here because game.Next calls selectLoader.Make to place the corn
		// base.
		m.master.GetComponent<game>().selectLoader = loader;

		m.tips = Make("Tips", null, g => { var t = g.AddComponent<Tips>(); t.btn0 = Make("FirstButton", g.transform); t.btn1 = Make("BackButton", g.transform); }, false);
		m.stageAdd = Make("StageAdd", active: false);
		m.ranking = Make("Ranking", active: false);
		var rview = Make("RankingView", m.ranking.transform, g => g.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 800));
		m.rankingGrid = Make("RankingGrid", rview.transform, g =>
		{
			var grid = g.AddComponent<UIGrid>();
			grid.arrangement = UIGrid.Arrangement.Vertical; grid.cellHeight = 120;
			g.AddComponent<UICenterOnChild>();
		});
		m.rankingButton = Make("RankingButton", m.ranking.transform);
		var rl = m.ranking.AddComponent<RankingLoader>();
		rl.ViewPanel = rview.transform; rl.parentGrid = m.rankingGrid; rl.panel = rankingPanel; rl.uic = m.rankingGrid.GetComponent<UICenterOnChild>();
		rl.positionSet = true; rl.lobi = m.lobi; rl.rankingButton = m.rankingButton;
		// Made last, so ScreenChanger.Awake indexes screens that already exist: Select 0, Tips 1,
		// StageAdd 2, Play 3, Ranking 4, keyed by object name.
		Make("Screens", null, g => g.AddComponent<ScreenChanger>().screens = new[] { m.select, m.tips, m.stageAdd, m.play, m.ranking });
		return m;
	}

	/// <summary>
	/// The child is looked up by name among direct children; a missing child or label makes the
	/// lookup throw.
	/// </summary>
	public static string Text(GameObject panel, string child) => panel.transform.Find(child).GetComponent<UILabel>().text;
}
