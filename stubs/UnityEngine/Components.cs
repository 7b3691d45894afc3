// Stand-in for the Unity engine's built-in components and assets: camera, renderers, meshes, textures,
// physics (box colliders and raycasts, no simulation), audio (no sound output), animation state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture;
		public float fov { get => fieldOfView; set => fieldOfView = value; }
		public float aspect => targetTexture != null ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
		public static Camera main => Host.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
		public static Camera current { get; private set; }
		/// <summary>
		/// Render only fills the target texture with the background colour and draws no objects,
		/// unlike Unity, which renders the scene into it.
		/// </summary>
		public void Render()
		{
			current = this;
			if (targetTexture != null) for (int i = 0; i < targetTexture.pixels.Length; i++) targetTexture.pixels[i] = backgroundColor;
			current = null;
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h * aspect, (v.y * 2 - 1) * h, v.z);
		}
		int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / PixelWidth, p.y / PixelHeight, p.z));
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		public Material() { }
		public Material(Material source)
		{
			color = source.color; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		bool own;
		public Material material
		{
			get
			{
				if (!own) { sharedMaterial = new Material(sharedMaterial); own = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
		public float weight0, weight1, weight2, weight3;
	}

	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0], n = new Vector3[0];
		Vector2[] u = new Vector2[0];
		int[] t = new int[0];
		BoneWeight[] w = new BoneWeight[0];
		public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
		public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
		public Vector2[] uv { get => (Vector2[])u.Clone(); set => u = (Vector2[])value.Clone(); }
		public int[] triangles { get => (int[])t.Clone(); set => t = (int[])value.Clone(); }
		public BoneWeight[] boneWeights { get => (BoneWeight[])w.Clone(); set => w = (BoneWeight[])value.Clone(); }
		public int vertexCount => v.Length;
		internal Mesh Copy() => new Mesh { name = name + "(Clone)", v = v, n = n, u = u, t = t, w = w };
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		internal Color[] pixels;
		protected Texture(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
	}

	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }
		public bool Create() => true;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : base(width, height) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : base(width, height) { }
		int Wrap(int i, int n) => ((i % n) + n) % n;
		public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
		public void SetPixel(int x, int y, Color color) => pixels[Wrap(y, height) * width + Wrap(x, width)] = color;
		/// <summary>
		/// Apply does nothing in this stub, unlike Unity, where it uploads the set pixels to the
		/// GPU.
		/// </summary>
		public void Apply() { }
		/// <summary>Copies a rectangle of RenderTexture.active (black when none is active) to (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// With no active render texture this stub writes black, unlike Unity, which reads from
			// the screen in that case.
			var src = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (dx >= width || dy >= height) continue;
					pixels[dy * width + dx] = src != null && sx < src.width && sy < src.height ? src.pixels[sy * src.width + sx] : Color.black;
				}
		}
		/// <summary>A real PNG: 8-bit RGBA, the top row first, zlib-deflated.</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Mathf.Clamp01(f) * 255));
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)width); BigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[4];
			BigEndian(b, 0, (uint)data.Length); s.Write(b);
			var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(body);
			uint crc = 0xffffffff;
			foreach (byte x in body)
			{
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			BigEndian(b, 0, ~crc); s.Write(b);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override bool Hit(Ray ray, out float distance)
		{
			Matrix4x4 m = transform.worldToLocalMatrix;
			Vector3 o = m.MultiplyPoint3x4(ray.origin), d = m.MultiplyVector(ray.direction);
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - size[i] / 2, hi = center[i] + size[i] / 2;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return false; continue; }
				float a = (lo - o[i]) / d[i], b = (hi - o[i]) / d[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			distance = near;
			return near <= far && near >= 0;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		/// <summary>The nearest enabled collider of an active object on a layer in the mask, within maxDistance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			bool found = false;
			foreach (var c in Host.Live().Where(g => (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.comps.OfType<Collider>()))
				if (c.enabled && c.Hit(ray, out float d) && d <= best)
				{
					best = d; found = true;
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
				}
			return found;
		}
	}

	/// <summary>
	/// Velocity, gravity and sleeping are only stored in this stub; nothing moves the body, unlike
	/// Unity's physics step.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public bool sleeping;
		public void WakeUp() { sleeping = false; }
	}

	public class Collision
	{
		public Collider collider { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Collision(Collider other) { collider = other; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, length = (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool playing;
		float start;
		public AudioClip lastOneShot;
		public bool isPlaying => playing && clip != null && (loop || Time.time - start < clip.length);
		public void Play() { playing = true; start = Time.time; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;
	}

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
		public float length = 1f;
	}

	public class Animation : Behaviour
	{
		public readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public bool isPlaying;
		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
		/// <summary>
		/// Play only sets isPlaying, which stays true, and state times never advance, unlike Unity,
		/// where a clip plays on and ends.
		/// </summary>
		public bool Play() { isPlaying = true; return true; }
	}

	public class ParticleSystem : Component
	{
		public float duration = 5f;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}
}

namespace UnityEngine.UI
{
	public class RawImage : MonoBehaviour
	{
		public Texture texture;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>Stand-in placeholder so the namespace exists; nothing here uses it.</summary>
	public class EventSystem : MonoBehaviour { }
}
