// Stand-in of the Unity engine: AudioSource, AudioClip, ParticleSystem, ParticleEmitter (they keep time; nothing sounds or draws).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	public sealed class AudioClip : Object
	{
		int m_Samples, m_Frequency;

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

		/// <summary>
		/// The channels, _3D and stream arguments are ignored, so the clip keeps no channel count,
		/// unlike Unity's, whose channels property reports it.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
		}
	}

	// Plays in unscaled time until the clip's end, or forever when it loops.
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = clip != null; time = 0f; }
		public void Stop() { m_Playing = false; time = 0f; }

		internal override void EngineAwake() { Animators.sources.Add(this); }

		internal void Step(float dt)
		{
			if (!m_Playing) return;
			float len = clip != null ? clip.length : 0f;
			time += dt * Mathf.Abs(pitch);
			if (time < len) return;
			if (loop && len > 0f) time %= len;
			else Stop();
		}
	}

	// Emits while playing (for duration unless it loops); its particles live startLifetime longer.
	public sealed class ParticleSystem : Component
	{
		bool m_Playing, m_Paused;
		float m_Clock, m_AliveUntil;

		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; internal set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public float time { get; set; }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isStopped { get { return !m_Playing && !Alive; } }

		public void Play(bool withChildren = true) { foreach (var p in Family(withChildren)) { if (!p.m_Playing) p.time = 0f; p.m_Playing = true; p.m_Paused = false; } }
		public void Stop(bool withChildren = true) { foreach (var p in Family(withChildren)) p.m_Playing = p.m_Paused = false; }
		public void Pause(bool withChildren = true) { foreach (var p in Family(withChildren)) p.m_Paused = p.m_Playing; }
		public void Clear(bool withChildren = true) { foreach (var p in Family(withChildren)) p.m_AliveUntil = p.m_Clock; }
		/// <summary>
		/// Creates no particles; it only keeps the system alive for startLifetime longer, unlike
		/// Unity, which emits count particles at once.
		/// </summary>
		public void Emit(int count) { if (count > 0) m_AliveUntil = Mathf.Max(m_AliveUntil, m_Clock + startLifetime); }
		public bool IsAlive(bool withChildren = true) { foreach (var p in Family(withChildren)) if (p.Alive) return true; return false; }

		bool Alive { get { return m_Playing || m_Clock < m_AliveUntil; } }
		IEnumerable<ParticleSystem> Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		internal override void EngineAwake()
		{
			Animators.particles.Add(this);
			if (playOnAwake) Play(false);
		}

		internal void Step(float dt)
		{
			if (m_Paused) return;
			m_Clock += dt;
			if (!m_Playing) return;
			time += dt;
			if (emissionRate > 0f) m_AliveUntil = m_Clock + startLifetime;
			if (!loop && time >= duration) m_Playing = false;
		}
	}

	public sealed class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
	}
}
