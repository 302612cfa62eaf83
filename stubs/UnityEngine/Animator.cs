// Stand-in of the Unity engine: Animator (a small state model), AnimatorStateInfo, RuntimeAnimatorController.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Name, m_Tag;
		internal float m_Time, m_Length;
		internal bool m_Loop;

		public int nameHash { get { return m_Name; } }
		public int tagHash { get { return m_Tag; } }
		public float normalizedTime { get { return m_Time; } }
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
	}

	// A state of a controller (UnityHost.AddState): entered when a parameter of its conditions is set
	// and each of them holds (whenHash[i] has whenValue[i]), or after the end of a state whose next it is.
	internal sealed class AnimatorState
	{
		public int shortHash, fullHash, tagHash, nextHash;
		public int[] whenHash;
		public float[] whenValue;
		public float length;
		public bool loop;
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimatorState> states = new List<AnimatorState>();

		internal RuntimeAnimatorController() { }
		internal AnimatorState Find(int hash) { return states.Find(s => s.shortHash == hash || s.fullHash == hash); }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_Controller;
		readonly Dictionary<int, float> m_Params = new Dictionary<int, float>();
		AnimatorStateInfo m_State;
		int m_Next;

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; Enter(value != null && value.states.Count > 0 ? value.states[0].shortHash : 0); }
		}

		// FNV-1a of the UTF-16 code units.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void SetBool(int id, bool value) { Set(id, value ? 1f : 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }
		public void SetFloat(int id, float value) { Set(id, value); }
		public bool GetBool(int id) { float v; return m_Params.TryGetValue(id, out v) && v != 0f; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Enter(stateNameHash);
			if (!float.IsInfinity(normalizedTime)) m_State.m_Time = normalizedTime;
		}
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }
		public void StartPlayback() { }
		public void StopPlayback() { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return m_State; }

		void Set(int id, float value)
		{
			float old;
			if (m_Params.TryGetValue(id, out old) && old == value) return;
			m_Params[id] = value;
			if (m_Controller == null) return;
			var s = m_Controller.states.Find(x => System.Array.IndexOf(x.whenHash, id) >= 0 && Holds(x));
			if (s != null && s.fullHash != m_State.m_Name) Enter(s.shortHash);
		}

		bool Holds(AnimatorState s)
		{
			float v;
			for (int i = 0; i < s.whenHash.Length; i++)
				if ((m_Params.TryGetValue(s.whenHash[i], out v) ? v : 0f) != s.whenValue[i]) return false;
			return true;
		}

		// A state the controller does not know lasts one second and has no tag.
		void Enter(int hash)
		{
			var s = m_Controller != null ? m_Controller.Find(hash) : null;
			m_State = s == null ? new AnimatorStateInfo { m_Name = hash, m_Length = 1f }
				: new AnimatorStateInfo { m_Name = s.fullHash, m_Tag = s.tagHash, m_Length = s.length, m_Loop = s.loop };
			m_Next = s != null ? s.nextHash : 0;
		}

		internal override void EngineAwake() { Animators.animators.Add(this); }

		internal void Step(float dt)
		{
			if (m_State.m_Length > 0f) m_State.m_Time += dt * speed / m_State.m_Length;
			if (!m_State.m_Loop && m_State.m_Time >= 1f && m_Next != 0) Enter(m_Next);
		}
	}

	// Advances Animation, Animator, AudioSource and ParticleSystem once a frame.
	internal static class Animators
	{
		internal static readonly List<Animation> animations = new List<Animation>();
		internal static readonly List<Animator> animators = new List<Animator>();
		internal static readonly List<AudioSource> sources = new List<AudioSource>();
		internal static readonly List<ParticleSystem> particles = new List<ParticleSystem>();

		static Animators()
		{
			EngineLoop.AnimationStep += Step;
			EngineLoop.ResetAll += () => { animations.Clear(); animators.Clear(); sources.Clear(); particles.Clear(); };
		}

		static List<T> Live<T>(List<T> list) where T : Component
		{
			list.RemoveAll(x => x.destroyed);
			return list.FindAll(x => x is Behaviour ? ((Behaviour)(Component)x).live : Physics.Live(x));
		}

		static void Step()
		{
			float dt = Time.deltaTime;
			foreach (var a in Live(animations)) a.Step(dt);
			foreach (var a in Live(animators)) a.Step(dt);
			foreach (var s in Live(sources)) s.Step(UnityHost.FrameTime);
			foreach (var p in Live(particles)) p.Step(dt);
		}
	}

	public static partial class UnityHost
	{
		/// <summary>An empty animator controller (Animator.runtimeAnimatorController); give it states with AddState.</summary>
		public static RuntimeAnimatorController AnimatorController(string name) { return new RuntimeAnimatorController { name = name }; }

		/// <summary>
		/// Adds a state (the first added is the default one) with its tag, length in seconds and looping.
		/// The animator enters it when a parameter of <paramref name="when"/> is set and all its conditions hold:
		/// "A" or "A&amp;B=2" (a name alone has <paramref name="value"/>; a bool true is 1). It leaves a state that does
		/// not loop for <paramref name="next"/> at its end.
		/// </summary>
		public static RuntimeAnimatorController AddState(this RuntimeAnimatorController controller, string name, string tag = null, float length = 1f,
			bool loop = false, string when = null, float value = 1f, string next = null)
		{
			var conditions = when == null ? new string[0] : when.Split('&');
			var state = new AnimatorState {
				shortHash = Animator.StringToHash(name), fullHash = Animator.StringToHash("Base Layer." + name),
				tagHash = tag == null ? 0 : Animator.StringToHash(tag), length = length, loop = loop,
				whenHash = new int[conditions.Length], whenValue = new float[conditions.Length],
				nextHash = next == null ? 0 : Animator.StringToHash(next) };
			for (int i = 0; i < conditions.Length; i++) {
				var c = conditions[i].Split('=');
				state.whenHash[i] = Animator.StringToHash(c[0]);
				state.whenValue[i] = c.Length > 1 ? float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture) : value;
			}
			controller.states.Add(state);
			return controller;
		}
	}
}
