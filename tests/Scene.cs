/*
 * Base class that puts every test on a fresh program start: xUnit makes a new instance per test,
 * so the constructor resets the host, deletes the saved prefs file and resets LobiServer before
 * each one. Parallel runs are off for the whole assembly because the host, prefs and server are
 * static state every test shares.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh program start with its own folder for saved prefs.</summary>
public abstract class Scene
{
	protected Scene()
	{
		Host.BaseFolder = AppContext.BaseDirectory;
		Host.Reset();
		File.Delete(Host.PrefsFile);
		Kayac.Lobi.SDK.LobiServer.Reset();
	}

	protected static GameObject Make(string name, Action<GameObject> setup = null) => MenuScene.Make(name, null, setup);

	protected static void Mouse(Vector2 at, bool down) { Host.mousePosition = at; Host.mouseButtons[0] = down; }

	protected static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)));

	protected static T Private<T>(object target, string field) =>
		(T)target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
}

/// <summary>Records the messages a touch checker sends to the object it hit.</summary>
public class Recorder : MonoBehaviour
{
	/// <summary>
	/// Message names in arrival order; at keeps the position from the last make or TouchPosition
	/// sent with one.
	/// </summary>
	public readonly System.Collections.Generic.List<string> got = new System.Collections.Generic.List<string>();
	public Vector3 at;
	void OnMouseDown() => got.Add("OnMouseDown");
	void OnMouseDrag() => got.Add("OnMouseDrag");
	void make() => got.Add("make");
	void make(Vector3 p) { got.Add("make"); at = p; }
	void TouchPosition() => got.Add("TouchPosition");
	void TouchPosition(Vector3 p) { got.Add("TouchPosition"); at = p; }
	void dClick() => got.Add("dClick");
	void changePosition() => got.Add("changePosition");
}
