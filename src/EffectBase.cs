/*
 * Treats every ParticleSystem under an effect object as one unit that can be played, stopped,
 * rate-scaled and queried. Awake caches the transform, the systems and their starting emission
 * rates, and SetRateRatio later scales from those saved rates. With auto-destroy on, Update waits
 * until no system is playing, rewinds them and passes the effect to the EffectManager singleton.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// エフェクトのパーティクルを管理する
/// </summary>
public class EffectBase : MonoBehaviour {
	[SerializeField]
	private Vector3 m_Offset = Vector3.zero;				// ローカルポジションの初期位置
	[SerializeField]
	private float m_Duration;
	[SerializeField]
	private bool m_EnableAutoDestroy;
	[SerializeField]
	private bool m_ChaseTarget;

	private string m_Path;									// エフェクトのパス
	private Transform m_CacheTrans;							// 自身のトランスフォーム
	private ParticleSystem[] m_CacheParticles;				// パーティクルエミッター
	/// <summary>
	/// Filled by RefreshParticles with one entry per element of m_CacheParticles, in the same
	/// order.
	/// </summary>
	private float[] m_Originalrate;							// パーティクルのオリジナルの個数

	#region Property
	public bool EnableAutoDestroy {
		get { return m_EnableAutoDestroy; }
		set { m_EnableAutoDestroy = value; }
	}
	public bool ChaseTarget {
		get { return m_ChaseTarget; }
		set { m_ChaseTarget = value; }
	}
	public string Path {
		get { return m_Path; }
		set { m_Path = value; }
	}
	public Transform CacheTrans {
		get { return m_CacheTrans; }
		set { m_CacheTrans = value; }
	}
	public ParticleSystem[] CacheParticle {
		get { return m_CacheParticles; }
		set { m_CacheParticles = value; }
	}
	#endregion

	#region MonoBehaviourMessages
	protected virtual void Awake() {
		m_CacheTrans = transform;
		RefreshParticles();
		
		// Adds a Chaser only when ChaseTarget is set and none is present, so the object never ends
		// up with two.
		if(ChaseTarget && !GetComponent<Chaser>())
		{
			gameObject.AddComponent<Chaser>();
		}
	}
	
	/// <summary>
	/// Run this again whenever child systems are added or removed, because SetRateRatio pairs both
	/// arrays by index.
	/// </summary>
	public virtual void RefreshParticles()
	{
		m_CacheParticles = GetComponentsInChildren<ParticleSystem>();
		
		m_Originalrate = new float[m_CacheParticles.Length];
		for(int i = 0; i < m_Originalrate.Length; i ++) {
			m_Originalrate[i] = m_CacheParticles[i].emissionRate;
		}
	}
	protected virtual void Update() {
		// IsPlaying is false when there are no systems, so an empty auto-destroy effect is passed
		// on in its first frame.
		if(m_EnableAutoDestroy && !IsPlaying())
		{
			foreach(var em in m_CacheParticles)
			{
				if(!em)
				{
					continue;
				}
				em.time = 0;
			}
			Singleton<EffectManager>.I.DestroyEffect(this);
		}
	}
	#endregion

	/// <summary>
	/// 座標を元の位置に戻す
	/// </summary>
	public void ClearLocal() {
		// Resets to the serialized offset, not to zero.
		m_CacheTrans.localPosition		= m_Offset;
		m_CacheTrans.localRotation		= Quaternion.identity;
	}

	/// <summary>
	/// パーティクルの個数を調整
	/// </summary>
	public virtual void SetRateRatio(float t) {
		// Scales from the saved rates rather than the current ones, so calls don't compound: an
		// original rate of 20 gives 10 for t = 0.5, then 40 for t = 2.
		for(int i = 0; i < m_Originalrate.Length; i ++) {
			m_CacheParticles[i].emissionRate = m_Originalrate[i] * t;
		}
	}

	/// <summary>
	/// Returns the larger of m_Duration and the longest duration plus start lifetime of any system;
	/// m_Duration 1 and a system with duration 2 and lifetime 1.5 give 3.5.
	/// </summary>
	public float GetMaxDuration()
	{
		if( CacheParticle.Any())
		{
			return Mathf.Max(m_Duration, CacheParticle.Select(p => p.duration + p.startLifetime).Max());
		}
		return m_Duration;
	}

	/// <summary>
	/// アクティブかどうか
	/// </summary>
	public virtual bool IsPlaying() {
		
		foreach(var em in m_CacheParticles)
		{
			if(!em)
			{
				continue;
			}
			if(em.isPlaying)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when every live system is stopped, and also when there are none. A paused system is
	/// neither playing nor stopped, so IsPlaying and IsStop can both be false.
	/// </summary>
	public virtual bool IsStop() {
		
		foreach(var em in m_CacheParticles)
		{
			if(!em)
			{
				continue;
			}
			if(!em.isStopped)
			{
				return false;
			}
		}
		
		return true;
	}
	
	public virtual void Play()
	{
		foreach(var em in m_CacheParticles)
		{
			if(!em)
			{
				continue;
			}
			em.Play();
		}
	}
	
	public virtual void Stop() {
		foreach(var em in m_CacheParticles)
		{
			if(em != null)
			{
				em.Stop();
				// Clear removes particles already emitted, so the effect vanishes at once instead
				// of dying out.
				em.Clear();
			}
		}
	}
}
