// Stand-in of the Unity engine: Renderer and its kinds, MeshFilter, Mesh, CombineInstance, BoneWeight.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public sealed partial class GameObject
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	// Keeps its state; draws nothing. A new renderer has the shared default material.
	public class Renderer : Component
	{
		static Material s_Default;
		bool m_Enabled = true;
		Material[] m_Materials;
		MaterialPropertyBlock m_Block;

		public Renderer()
		{
			if (s_Default == null) s_Default = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
			m_Materials = new[] { s_Default };
		}

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The first read gives this renderer its own copy of the material, as Unity does.
		public Material material { get { return m_Materials.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		Material Own(int i)
		{
			Material m = m_Materials[i];
			if (m == null || m.owner == this) return m;
			m = new Material(m) { name = m.name + " (Instance)", owner = this };
			return m_Materials[i] = m;
		}

		/// <summary>
		/// The block is only kept and nothing here reads it back, while Unity uses its values when
		/// drawing this renderer.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }

		// World axis-aligned box around the local bounds of what is drawn.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Bounds local;
				if (!LocalBounds(out local)) return new Bounds(t.position, Vector3.zero);
				Vector3 c = local.center, e = local.extents;
				Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal virtual bool LocalBounds(out Bounds b) { b = new Bounds(); return false; }
	}

	public class MeshRenderer : Renderer
	{
		internal override bool LocalBounds(out Bounds b)
		{
			TextMesh text = GetComponent<TextMesh>();
			MeshFilter filter = GetComponent<MeshFilter>();
			b = text != null ? text.LocalBounds() : filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds();
			return text != null || filter != null && filter.sharedMesh != null;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_Mesh;
		Transform[] m_Bones = new Transform[0];
		Bounds m_LocalBounds;
		bool m_HasLocalBounds;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
		public Bounds localBounds { get { return m_LocalBounds; } set { m_LocalBounds = value; m_HasLocalBounds = true; } }

		internal override bool LocalBounds(out Bounds b)
		{
			b = m_HasLocalBounds || m_Mesh == null ? m_LocalBounds : m_Mesh.bounds;
			return m_HasLocalBounds || m_Mesh != null;
		}
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		float m_StartWidth = 1f, m_EndWidth = 1f;

		public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, count); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float startWidth { get; set; }
		public float endWidth { get; set; }
	}

	public sealed class ClothRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

		// The first read gives this filter its own copy of the mesh (a new empty one if there is none), as Unity does.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh { owner = this };
				else if (m_Mesh.owner != this) m_Mesh = new Mesh(m_Mesh) { name = m_Mesh.name + " Instance", owner = this };
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	/// <summary>
	/// Only the first bone index is kept, while Unity's BoneWeight also has boneIndex1 to
	/// boneIndex3 and weight0 to weight3.
	/// </summary>
	public struct BoneWeight
	{
		public int boneIndex0;
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	// The arrays are copied in and out, as Unity does. One triangle list (submeshes are only counted).
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		int m_SubMeshCount = 1;
		Bounds m_Bounds;
		internal Object owner;

		public Mesh() { }
		internal Mesh(Mesh m)
		{
			m_Vertices = m.m_Vertices; m_Normals = m.m_Normals; m_Tangents = m.m_Tangents; m_Uv = m.m_Uv; m_Uv2 = m.m_Uv2;
			m_Colors = m.m_Colors; m_Triangles = m.m_Triangles; m_BoneWeights = m.m_BoneWeights;
			m_SubMeshCount = m.m_SubMeshCount; m_Bounds = m.m_Bounds;
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		/// <summary>
		/// Indices are not checked against the vertex count here, while Unity refuses triangles
		/// that point past the vertices and logs an error.
		/// </summary>
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); RecalculateBounds(); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public int subMeshCount { get { return m_SubMeshCount; } set { m_SubMeshCount = value; } }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void RecalculateBounds()
		{
			m_Bounds = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in m_Vertices) m_Bounds.Encapsulate(v);
		}

		public void Clear()
		{
			m_Vertices = m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Uv = m_Uv2 = new Vector2[0];
			m_Colors = new Color[0]; m_Triangles = new int[0]; m_BoneWeights = new BoneWeight[0];
			m_SubMeshCount = 1; m_Bounds = new Bounds();
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// Every triangle of each part is taken and subMeshIndex is ignored, and tangents and
			// colors are dropped, while Unity takes only the chosen submesh and combines those
			// attributes as well.
			var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var uv2 = new List<Vector2>();
			var bw = new List<BoneWeight>(); var tri = new List<int>();
			foreach (CombineInstance c in combine)
			{
				if (c.mesh == null) continue;
				Mesh m = c.mesh;
				foreach (int i in m.m_Triangles) tri.Add(i + v.Count);
				foreach (Vector3 p in m.m_Vertices) v.Add(useMatrices ? c.transform.MultiplyPoint3x4(p) : p);
				foreach (Vector3 p in m.m_Normals) n.Add(useMatrices ? c.transform.MultiplyVector(p).normalized : p);
				uv.AddRange(m.m_Uv); uv2.AddRange(m.m_Uv2); bw.AddRange(m.m_BoneWeights);
			}
			m_Vertices = v.ToArray(); m_Normals = n.ToArray(); m_Uv = uv.ToArray(); m_Uv2 = uv2.ToArray();
			m_BoneWeights = bw.ToArray(); m_Triangles = tri.ToArray();
			m_SubMeshCount = mergeSubMeshes ? 1 : combine.Length;
			RecalculateBounds();
		}
	}
}
