/*
 * Rebuilds a mesh every frame that places m_ParticleNum square billboards along a smooth iTween
 * curve through m_Path. Each square faces the render camera by using the camera's right and up
 * axes. Each square is written as six unshared vertices forming two triangles. Path points are
 * used directly as mesh coordinates.
 */
using UnityEngine;
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class ParticleLine : MonoBehaviour
{
	[SerializeField]
	private Vector3[] m_Path;				// 描画のポイント
	[SerializeField]
	private Camera m_RenderCamera;			// 描画カメラ
	[SerializeField]
	private float m_Size = 1f;				// 描画サイズ
	[SerializeField]
	private int m_ParticleNum = 10;			// パーティクルの数
	private Mesh m_Mesh;					// 描画用メッシュ
	private MeshFilter m_MeshFilter;		// メッシュフィルター

	#region Property
	public Vector3[] Path {
		get { return m_Path; }
		set { m_Path = value; }
	}
	public float Size {
		get { return m_Size; }
		set { m_Size = value; }
	}
	public int ParticleNum {
		get { return m_ParticleNum; }
		set { m_ParticleNum = value; }
	}
	public Camera RenderCamera {
		get { return m_RenderCamera; }
		set { m_RenderCamera = value; }
	}
	#endregion

	private void Awake()
	{
		m_Mesh = new Mesh();
		m_MeshFilter = GetComponent<MeshFilter>();
	}
	private void Update ()
	{

		// iTween.PointOnPath needs at least two points; with fewer, the last built mesh stays.
		if(m_Path.Length < 2)
		{
			return;
		}

		// These are half-extents, so each square is m_Size wide and tall.
		Vector3 right = m_RenderCamera.transform.right * m_Size * 0.5f;
		Vector3 up = m_RenderCamera.transform.up * m_Size * 0.5f;
		// Six vertices per square, so 10 squares give 60 vertices and 20 triangles.
		int num = m_ParticleNum * 6;

		Vector3[] vertices = new Vector3[num];
		Vector2[] uvmap = new Vector2[num];
		Color[] colors = new Color[num];
		int[] indices = new int[num];
		int nextIndex = 0;
		Vector3 pos;
		
		// Parameters run 0, 1/n, …, (n−1)/n. With 10 squares they sit at 0, 0.1, …, 0.9, and none
		// lands on the last point.
		for(int i = 0; i < m_ParticleNum; i++)
		{
			// ポイント上のポジションを取得
			pos = iTween.PointOnPath(m_Path, (float)i / m_ParticleNum);
			
			// Indices count up. The first triangle is top-right, bottom-left, bottom-right and the
			// second is top-left, bottom-left, top-right, each with the matching UV corner.
			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(1f, 1f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos + right + up;
			
			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(0f, 0f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos - right - up;
			
			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(1f, 0f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos + right - up;
			
			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(0f, 1f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos - right + up;
			
			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(0f, 0f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos - right - up;

			indices[nextIndex] = nextIndex;
			uvmap[nextIndex] = new Vector2(1f, 1f);
			colors[nextIndex] = Color.white;
			vertices[nextIndex++] = pos + right + up;
		}

		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvmap;
		m_Mesh.colors = colors;
		m_Mesh.triangles = indices;
		
		m_Mesh.RecalculateBounds();
		
		// The same Mesh object is reused and overwritten each frame.
		m_MeshFilter.sharedMesh = m_Mesh;

		m_MeshFilter.sharedMesh.name = "ParticleLine";
	}
}
