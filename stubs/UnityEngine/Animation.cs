// Stand-in of the Unity engine: legacy Animation, AnimationState, AnimationClip, AnimationEvent, AnimationCurve, Keyframe.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public SendMessageOptions messageOptions;
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		// No curve is set on a clip here: it lasts 0 seconds.
		public float length { get { return 0f; } }
		public WrapMode wrapMode { get; set; }

		public void AddEvent(AnimationEvent evt) { events.Add(evt); }
	}

	public sealed class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		bool m_Started;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public AnimationState this[string name] { get { return State(name); } }
		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name) { var s = State(name); return s != null && s.enabled; }
		public bool Play() { return clip != null && Play(clip.name); }
		// Both modes stop the others: every state plays on the one layer.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			var state = State(animation);
			if (state == null) return false;
			foreach (var s in m_States) if (s != state) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			return true;
		}
		public void Stop() { foreach (var s in m_States) { s.enabled = false; s.time = 0f; } }
		public void AddClip(AnimationClip clip, string newName)
		{
			var s = m_States.Find(x => x.name == newName);
			if (s == null) m_States.Add(s = new AnimationState { name = newName });
			s.clip = clip;
		}
		public IEnumerator GetEnumerator() { return m_States.GetEnumerator(); }

		AnimationState State(string name)
		{
			var s = m_States.Find(x => x.name == name);
			if (s == null && clip != null && clip.name == name) { AddClip(clip, name); s = m_States[m_States.Count - 1]; }
			return s;
		}

		internal override void EngineAwake() { Animators.animations.Add(this); m_Started = false; }

		// Advances the playing states; events fire as their time is passed, and a clip that does not
		// loop stops at its end (ClampForever holds the last frame).
		internal void Step(float dt)
		{
			if (!m_Started) { m_Started = true; if (playAutomatically && !isPlaying) Play(); }
			foreach (var s in m_States.ToArray()) {
				if (!s.enabled) continue;
				float len = s.length, from = s.time, to = from + dt * s.speed;
				// A state whose speed is 0 or negative does not move in this stub, unlike Unity,
				// which plays a negative speed backwards.
				if (to <= from) continue;
				var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip != null ? s.clip.wrapMode : WrapMode.Default;
				s.time = to;
				Fire(s, from, to, len);
				if (to < len) continue;
				// PingPong wraps back to the start here just as Loop does, whereas Unity plays the
				// clip forwards and backwards in turn.
				if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f) { s.time = to % len; Fire(s, 0f, s.time, len); }
				else if (mode != WrapMode.ClampForever) { s.enabled = false; s.time = 0f; }
			}
		}

		void Fire(AnimationState s, float from, float to, float len)
		{
			if (s.clip == null) return;
			foreach (var e in s.clip.events.ToArray())
				if (e.time >= from && (e.time < to || to >= len && e.time <= len) && !destroyed && go.activeInHierarchy)
					go.SendMessage(e.functionName, null, e.messageOptions);
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	[Serializable]
	public sealed class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];

		// Cubic Hermite between the surrounding keys, clamped outside them.
		public float Evaluate(float time)
		{
			var k = m_Curve;
			if (k.Length == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < time) i++;
			Keyframe a = k[i - 1], b = k[i];
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
