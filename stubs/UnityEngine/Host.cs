// Stand-in for the Unity engine's host side: the frame loop (Host), Time, Input, Screen, Application,
// Debug, Gizmos, PlayerPrefs, Resources and LayerMask. Host is the stand-in's own API for the program
// that plays Unity's part: step frames, reset the scene, register prefabs, feed input, run gizmos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class GizmoCall
	{
		public string kind;
		public Color color;
		public Matrix4x4 matrix;
		public Vector3 from, to;
		public float[] values;
	}

	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(MonoBehaviour b, string name, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> pending = new List<(Object, float)>();
		static readonly List<(int frame, Action act)> later = new List<(int, Action)>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static string BaseFolder = AppContext.BaseDirectory;
		public static string ResourcesFolder => Path.Combine(BaseFolder, "Resources");
		public static string ProjectSettingsFolder => Path.Combine(BaseFolder, "ProjectSettings");
		public static string PrefsFile => Path.Combine(BaseFolder, "PlayerPrefs.txt");
		public static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 mousePosition;
		public static readonly bool[] mouseButtons = new bool[3];
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool quitRequested;
		public static readonly List<string> log = new List<string>();
		public static readonly List<(Vector3 from, Vector3 to, Color color)> debugLines = new List<(Vector3, Vector3, Color)>();
		public static readonly List<GizmoCall> gizmos = new List<GizmoCall>();
		internal static int screenWidth = 1080, screenHeight = 1920;

		/// <summary>Ends the run (its PlayerPrefs are written, as Unity does at quit) and clears the scene and all host state, as a new start of the program.</summary>
		public static void Reset()
		{
			foreach (var g in objects.ToList()) Mark(g);
			objects.Clear(); invokes.Clear(); pending.Clear(); later.Clear(); assets.Clear();
			touches.Clear(); keys.Clear(); Array.Clear(mouseButtons, 0, 3);
			mousePosition = Vector3.zero; reachability = NetworkReachability.ReachableViaLocalAreaNetwork; quitRequested = false;
			log.Clear(); debugLines.Clear(); gizmos.Clear();
			Time.time = Time.deltaTime = 0; Time.frameCount = 0;
			screenWidth = 1080; screenHeight = 1920;
			UnityEngine.Random.InitState(0);
			if (PlayerPrefs.prefs != null) PlayerPrefs.Save();
			PlayerPrefs.prefs = null; LayerMask.layers = null;
		}

		/// <summary>Makes a prefab asset: not in the scene, no callbacks; Resources.Load(name) returns it.</summary>
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name) { asset = true };
			assets[name] = g;
			return g;
		}

		/// <summary>Runs an action on a later frame, after that frame's Update (for service stand-ins).</summary>
		public static void Later(Action action) => later.Add((Time.frameCount, action));

		public static void Run(int frames, float deltaTime = 0.02f)
		{
			for (int i = 0; i < frames; i++) Step(deltaTime);
		}

		public static void Step(float deltaTime = 0.02f)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			if (Input.touchDown) mousePosition = touches[0].position;
			var bs = Behaviours(true);
			foreach (var b in bs)
				if (Alive(b) && !b.started) { b.started = true; Call(b, "Start"); }
			foreach (var b in bs) if (Alive(b)) Call(b, "Update");
			foreach (var l in later.Where(l => l.frame < Time.frameCount).ToList()) { later.Remove(l); l.act(); }
			foreach (var b in Behaviours(false))
				foreach (var c in b.routines.ToList())
					if (!c.done && Time.frameCount >= c.nextFrame && (c.waitFor == null || c.waitFor.done)) Resume(c);
			foreach (var i in invokes.Where(i => i.time <= Time.time).ToList())
			{
				invokes.Remove(i);
				if (i.b) Call(i.b, i.name);
			}
			foreach (var b in bs) if (Alive(b)) Call(b, "LateUpdate");
			foreach (var p in pending.Where(p => p.time <= Time.time).ToList()) { pending.Remove(p); DestroyNow(p.obj); }
		}

		/// <summary>The gizmo pass: OnDrawGizmos on every behaviour of every active object.</summary>
		public static void DrawGizmos()
		{
			foreach (var b in Behaviours(false)) Call(b, "OnDrawGizmos");
		}

		internal static List<GameObject> Live() => objects.Where(g => g.InScene && g.activeInHierarchy).ToList();
		static List<MonoBehaviour> Behaviours(bool enabledOnly) =>
			Live().SelectMany(g => g.comps.OfType<MonoBehaviour>()).Where(b => !enabledOnly || b.enabled).ToList();
		static bool Alive(MonoBehaviour b) => !b.destroyed && b.enabled && b.go.InScene && b.go.activeInHierarchy;

		static MethodInfo Find(Type t, string name, Func<MethodInfo, bool> fits)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && fits(x));
				if (m != null) return m;
			}
			return null;
		}

		static object Invoke(MethodInfo m, object target, object[] args) =>
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

		internal static void Call(MonoBehaviour b, string name)
		{
			var m = Find(b.GetType(), name, x => x.GetParameters().Length == 0);
			if (m != null && Invoke(m, b, null) is IEnumerator e) b.StartCoroutine(e);
		}

		internal static void Send(GameObject g, string name, bool hasValue, object value)
		{
			bool received = false;
			foreach (var b in g.comps.OfType<MonoBehaviour>().ToList())
			{
				var m = hasValue ? Find(b.GetType(), name, x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value))) : null;
				if (m != null) { received = true; Invoke(m, b, new[] { value }); continue; }
				m = Find(b.GetType(), name, x => x.GetParameters().Length == 0);
				if (m != null) { received = true; Invoke(m, b, null); }
			}
			if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Resume(Coroutine c)
		{
			while (c.stack.Count > 0)
			{
				var e = c.stack.Peek();
				if (!e.MoveNext()) { c.stack.Pop(); continue; }
				if (e.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.waitFor = e.Current as Coroutine;
				c.nextFrame = Time.frameCount + 1;
				return;
			}
			c.done = true;
		}

		static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
		{
			if (activeOnly && !g.activeSelf) yield break;
			yield return g;
			foreach (Transform t in g.transform)
				foreach (var d in Tree(t.gameObject, activeOnly)) yield return d;
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour m)) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled && !m.destroyed) Call(m, "OnEnable");
		}

		internal static void Enable(GameObject g)
		{
			if (!g.InScene) return;
			foreach (var d in Tree(g, true).ToList())
				foreach (var c in d.comps.ToList()) Wake(c);
		}

		internal static void Disable(GameObject g)
		{
			if (!g.InScene) return;
			foreach (var d in Tree(g, true).ToList())
				foreach (var m in d.comps.OfType<MonoBehaviour>().ToList())
				{
					m.routines.Clear();
					if (m.awoken && m.enabled) Call(m, "OnDisable");
				}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null)) pending.Add((obj, Time.time + t));
		}

		static void Mark(GameObject g)
		{
			foreach (var d in Tree(g, false).ToList())
			{
				d.destroyed = true;
				foreach (var c in d.comps) c.destroyed = true;
				objects.Remove(d);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy) Disable(g);
				foreach (var m in Tree(g, false).SelectMany(d => d.comps.OfType<MonoBehaviour>()).Where(m => m.awoken).ToList()) Call(m, "OnDestroy");
				g.transform.SetParent(null, false);
				Mark(g);
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour m && m.awoken && m.enabled && c.go.activeInHierarchy) { Call(m, "OnDisable"); Call(m, "OnDestroy"); }
				c.go.comps.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		internal static Object Clone(Object original, bool place = false, Vector3 position = default, Quaternion rotation = default)
		{
			if (original is Mesh mesh) return mesh.Copy();
			var g = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(g, null, map);
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				CopyFields(pair.Key, pair.Value, map);
			copy.name = g.name + "(Clone)";
			if (place) { copy.transform.position = position; copy.transform.rotation = rotation; }
			if (copy.activeInHierarchy) Enable(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject o, Transform parent, Dictionary<object, object> map)
		{
			var c = new GameObject(o.name) { tag = o.tag, layer = o.layer, active = o.active };
			map[o] = c;
			map[o.transform] = c.transform;
			if (parent != null) c.transform.SetParent(parent, false);
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localRotation = o.transform.localRotation;
			c.transform.localScale = o.transform.localScale;
			foreach (var comp in o.comps.Where(x => !(x is Transform)))
			{
				var n = (Component)Activator.CreateInstance(comp.GetType(), true);
				c.Attach(n);
				map[comp] = n;
			}
			foreach (Transform k in o.transform) CopyTree(k.gameObject, c.transform, map);
			return c;
		}

		/// <summary>
		/// Copies only public instance fields that are not [NonSerialized], readonly or delegates;
		/// Unity's Instantiate also copies private [SerializeField] fields, which here keep what
		/// the new instance's constructor gave them.
		/// </summary>
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledField = b.enabledField;
			for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
		}

		/// <summary>
		/// A plain class instance in a field is returned as it is, so the original and the clone
		/// share it; Unity gives the clone its own copy of a serializable class.
		/// </summary>
		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (v is Array a && !a.GetType().GetElementType().IsPrimitive)
			{
				var n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) n.Add(Remap(x, map));
				return n;
			}
			return v is Array arr ? arr.Clone() : v;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Home = 278, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public static class Input
	{
		public static int touchCount => Host.touches.Count;
		public static Touch GetTouch(int index) => Host.touches[index];
		// As Unity's simulateMouseWithTouches: the first touch is mouse button 0 while it is down,
		// and the mouse stays where that finger last was.
		internal static bool touchDown => Host.touches.Count > 0 && Host.touches[0].phase < TouchPhase.Ended;
		public static Vector3 mousePosition => Host.mousePosition;
		public static bool GetMouseButton(int button) => Host.mouseButtons[button] || button == 0 && touchDown;
		public static bool GetKey(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButton(key - KeyCode.Mouse0) : Host.keys.Contains(key);
	}

	public static class Screen
	{
		public static int width => Host.screenWidth;
		public static int height => Host.screenHeight;
		/// <summary>
		/// The fullscreen argument is ignored here; Unity applies it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Host.screenWidth = width; Host.screenHeight = height; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static NetworkReachability internetReachability => Host.reachability;
		/// <summary>
		/// Only sets Host.quitRequested and frames go on, unlike a Unity player, which closes.
		/// </summary>
		public static void Quit() { Host.quitRequested = true; }
		/// <summary>
		/// Draws no scene: the PNG is filled with the main camera's background color, or black
		/// without a main camera, where Unity saves what the screen shows.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			var tex = new Texture2D(Screen.width * superSize, Screen.height * superSize);
			Color bg = Camera.main ? Camera.main.backgroundColor : Color.black;
			for (int i = 0; i < tex.pixels.Length; i++) tex.pixels[i] = bg;
			File.WriteAllBytes(filename, tex.EncodeToPNG());
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Messages go to Host.log rather than a console, and LogError differs only by its "Error:
		/// " prefix.
		/// </summary>
		public static void Log(object message) => Host.log.Add(message?.ToString() ?? "Null");
		public static void LogError(object message) => Host.log.Add("Error: " + message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) => Host.debugLines.Add((start, end, color));
	}

	/// <summary>
	/// Each draw call is stored as a GizmoCall with the current color and matrix and nothing is
	/// drawn, unlike Unity.
	/// </summary>
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		static void Add(string kind, Vector3 from, Vector3 to, params float[] values) =>
			Host.gizmos.Add(new GizmoCall { kind = kind, color = color, matrix = matrix, from = from, to = to, values = values });
		public static void DrawLine(Vector3 from, Vector3 to) => Add("Line", from, to);
		public static void DrawSphere(Vector3 center, float radius) => Add("Sphere", center, center, radius);
		public static void DrawWireCube(Vector3 center, Vector3 size) => Add("WireCube", center, size);
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) =>
			Add("Frustum", center, center, fov, maxRange, minRange, aspect);
	}

	/// <summary>
	/// Values live in a tab-separated text file under Host.BaseFolder, keys and values escaped, not
	/// in Unity's platform store such as the registry or a plist.
	/// </summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		// Unity writes the prefs when the program quits; a Host.Reset ends the run before it too.
		static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (prefs != null) Save(); };
		static Dictionary<string, object> P
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(Host.PrefsFile))
					foreach (var line in File.ReadAllLines(Host.PrefsFile))
					{
						var f = line.Split('\t');
						string v = Uri.UnescapeDataString(f[2]);
						prefs[Uri.UnescapeDataString(f[0])] = f[1] == "i" ? int.Parse(v) : f[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}
		static T Get<T>(string key, T def) => P.TryGetValue(key, out var v) && v is T t ? t : def;
		public static int GetInt(string key) => Get(key, 0);
		public static float GetFloat(string key) => Get(key, 0f);
		public static string GetString(string key) => Get(key, "");
		public static void SetInt(string key, int value) => P[key] = value;
		public static void SetFloat(string key, float value) => P[key] = value;
		public static void SetString(string key, string value) => P[key] = value;
		public static bool HasKey(string key) => P.ContainsKey(key);
		public static void DeleteKey(string key) => P.Remove(key);
		public static void DeleteAll() => P.Clear();
		public static void Save() => File.WriteAllLines(Host.PrefsFile, P.Select(p =>
			Uri.EscapeDataString(p.Key) + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
			Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
	}

	public static class Resources
	{
		/// <summary>
		/// Finds only Host.Prefab assets or a file in the Resources folder named path plus any
		/// extension, always read as a TextAsset; Unity loads prefabs, textures and other types
		/// from its assets.
		/// </summary>
		public static Object Load(string path)
		{
			if (Host.assets.TryGetValue(path, out var a)) return a;
			string file = Directory.Exists(Host.ResourcesFolder) ? Directory.GetFiles(Host.ResourcesFolder, path + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			return Host.assets[path] = new TextAsset(File.ReadAllText(file)) { name = path };
		}
	}

	public struct LayerMask
	{
		internal static List<string> layers;
		public static int NameToLayer(string layerName)
		{
			if (layers == null)
			{
				layers = new List<string>();
				var lines = File.ReadAllLines(Path.Combine(Host.ProjectSettingsFolder, "TagManager.asset"));
				foreach (var l in lines.SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-")))
					layers.Add(l.Trim().Substring(1).Trim());
			}
			return layers.IndexOf(layerName);
		}
	}
}
