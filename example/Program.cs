// The host's part: builds in code what the scenes hold, runs the frame loop and prints what happens.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	/// <summary>An object whose components get their inspector values before Awake, as a scene load does.</summary>
	static GameObject Make(string name, Action<GameObject> setup)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		setup(go);
		go.SetActive(true);
		return go;
	}

	static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)));

	static void Main()
	{
		Console.WriteLine("== Sprite animation (001_ControlPoint)");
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
		var nowNo = typeof(ActPattern2D).GetField("nowNo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		string last = null;
		for (int frame = 1; frame <= 300; frame++)
		{
			if (frame == 100) player.PatternSet(3);
			if (frame == 200) player.PatternSet(0);
			Host.Step(0.02f);
			var act = pattern.GetComponent<ActPatternRead>().act[(int)nowNo.GetValue(player)];
			var mat = sprite.GetComponent<Renderer>().material;
			string now = $"act {act.no} {act.name} ({act.type}), atlas {set.atrasNo}, offset ({mat.mainTextureOffset.x:0.00}, {mat.mainTextureOffset.y:0.00}), scale ({mat.mainTextureScale.x:0.00}, {mat.mainTextureScale.y:0.00})";
			if (now != last) Console.WriteLine($"t={Time.time:0.00}s {now}");
			last = now;
		}
	}
}
