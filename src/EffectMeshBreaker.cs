/*
 * In Awake, rewrites the shared mesh's normals and tangents so they carry data for each triangle.
 * Each vertex of a triangle gets the triangle's centroid as its normal and one random unit
 * direction, with w 0, as its tangent. The change reaches every object that uses this mesh.
 */
using UnityEngine;

public class EffectMeshBreaker : MonoBehaviour {
	
	private Mesh m_Mesh;
	
	private void Awake() {
		MeshFilter mf =	GetComponent<MeshFilter>();
		if(mf != null) {
			m_Mesh = mf.sharedMesh;
			if(m_Mesh != null) {
				Vector3[] normals	= m_Mesh.normals;
				Vector4[] tangents	= m_Mesh.tangents;
				int[] ids			= m_Mesh.triangles;
				
				Vector3 p				= Vector3.zero;
				Vector3 normal			= Vector3.zero;
				
				// A vertex shared by several triangles keeps the values of the last triangle
				// listed.
				for(int i = 0; i < ids.Length; i ++) {
					if(i % 3 == 0) {
						Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, -0.2f));
						dir.Normalize();
						normal = dir;
						p = m_Mesh.vertices[ids[i]] + m_Mesh.vertices[ids[i+1]] + m_Mesh.vertices[ids[i+2]];
						p /= 3f;
					}
					int id = ids[i];
					tangents[id] = new Vector4(normal.x, normal.y, normal.z, 0f);
					
					normals[id] = p;
				}
				m_Mesh.normals	= normals;
				m_Mesh.tangents = tangents;
			}
		}
	}
	
	void Start () {
		
	}
}
