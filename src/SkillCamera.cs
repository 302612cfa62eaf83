/*
 * Keeps an object turned toward the Lookat point using UpVector. Awake caches the transform and
 * the first child Camera, and callers can replace both through the properties.
 */
using UnityEngine;

public class SkillCamera : MonoBehaviour
{
	/// <summary>
	/// カメラが見る座標
	/// </summary>
	Vector3 m_Lookat;
	/// <summary>
	/// 向き調整用Upベクトル
	/// </summary>
	Vector3 m_UpVector = Vector3.up;
	/// <summary>
	/// 自身の Transform キャッシュ
	/// </summary>
	Transform m_CacheTrans;
	/// <summary>
	/// 自身の Camera キャッシュ
	/// </summary>
	Camera m_CacheCamera ;

	public Vector3 UpVector {
		get { return m_UpVector; }
		set { m_UpVector = value; }
	}

	public Vector3 Lookat {
		get{ return m_Lookat; }
		set{ m_Lookat = value; }
	}

	public Transform CacheTrans {
		get { return m_CacheTrans; }
		set{ m_CacheTrans = value; }
	}

	public Camera CacheCamera {
		get{ return m_CacheCamera; }
		set{ m_CacheCamera = value; }
	}

	void Awake()
	{
		m_CacheTrans = transform;
		m_CacheCamera = GetComponentInChildren<Camera>();
	}

	/// <summary>
	/// Runs in LateUpdate so the rotation uses the Lookat set during Update.
	/// </summary>
	void LateUpdate()
	{
		Vector3 forward = m_Lookat - m_CacheTrans.position;
		// Skips rotating when the position equals Lookat, since a zero look direction gives no
		// rotation.
		if (forward != Vector3.zero)
		{
			forward.Normalize();
			Quaternion newRotation = Quaternion.LookRotation(forward , m_UpVector);
			m_CacheTrans.rotation = newRotation ;
		}
	}
}
