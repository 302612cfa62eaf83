/*
 * Builds a camera-facing ribbon through m_Path each frame, making each pair of neighbouring points
 * into a quad offset both ways along the camera's right axis. Vertex colours come from the Point
 * at each end, so colour blends along each segment, and every segment maps the whole texture once.
 */
using UnityEngine;
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PolyLine : MonoBehaviour
{
	[SerializeField]
	private Point[] m_Path;				// ポイントの配列
	[SerializeField]
	private Camera m_RenderCamera;		// 描画カメラ
	[SerializeField]
	private float m_Width = 1f;			// ラインの幅
	private Mesh m_Mesh;				// 作成するメッシュ
	private MeshFilter m_MeshFilter;	// ターゲットになるMeshFilter

	#region Property
	public Point[] Path {
		get { return m_Path; }
		set { m_Path = value; }
	}
	public float Width {
		get { return m_Width; }
		set { m_Width = value; }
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
		if(m_Path.Length < 2)
		{
			return;
		}

		// Clearing first lets the vertex count shrink without the old triangle list pointing past
		// the new vertices.
		m_Mesh.Clear();

		// 描画カメラの右向きベクトルを取る
		Vector3 right = m_RenderCamera.transform.right;
		// The offset is applied on each side, so the ribbon spans 2 × m_Width; a width of 1 gives
		// 2 units.
		Vector3 scale = right * m_Width;

		// 数
		int num = (m_Path.Length - 1) * 6;
		Vector3[] vertices = new Vector3[num];
		Vector2[] uv = new Vector2[vertices.Length];
		Color[] colors = new Color[num];
		int[] triangle = new int[num];
		int id = 0;

		// 四角の定義

		for(int i = 0; i < m_Path.Length - 1; ++i)
		{
			// 4         2, 5
			// 
			// 3         0, 1

			triangle[id] = id;
			// u is 1 on the +right side and 0 on the other; v is 0 at point i and 1 at point i+1.
			uv[id] = new Vector2( 1, 1 );
			colors[id] = m_Path[i+1].m_Color;
			vertices[id ++] = m_Path[i+1].m_Position + scale;

			triangle[id] = id;
			uv[id] = new Vector2( 0, 0 );
			colors[id] = m_Path[i].m_Color;
			vertices[id ++] = m_Path[i].m_Position - scale;

			triangle[id] = id;
			uv[id] = new Vector2( 1, 0 );
			colors[id] = m_Path[i].m_Color;
			vertices[id ++] = m_Path[i].m_Position + scale;

			triangle[id] = id;
			uv[id] = new Vector2( 0, 1 );
			colors[id] = m_Path[i+1].m_Color;
			vertices[id ++] = m_Path[i+1].m_Position - scale;


			triangle[id] = id;
			uv[id] = new Vector2( 0, 0 );
			colors[id] = m_Path[i].m_Color;
			vertices[id ++] = m_Path[i].m_Position - scale;

			triangle[id] = id;
			uv[id] = new Vector2( 1, 1 );
			colors[id] = m_Path[i+1].m_Color;
			vertices[id ++] = m_Path[i+1].m_Position + scale;
		}

		// 設定

		m_Mesh.vertices = vertices;	// 頂点配置
		m_Mesh.uv = uv;				// テクスチャ
		m_Mesh.colors = colors;	// 色
		m_Mesh.triangles = triangle;

		// 境界再計算
		m_Mesh.RecalculateBounds();

		// メッシュを設定
		m_MeshFilter.sharedMesh = m_Mesh;
		m_MeshFilter.sharedMesh.name = "PolyLine";
	}

	/// <summary>
	/// ラインを描くポイント
	/// </summary>
	[System.Serializable]
	public class Point 
	{
		/// <summary>
		/// Serializable so the path can be edited in the inspector; the constructor lets code build
		/// paths.
		/// </summary>
		public Vector3 m_Position = Vector3.zero;	// ポジション
		public Color m_Color = Color.white;			// カラー

		public Point(Vector3 pos, Color color)
		{
			m_Position = pos;
			m_Color = color;
		}
	}
}
