// The host's part: builds in code what the scenes hold, runs the frame loop and prints what happens.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs the sprite demo, then the menu demo, with Host.Reset between them.
/// </summary>
static class Program
{
	static GameObject Make(string name, Action<GameObject> setup) => MenuScene.Make(name, null, setup);

	/// <summary>
	/// Data files are read from a "data" folder beside the running program.
	/// </summary>
	static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)));

	static void Main()
	{
		Sprite();
		Host.Reset();
		Menu();
	}

	static void Sprite()
	{
		Console.WriteLine("== Sprite animation (001_ControlPoint)");
		// The atlas and pattern objects are made before the sprite, because the sprite's setup
		// hands them to its components before they wake.
		var atlas = Make("Atras", g => g.AddComponent<AtrasRead>().txtDataFile = Data("atlas.json"));
		var pattern = Make("Pattern", g => g.AddComponent<ActPatternRead>().txtDataFile = Data("pattern.txt"));
		ActPattern2D player = null;
		var sprite = Make("Sprite", g =>
		{
			g.AddComponent<MeshRenderer>();
			player = g.AddComponent<ActPattern2D>();
			player.patternObj = pattern;
			player.firstActNo = 1;
			g.AddComponent<AtrasSet2D>().AtrasReaderObj = atlas;
		});
		var set = sprite.GetComponent<AtrasSet2D>();
		// ActPattern2D keeps its current act number private, so it is read through reflection to
		// index the act table each frame.
		var nowNo = typeof(ActPattern2D).GetField("nowNo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string last = null;
		// 300 frames of 0.02 s each cover 6 seconds; pattern 3 starts at frame 100 (about 2 s) and
		// pattern 0 at frame 200 (about 4 s).
		for (int frame = 1; frame <= 300; frame++)
		{
			if (frame == 100) player.PatternSet(3);
			if (frame == 200) player.PatternSet(0);
			Host.Step(0.02f);
			var act = pattern.GetComponent<ActPatternRead>().act[(int)nowNo.GetValue(player)];
			var mat = sprite.GetComponent<Renderer>().material;
			string now = $"act {act.no} {act.name} ({act.type}), atlas {set.atrasNo}, offset ({mat.mainTextureOffset.x:0.00}, {mat.mainTextureOffset.y:0.00}), scale ({mat.mainTextureScale.x:0.00}, {mat.mainTextureScale.y:0.00})";
			// Only changes are printed, so each line marks a new act, atlas cell or texture offset
			// and scale.
			if (now != last) Console.WriteLine($"t={Time.time:0.00}s {now}");
			last = now;
		}
	}

	static void Menu()
	{
		Console.WriteLine("== Menu (002_part)");
		Kayac.Lobi.SDK.LobiServer.Reset();
		// Board "stage1" gets one other player, "TOP", at 38250, so the ranking has an entry
		// besides this device's.
		Kayac.Lobi.SDK.LobiServer.Seed("stage1", "TOP", 38250);
		var m = MenuScene.Build();
		Host.Step();
		ScreenChanger.Change(ScreenChanger.index["Select"]);
		Console.WriteLine($"open stage select: Tips shown {m.tips.activeSelf}, stage select shown {m.select.activeSelf}");
		ScreenChanger.Change(ScreenChanger.index["Select"]);
		Console.WriteLine($"open stage select again: stage select shown {m.select.activeSelf}");
		foreach (Transform panel in m.grid.transform)
			Console.WriteLine($"  panel {panel.name} at {panel.localPosition}: {MenuScene.Text(panel.gameObject, "score")} | {MenuScene.Text(panel.gameObject, "no")} | {MenuScene.Text(panel.gameObject, "time")} | {MenuScene.Text(panel.gameObject, "star")} | locked {panel.Find("Texture").gameObject.activeSelf}");
		// Panel 0's button has no target, so "Next" goes to the panel object itself; the step
		// after it lets the result settle before it is printed.
		m.grid.transform.GetChild(0).GetComponent<UIButtonMessage>().OnClick();
		Host.Step();
		var g = game.g;
		Console.WriteLine($"clicked panel 0: play shown {m.play.activeSelf}, onPlay {game.onPlay}, corn base {g.cornBaseObj.name} ({g.cornBaseObj.transform.childCount} corns), end time {g.endTimeValue}, marks {g.uiMarkTime.text} {g.uiMarkTime2.text} {g.uiMarkTime3.text}");
		foreach (Transform corn in g.cornBaseObj.transform) Console.WriteLine($"  corn at {corn.localPosition}");
		// The play itself is not among these scripts: the example records a clear time for stage 1.
		g.ranking[0].score = 42.5f;
		ScreenChanger.Change(ScreenChanger.index["Ranking"]);
		// Lobi answers on later frames, so twenty frames are run to deliver them before the log is
		// read.
		Host.Run(20);
		foreach (var line in Host.log)
			if (line.StartsWith("score=")) Console.WriteLine("Lobi answered: " + line.Substring(6));
			else if (line.StartsWith("Error")) Console.WriteLine(line);
		foreach (Transform panel in m.rankingGrid.transform)
			Console.WriteLine($"  ranking {MenuScene.Text(panel.gameObject, "no")}: mine {MenuScene.Text(panel.gameObject, "score")}, top {MenuScene.Text(panel.gameObject, "topscore")}, my rank {MenuScene.Text(panel.gameObject, "order")}");
	}
}
