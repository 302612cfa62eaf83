/*
 * Counts a lifetime down every frame and, when it runs out, stops the particle system cached in
 * Awake and deactivates the object; Play restarts the countdown and reactivates it.
 */
using UnityEngine;

public class StopByTime : MonoBehaviour {
	[SerializeField] private float m_LifeTime;

	private float m_Timer;

	private ParticleSystem m_ParticleSystem;

	private void Awake() {
		m_ParticleSystem = this.particleSystem;
		m_Timer = m_LifeTime;
	}

	private void Update() {
		if( m_Timer >= float.Epsilon ) {
			m_Timer -= Time.deltaTime;
			if( m_Timer <= float.Epsilon ) {
				Stop();
			}
		}
	}

	public void Play() {
		m_Timer = m_LifeTime;
		this.gameObject.SetActive( true );
	}

	public void Stop() {
		m_Timer = 0;
		m_ParticleSystem.Stop();
		this.gameObject.SetActive( false );
	}

}
