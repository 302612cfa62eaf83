// Stand-in of the Unity engine: script messages by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// The most derived methods of that name taking no argument [0] and one argument [1].
		static MethodInfo[] Lookup(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			found = new MethodInfo[2];
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n < 2 && found[n] == null) found[n] = m;
				}
			return byName[name] = found;
		}

		static object Invoke(MethodInfo m, object target, object value)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Application.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Application.LogException(e); }
			return null;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			var m = Lookup(mb.GetType(), name)[0];
			if (m != null) Invoke(m, mb, null);
		}

		static MethodInfo Pick(MonoBehaviour mb, string name, object value)
		{
			var found = Lookup(mb.GetType(), name);
			return value != null ? found[1] ?? found[0] : found[0] ?? found[1];
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value, bool coroutine)
		{
			var m = Pick(mb, name, value);
			if (m == null)
			{
				Application.Log((coroutine ? "Coroutine '" : "Trying to Invoke method: ") + name + (coroutine ? "' couldn't be started!" : " couldn't be called."), "", LogType.Error);
				return null;
			}
			return Invoke(m, mb, value);
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			if (g.activeInHierarchy)
				foreach (var c in g.components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed) continue;
					var m = Pick(mb, name, value);
					if (m == null) continue;
					received = true;
					Invoke(m, mb, value);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Application.Log("SendMessage " + name + " has no receiver!", "", LogType.Error);
		}
	}

	internal static class Scheduler
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		sealed class Invocation { public MonoBehaviour owner; public string name; public float due; }
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.go.activeInHierarchy || owner.destroyed)
			{
				Application.Log("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", "", LogType.Error);
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			(owner.coroutines ?? (owner.coroutines = new List<Coroutine>())).Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			if (c.owner.destroyed) { Finish(c, false); return; }
			c.frame = Time.frameCount;
			object y;
			try
			{
				if (!c.routine.MoveNext()) { Finish(c, true); return; }
				y = c.routine.Current;
			}
			catch (Exception e)
			{
				Application.LogException(e);
				Finish(c, true);
				return;
			}
			c.waitingFor = y;
			var ws = y as WaitForSeconds;
			if (ws != null) c.resumeAt = Time.time + ws.seconds;
			var child = y as Coroutine;
			if (child != null && !child.done) child.waiter = c;
		}

		static void Finish(Coroutine c, bool resumeWaiter)
		{
			c.done = true;
			running.Remove(c);
			if (c.owner.coroutines != null) c.owner.coroutines.Remove(c);
			var w = c.waiter;
			c.waiter = null;
			if (resumeWaiter && w != null && !w.done) Step(w);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			if (owner.coroutines == null) return;
			foreach (var c in owner.coroutines.ToArray()) if (match(c)) Finish(c, false);
		}

		static void Resume(Predicate<Coroutine> ready)
		{
			foreach (var c in running.ToArray())
				if (!c.done && ready(c)) Step(c);
		}

		internal static void ResumeAfterUpdate()
		{
			int frame = Time.frameCount;
			Resume(c =>
			{
				var y = c.waitingFor;
				if (y is WaitForEndOfFrame || y is WaitForFixedUpdate) return false;
				if (y is Coroutine) return ((Coroutine)y).done && c.frame != frame;
				if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
				if (y is WaitForSeconds) return Time.time >= c.resumeAt && c.frame != frame;
				return c.frame != frame;
			});
		}

		internal static void ResumeFixed() { Resume(c => c.waitingFor is WaitForFixedUpdate); }
		internal static void ResumeEndOfFrame() { Resume(c => c.waitingFor is WaitForEndOfFrame); }

		internal static void Invoke(MonoBehaviour owner, string name, float time)
		{
			invokes.Add(new Invocation { owner = owner, name = name, due = Time.time + time });
		}

		internal static void CancelInvokes(MonoBehaviour owner) { invokes.RemoveAll(i => i.owner == (object)owner); }

		internal static void RunInvokes()
		{
			var now = Time.time;
			var due = invokes.FindAll(i => i.due <= now);
			invokes.RemoveAll(i => i.due <= now);
			// A method taking one argument is also called here, with null; Unity's Invoke calls
			// only methods taking none.
			foreach (var i in due) if (!i.owner.destroyed) Messages.CallByName(i.owner, i.name, null, false);
		}

		internal static void Clear() { running.Clear(); invokes.Clear(); }
	}
}
