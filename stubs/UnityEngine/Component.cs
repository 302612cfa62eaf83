// Stand-in of the Unity engine: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		GameObject goValue;
		internal GameObject go { get { return goValue; } set { goValue = value; } }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.tf; } }
		public bool active { get { return go.active; } set { go.active = value; } }
		internal override string GetName() { return go == null ? objName : go.name; }
		internal override void SetName(string value) { if (go == null) objName = value; else go.name = value; }

		// Hooks for engine components: after the component is attached, and when it is destroyed.
		internal virtual void EngineAwake() { }
		internal virtual void EngineDestroy() { }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
	}

	public class Behaviour : Component
	{
		bool enabledField = true;
		internal bool enabledValue { get { return enabledField; } set { enabledField = value; } }
		bool liveValue;
		internal bool live { get { return liveValue; } set { liveValue = value; } } // OnEnable has been sent and OnDisable not yet

		public bool enabled
		{
			get { return enabledValue; }
			set { if (enabledValue == value) return; enabledValue = value; if (go != null) EngineLoop.Refresh(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		bool awokenValue, startedValue;
		internal bool awoken { get { return awokenValue; } set { awokenValue = value; } }
		internal bool started { get { return startedValue; } set { startedValue = value; } }
		List<Coroutine> coroutinesValue;
		internal List<Coroutine> coroutines { get { return coroutinesValue; } set { coroutinesValue = value; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = (IEnumerator)Messages.CallByName(this, methodName, value, true);
			return routine == null ? null : Scheduler.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Scheduler.Stop(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { Scheduler.Stop(this, c => true); }

		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time); }
	}
}
