// Stand-in for Unity's engine: Camera (projection maths), Light, renderers, Material, Shader, RenderTexture. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public RenderTexture targetTexture;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
		public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
		public float aspect => pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f;

		// Half extents of the view at distance z along the camera's forward axis.
		Vector2 HalfView(float z)
		{
			float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 hv = HalfView(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * hv.x, (v.y * 2 - 1) * hv.y, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 hv = HalfView(l.z);
			return new Vector3((l.x / hv.x + 1) / 2 * pixelWidth, (l.y / hv.y + 1) / 2 * pixelHeight, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float range = 10f;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		Material[] _shared = new Material[0];
		bool _instanced;

		// Like Unity, the first read of material(s) gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					for (int i = 0; i < _shared.Length; i++) if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
					_instanced = true;
				}
				return (Material[])_shared.Clone();
			}
			set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; _instanced = true; }
		}
		public Material material
		{
			get { if (_shared.Length == 0) { _shared = new[] { new Material(Shader.Find("Standard")) }; _instanced = true; } return materials[0]; }
			set { if (_shared.Length == 0) _shared = new Material[1]; _shared[0] = value; _instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _pos = new Vector3[0];
		public bool useWorldSpace = true;

		public int positionCount { get { return _pos.Length; } set { Array.Resize(ref _pos, Math.Max(0, value)); } }
		public void SetPosition(int index, Vector3 position) { _pos[index] = position; }
		public Vector3 GetPosition(int index) { return _pos[index]; }
		public void SetPositions(Vector3[] positions) { Array.Copy(positions, _pos, Math.Min(positions.Length, _pos.Length)); }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		// Nothing is rendered, so every named shader is available.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (!s_shaders.TryGetValue(name, out Shader s) || s == null) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			lock (s_ids) { if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1; return id; }
		}
	}

	public class Material : Object
	{
		public Shader shader;
		int _queue = -1;
		readonly Dictionary<int, object> _props = new Dictionary<int, object>();
		readonly HashSet<string> _keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; _props[Shader.PropertyToID("_Color")] = Color.white; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name; _queue = source._queue;
			foreach (var kv in source._props) _props[kv.Key] = kv.Value;
			_keywords.UnionWith(source._keywords);
		}

		public int renderQueue { get { return _queue >= 0 ? _queue : 2000; } set { _queue = value; } }

		T Get<T>(int id) { return _props.TryGetValue(id, out object v) && v is T t ? t : default; }
		public void SetColor(string name, Color v) { _props[Shader.PropertyToID(name)] = v; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public void SetFloat(int id, float v) { _props[id] = v; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int id) { return _props.TryGetValue(id, out object v) ? Convert.ToSingle(v) : 0f; }
		public void SetInt(string name, int v) { _props[Shader.PropertyToID(name)] = (float)v; }
		public void EnableKeyword(string k) { _keywords.Add(k); }
		public void DisableKeyword(string k) { _keywords.Remove(k); }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { _w = width; _h = height; this.depth = depth; }
	}
}

namespace UnityEngine.Rendering
{
	public enum BlendMode { Zero = 0, One = 1, OneMinusSrcAlpha = 10 }
}
