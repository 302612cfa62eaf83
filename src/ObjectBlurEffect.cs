/*
 * Shows a fading afterimage of a skinned mesh. Setup gives it a mesh, and UpdateBone copies a pose
 * into its own rig and detaches it from the player so the pose stays where it was taken.
 * StartRender then fades the image out, hides it and reattaches it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class ObjectBlurEffect : MonoBehaviour {
	[SerializeField]
	private Vector3 m_Offset;				// ブラーの初期位置
	[SerializeField]
	private bool m_UseLocal;				// ローカル位置を参照するか
	
	/// <summary>
	/// The parent at Awake time; RenderBlur restores it after each fade.
	/// </summary>
	private Transform m_PlayerTrans;		// プレーヤーのトランスフォーム
	private Transform m_CacheTransform;		// 自身のトランスフォーム
	private Transform[] m_Bones;			// ブラー用マネキンのリグ
	private GameObject[] m_BoneParent;		// ブラー用マネキンのリグ
	private SkinnedMeshRenderer m_MeshRenderer;	// マネキンのメッシュレンダラー

	private void Awake() {
		m_MeshRenderer			= GetComponent<SkinnedMeshRenderer>();
		m_MeshRenderer.enabled	= false;
		m_CacheTransform		= transform;
		// プレーヤーの座標を取っておく
		m_PlayerTrans			= m_CacheTransform.parent;
	}


	/// <summary>
	/// リグとメッシュの初期化
	/// </summary>
	public void Setup(Mesh mesh, Transform[] bones) {
		m_MeshRenderer.sharedMesh = mesh;
		m_MeshRenderer.bones = bones;
	}

	/// <summary>
	/// 表示するリグを更新
	/// </summary>
	public void UpdateBone(Transform[] bones) {
		// Detached so the snapshot stays in place in the world while the player moves on.
		m_CacheTransform.parent = null;
		
		// Both arrays are sized by the first call, so later calls must pass no more bones than
		// that.
		if(m_Bones == null) {
			m_Bones = new Transform[bones.Length];
		}
		if(m_BoneParent == null) {
			m_BoneParent = new GameObject[bones.Length];
		}
		
		for(int i = 0; i < bones.Length; i ++) {
			if(m_BoneParent[i] == null) {
				m_BoneParent[i] = new GameObject();
			}

			// Copy bones are created once, parented to this object and reused on every call.
			if(m_Bones[i] == null) {
				m_Bones[i]			= m_BoneParent[i].transform;
				m_Bones[i].parent	= m_CacheTransform;
			}

			// ボーンの位置を渡す
			if(m_UseLocal) {
				// With m_UseLocal the offset turns with this object; otherwise it is a fixed world
				// offset.
				m_Bones[i].position	= bones[i].position + m_CacheTransform.rotation * m_Offset;
			}
			else {
				m_Bones[i].position	= bones[i].position + m_Offset;
			}
			m_Bones[i].rotation		= bones[i].rotation;
			m_Bones[i].localScale	= bones[i].localScale;
		}
		
		m_MeshRenderer.bones = m_Bones;
	}
	
	public void StartRender(float start_alpha = 0.6f, float display_time = 0.2f, float delay = 0.1f) {
		StartCoroutine(RenderBlur(start_alpha, display_time, delay));
	}
	
	private IEnumerator RenderBlur(float start_alpha, float display_time, float delay) {
		// 少し遅らせて始める
		yield return new WaitForSeconds(delay);
		
		float alpha = start_alpha;
		float timer = 0f;
		
		// ブラーを表示
		m_MeshRenderer.enabled		= true;
		
		bool done = true;
		while(done) {
			timer += Time.deltaTime;
			// With the defaults 0.6 and 0.2 s, after 0.1 s t is 0.5 and alpha is 0.3. The loop
			// ends on the frame in which t reaches 1, after writing alpha 0.
			float t = timer / display_time;
			if(t >= 1f) {
				t = 1f;
				done = false;
			}
			alpha = Mathf.Lerp(start_alpha, 0f, t);
			m_MeshRenderer.material.SetFloat("_Alpha", alpha);
			yield return null;
		}
		// ブラーを非表示に
		m_MeshRenderer.enabled = false;
		// 親を設定
		m_CacheTransform.parent = m_PlayerTrans;
	}


	/// <summary>
	/// ブラーが表示中かどうか
	/// </summary>
	public bool IsRender() {
		// True from the end of the delay until the fade finishes.
		return m_MeshRenderer.enabled;
	}
}
