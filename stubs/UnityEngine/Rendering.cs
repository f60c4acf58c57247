// Stands in for the Unity engine's rendering: renderers, materials, shaders, textures, meshes, lightmaps,
// render settings and gizmos. Nothing is drawn; each keeps what is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		// every shader name is known here; the same name gives the same shader
		public static Shader Find(string name)
		{
			// Unity's Shader.Find returns null for a name that matches no shader; here only a null
			// name gives null.
			if (name == null) return null;
			lock (s_Shaders)
			{
				Shader s;
				if (!s_Shaders.TryGetValue(name, out s))
				{
					s = new Shader();
					s.m_Name = name;
					s.m_IsAsset = true;
					s_Shaders[name] = s;
				}
				return s;
			}
		}

		public static void SetGlobalColor(string propertyName, Color color) { lock (s_Globals) s_Globals[propertyName] = color; }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { lock (s_Globals) s_Globals[propertyName] = vec; }
		public static void SetGlobalFloat(string propertyName, float value) { lock (s_Globals) s_Globals[propertyName] = value; }
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			m_Name = "";
		}


		internal Material() : this(Shader.Find("Diffuse")) { }

		internal override Object CloneObject()
		{
			Material m = (Material)base.CloneObject();
			m.m_Properties = new Dictionary<string, object>(m_Properties);
			return m;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		// the shaders here have every property
		public bool HasProperty(string propertyName) { return true; }

		T Get<T>(string key, T defaultValue)
		{
			object v;
			return m_Properties.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Properties[propertyName + "_Offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_Offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_Scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_Scale", Vector2.one); }
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		int m_AnisoLevel = 1;
		FilterMode m_FilterMode = FilterMode.Bilinear;
		TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public int anisoLevel { get { return m_AnisoLevel; } set { m_AnisoLevel = value; } }
		public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
		public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		internal Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		internal override Object CloneObject()
		{
			Texture2D t = (Texture2D)base.CloneObject();
			if (m_Pixels != null) t.m_Pixels = (Color[])m_Pixels.Clone();
			return t;
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null) m_Pixels = new Color[Math.Max(0, m_Width * m_Height)];
				return m_Pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width <= 0 || m_Height <= 0) return Color.clear;
			// Out-of-range coordinates are always clamped here, whatever wrapMode holds; Unity
			// clamps or repeats them by the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			Pixels[y * m_Width + x] = color;
		}

		// the screen holds nothing to read: the pixels read are clear
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.clear);
		}

		/// <summary>
		/// Does nothing here; Unity uploads the set pixels to the graphics card, and GetPixel here
		/// reads the same array SetPixel writes.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// The depth argument is ignored here; Unity's render texture keeps it as its depth buffer
		/// bits.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		int m_SubMeshCount = 1;

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public int subMeshCount { get { return m_SubMeshCount; } set { m_SubMeshCount = value; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
		}

		// the vertices and triangles of the meshes put together (moved by their matrices if asked)
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> vertices = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<Color> colors = new List<Color>();
			List<int> triangles = new List<int>();
			// Each instance's subMeshIndex is ignored here and all its triangles are taken, where
			// Unity takes only that sub-mesh; when not merging, the triangles still share one list
			// and only the sub-mesh count changes.
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				int offset = vertices.Count;
				foreach (Vector3 v in ci.mesh.m_Vertices) vertices.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				uv.AddRange(ci.mesh.m_UV);
				colors.AddRange(ci.mesh.m_Colors);
				foreach (int t in ci.mesh.m_Triangles) triangles.Add(t + offset);
			}
			m_Vertices = vertices.ToArray();
			m_UV = uv.ToArray();
			m_Colors = colors.ToArray();
			m_Triangles = triangles.ToArray();
			m_SubMeshCount = mergeSubMeshes ? 1 : Math.Max(1, combine.Length);
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		Mesh m_SharedMesh;
		bool m_Instanced;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; m_Instanced = false; } }

		// this filter's own copy of the mesh
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null) { m_SharedMesh = new Mesh(); m_Instanced = true; }
				else if (!m_Instanced) { m_SharedMesh = (Mesh)Instantiate(m_SharedMesh); m_Instanced = true; }
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; m_Instanced = true; }
		}
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; }
		}

		// this renderer's own copies of its materials
		public Material material
		{
			get
			{
				Instance();
				if (m_Materials.Length == 0) m_Materials = new Material[] { new Material() };
				if (m_Materials[0] == null) m_Materials[0] = new Material();
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = (Material)Instantiate(m_Materials[i]);
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ClothRenderer : Renderer
	{
	}

	public class LODGroup : Component
	{
		int m_ForcedLOD = -1;

		/// <summary>
		/// Only the index is kept here; in Unity the forced level decides which renderers of the
		/// group show, and -1 turns forcing off.
		/// </summary>
		public void ForceLOD(int index) { m_ForcedLOD = index; }
	}

	public enum ColorSpace
	{
		Uninitialized = -1,
		Gamma = 0,
		Linear = 1
	}

	public enum LightmapsMode
	{
		NonDirectional = 0,
		CombinedDirectional = 1,
		SeparateDirectional = 2,
		Single = 0,
		Dual = 1,
		Directional = 2
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
		}
		public static ColorSpace bakedColorSpace { get; set; }
		public static LightmapsMode lightmapsMode { get; set; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
