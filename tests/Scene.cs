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
	}

	/// <summary>An object whose components get their inspector values before Awake, as a scene load does.</summary>
	protected static GameObject Make(string name, Action<GameObject> setup = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		setup?.Invoke(go);
		go.SetActive(true);
		return go;
	}

	protected static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)));

	protected static T Private<T>(object target, string field) =>
		(T)target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
}
