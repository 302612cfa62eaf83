/*
 * Shows an animated object at a position chosen by screen orientation, then plays its default clip
 * to the end, then roop for m_PlayTime seconds, then end. Init sets both positions and should
 * precede Play, or both stay zero vectors.
 */
using UnityEngine;
using System.Collections;

// アニメーションの再生を管理する
public class SmoothMove : MonoBehaviour
{
	Transform CacheTrans = null;
	Animation CacheAnimation;
	Vector3 m_LandPos;
	Vector3 m_PortPos;

	[SerializeField]
	private float m_PlayTime = 0f;

	private void Awake()
	{
		CacheTrans = transform;
		CacheAnimation = animation;
	}

	public void Init(Vector3 portPos, Vector3 landPos)
	{
		m_PortPos = portPos;
		m_LandPos = landPos;
	}

	public Coroutine Play()
	{
		if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT)
		{
			CacheTrans.position = m_PortPos;
		}
		else
		{
			CacheTrans.position = m_LandPos;
		}
		SetActive(true);
		return StartCoroutine(_Play());
	}

	private IEnumerator _Play()
	{
		// Ends at once if there is no Animation or one is already playing, so a repeated Play
		// won't restart it.
		if (CacheAnimation == null || CacheAnimation.isPlaying)
		{ yield break; }
		CacheAnimation.Play();
		while (CacheAnimation.isPlaying)
		{ yield return new WaitForEndOfFrame(); }
		CacheAnimation.Play("roop");
		yield return new WaitForSeconds(m_PlayTime);
		CacheAnimation.Play("end");
	}

	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	public bool IsPlaying()
	{
		return CacheAnimation.isPlaying;
	}
}
