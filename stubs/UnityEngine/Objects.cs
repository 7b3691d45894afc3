// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform and the attributes the scripts use. The life cycle is driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model for tests: GameObjects keep component lists, Transforms build
	/// world position, rotation and scale from local values up the parent chain, and waking,
	/// cloning, destruction, messages and coroutines are passed to Host.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		/// <summary>
		/// Gives only the name in this stub, while Unity's ToString also appends the object's type
		/// in parentheses.
		/// </summary>
		public override string ToString() => name;
		public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Host.Clone(original, true, position, rotation);
			return copy;
		}
		public static void Destroy(Object obj) => Host.Destroy(obj, 0);
		public static void Destroy(Object obj, float t) => Host.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);
		/// <summary>
		/// Does nothing in this stub; in Unity it keeps the target from being destroyed when a new
		/// scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Host.Live().SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
			Array a = Array.CreateInstance(type, found.Length);
			Array.Copy(found, a, found.Length);
			return (Object[])a;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;
		internal bool asset;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Host.objects.Add(this);
		}
		internal void Attach(Component c) { c.go = this; comps.Add(c); }
		internal bool InScene => !destroyed && !transform.root.gameObject.asset;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (value == active) return;
			bool was = activeInHierarchy;
			if (!value && was) Host.Disable(this);
			active = value;
			if (value && activeInHierarchy) Host.Enable(this);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (InScene && activeInHierarchy) Host.Wake(c);
			return c;
		}
		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
		public void SendMessage(string methodName) => Host.Send(this, methodName, false, null);
		public void SendMessage(string methodName, object value) => Host.Send(this, methodName, true, value);
		public static GameObject Find(string name) => Host.Live().FirstOrDefault(g => g.name == name);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public string tag { get => go.tag; set => go.tag = value; }
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;
		public bool enabled
		{
			get => enabledField;
			set
			{
				if (value == enabledField) return;
				enabledField = value;
				if (this is MonoBehaviour m && m.awoken && go.InScene && go.activeInHierarchy)
					Host.Call(m, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal int nextFrame;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> routines = new List<Coroutine>();
		public static void print(object message) => Debug.Log(message);
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine();
			c.stack.Push(routine);
			routines.Add(c);
			Host.Resume(c);
			return c;
		}
		public void StopAllCoroutines() => routines.Clear();
		public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Time.time + time));
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 lp;
		Quaternion lr = Quaternion.identity;
		Vector3 ls = Vector3.one;
		Transform par;
		readonly List<Transform> kids = new List<Transform>();
		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Transform root => par == null ? this : par.root;
		public Transform parent { get => par; set => SetParent(value); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			ls = p == null ? scale : new Vector3(scale.x / p.lossyScale.x, scale.y / p.lossyScale.y, scale.z / p.lossyScale.z);
		}
		public Matrix4x4 localToWorldMatrix => par == null ? Matrix4x4.TRS(lp, lr, ls) : par.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
		public Vector3 position
		{
			get => par == null ? lp : par.localToWorldMatrix.MultiplyPoint3x4(lp);
			set => lp = par == null ? value : par.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation
		{
			get => par == null ? lr : par.rotation * lr;
			set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
				if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
			return t;
		}
		public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
}
