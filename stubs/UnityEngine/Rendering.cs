// Stand-in for Unity 4's rendering data (Mesh, Renderer, Material, Shader, textures, fonts, text meshes, GL)
// and cameras, written from the calls the game makes; not Unity's own code. They hold the state the game
// sets and reads; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private Color[] _colors = new Color[0];
		private Vector3[] _normals = new Vector3[0];
		private int[] _triangles = new int[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
		/// Unity gives white colours when the mesh has none.
		public Color[] colors
		{
			get
			{
				// Unity's Mesh.colors gives an empty array when the mesh has no colours; this stub
				// gives one white per vertex instead, and does so as well whenever the stored
				// colour count differs from the vertex count.
				if (_colors.Length == _vertices.Length) return (Color[])_colors.Clone();
				Color[] white = new Color[_vertices.Length];
				for (int i = 0; i < white.Length; i++) white[i] = Color.white;
				return white;
			}
			set { _colors = (Color[])value.Clone(); }
		}
		public int vertexCount { get { return _vertices.Length; } }
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		internal override Object CloneAsset()
		{
			Mesh m = new Mesh { name = name };
			m._vertices = _vertices; m._uv = _uv; m._colors = _colors; m._normals = _normals; m._triangles = _triangles; m.bounds = bounds;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			get { if (sharedMesh && !_owned) { sharedMesh = (Mesh)sharedMesh.CloneAsset(); _owned = true; } return sharedMesh; }
			set { sharedMesh = value; _owned = true; }
		}
		private bool _owned;
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map) { sharedMesh = ((MeshFilter)source).sharedMesh; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material
		{
			get { if (sharedMaterial && !_owned) { sharedMaterial = new Material(sharedMaterial); _owned = true; } return sharedMaterial; }
			set { sharedMaterial = value; _owned = true; }
		}
		private bool _owned;
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			Renderer r = (Renderer)source;
			enabled = r.enabled; sharedMaterial = r.sharedMaterial;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> _colours = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		public Shader shader;
		public int renderQueue = 2000;
		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset = Vector2.zero;
		public int passSet = -1;

		/// <summary>
		/// Unity 4 compiles the given shader source here; this stub only makes a Shader whose name
		/// is the whole text.
		/// </summary>
		public Material(string contents) { shader = new Shader { name = contents }; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; renderQueue = source.renderQueue;
			mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset;
			foreach (KeyValuePair<string, Color> p in source._colours) _colours[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source._textures) _textures[p.Key] = p.Value;
		}
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string property, Color c) { _colours[property] = c; }
		public Color GetColor(string property) { Color c; return _colours.TryGetValue(property, out c) ? c : Color.white; }
		public void SetTexture(string property, Texture t) { _textures[property] = t; }
		public Texture GetTexture(string property) { Texture t; return _textures.TryGetValue(property, out t) ? t : null; }
		/// <summary>
		/// The property name is ignored, so any texture property sets the main offset, whereas
		/// Unity sets the offset of the named property; SetTextureScale below does the same with
		/// the scale.
		/// </summary>
		public void SetTextureOffset(string property, Vector2 offset) { mainTextureOffset = offset; }
		public void SetTextureScale(string property, Vector2 scale) { mainTextureScale = scale; }
		/// <summary>
		/// Nothing is rendered: the pass number is only recorded and true is always returned,
		/// whereas Unity activates the pass for drawing.
		/// </summary>
		public bool SetPass(int pass) { passSet = pass; return true; }
		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Texture : Object
	{
	}
	public class Texture2D : Texture { }

	public class TextAsset : Object
	{
		internal byte[] _bytes;
		public byte[] bytes { get { return _bytes; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
	}

	public class Font : Object
	{
		public Material material;
	}

	/// Holds the text, font and layout the game gives it; nothing is drawn.
	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float offsetZ;
		public int fontSize;
		public float tabSize = 4f;
		public Color color = Color.white;
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			TextMesh t = (TextMesh)source;
			text = t.text; font = t.font; alignment = t.alignment; anchor = t.anchor; characterSize = t.characterSize;
			// tabSize is not copied here, while Unity's Instantiate copies it.
			lineSpacing = t.lineSpacing; offsetZ = t.offsetZ; fontSize = t.fontSize; color = t.color;
		}
	}

	/// Immediate-mode drawing: the vertices given since the last Begin are kept, so they can be read back.
	public static class GL
	{
		public const int LINES = 1;
		public static readonly List<Vector3> Vertices = new List<Vector3>();
		public static void Begin(int mode) { Vertices.Clear(); }
		public static void Vertex(Vector3 v) { Vertices.Add(v); }
	}

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = Color.black;
		public RenderingPath renderingPath;
		public Rect rect = new Rect(0, 0, 1, 1);

		/// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c && c.enabled) return c;
				}
				return null;
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float aspect { get { Rect p = pixelRect; return p.width / p.height; } }

		/// The point in camera space (x right, y up, z forward) scaled to the view: -1..1 across, z the depth.
		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		public Ray ViewportPointToRay(Vector3 viewport)
		{
			float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
			Quaternion r = transform.rotation;
			if (orthographic)
			{
				Vector3 origin = transform.position + r * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
				return new Ray(origin, r * Vector3.forward);
			}
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 dir = r * new Vector3(nx * t * aspect, ny * t, 1f);
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
		public Ray ScreenPointToRay(Vector3 screen)
		{
			Rect p = pixelRect;
			return ViewportPointToRay(new Vector3((screen.x - p.x) / p.width, (screen.y - p.y) / p.height, 0));
		}
		internal override void CopyFrom(Component source, Dictionary<Object, Object> map)
		{
			Camera c = (Camera)source;
			orthographic = c.orthographic; orthographicSize = c.orthographicSize; fieldOfView = c.fieldOfView;
			// clearFlags, backgroundColor and renderingPath are not copied here, while Unity's
			// Instantiate copies them.
			nearClipPlane = c.nearClipPlane; farClipPlane = c.farClipPlane; depth = c.depth; cullingMask = c.cullingMask; rect = c.rect;
		}
	}
}
