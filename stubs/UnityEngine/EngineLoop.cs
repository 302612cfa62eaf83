// Stand-in of the Unity engine: the player loop, the object registry, destruction and level loading.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	internal static class EngineLoop
	{
		internal static event Action BeforeFrame;   // start of each frame, before Update (io refreshes Input)
		internal static event Action PhysicsStep;   // after each round of FixedUpdate
		internal static event Action AnimationStep; // after Update and coroutines, before LateUpdate
		internal static event Action ResetAll;      // UnityHost.Reset(): each area clears its own static state
		internal static int PendingRequests;        // WWWs in flight: while > 0 frames are paced to the wall clock

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static int suspend, assetBuild;
		static readonly List<GameObject> suspended = new List<GameObject>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double lastFrameWall;

		// Registry

		internal static void Register(GameObject g)
		{
			if (assetBuild > 0) g.isAsset = true;
			else objects.Add(g);
		}

		// Objects created inside build are assets (prefabs): never awake, updated, found or torn down.
		internal static T BuildAsset<T>(Func<T> build)
		{
			assetBuild++;
			try { return build(); }
			finally { assetBuild--; }
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (var g in objects.ToArray()) if (!g.destroyed) yield return g;
		}

		internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive = true)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			var stack = new Stack<Transform>();
			stack.Push(root.tf);
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				if (t.destroyed || (!includeInactive && !t.go.activeSelfValue)) continue;
				yield return t.go;
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		internal static T[] Collect<T>(Type type, GameObject g, bool children, bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (var o in children ? Tree(g, includeInactive) : new[] { g })
				foreach (var c in o.components) if (type.IsInstanceOfType(c)) list.Add((T)c);
			return list.ToArray();
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (var g in SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				else foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		internal static GameObject FindGameObject(string path)
		{
			bool rooted = path.StartsWith("/");
			var parts = path.Trim('/').Split('/');
			foreach (var g in SceneObjects())
			{
				if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				var t = g.tf;
				int i = parts.Length - 1;
				while (i > 0 && t.parentTf != null && t.parentTf.go.name == parts[i - 1]) { t = t.parentTf; i--; }
				if (i == 0 && (!rooted || t.parentTf == null)) return g;
			}
			return null;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			t = typeof(Object).Assembly.GetType("UnityEngine." + name);
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (t != null) break;
				try { foreach (var x in asm.GetTypes()) if (x.Name == name && typeof(Component).IsAssignableFrom(x)) { t = x; break; } }
				catch (System.Reflection.ReflectionTypeLoadException) { }
			}
			return types[name] = t;
		}

		// Activation: Awake at the first activation, OnEnable/OnDisable as the behaviour goes live or not.

		internal static void Refresh(Component c)
		{
			var b = c as Behaviour;
			var g = c.go;
			if (b == null || c.destroyed || g == null || g.isAsset) return;
			if (suspend > 0) { if (!suspended.Contains(g)) suspended.Add(g); return; }
			var mb = b as MonoBehaviour;
			bool act = g.activeInHierarchy;
			if (act && mb != null && !mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Messages.Call(mb, "Awake");
				if (b.destroyed) return;
				act = g.activeInHierarchy;
			}
			bool want = act && b.enabled;
			if (want != b.live)
			{
				b.live = want;
				if (mb != null) Messages.Call(mb, want ? "OnEnable" : "OnDisable");
			}
			if (!act && mb != null && mb.coroutines != null) Scheduler.Stop(mb, x => true);
		}

		internal static void RefreshTree(GameObject root)
		{
			if (root == null || root.isAsset) return;
			foreach (var g in Tree(root))
				foreach (var c in g.components.ToArray()) Refresh(c);
		}

		// Destruction

		internal static void QueueDestroy(Object o, float delay) { doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var g = o as GameObject;
			if (g != null)
			{
				if (g.tf != null)
				{
					foreach (var child in g.tf.children.ToArray()) DestroyNow(child.go);
					if (g.tf.parentTf != null) g.tf.parentTf.children.Remove(g.tf);
				}
				for (int i = g.components.Count - 1; i >= 0; i--) if (i < g.components.Count) DestroyComponent(g.components[i]);
				g.destroyed = true;
				return;
			}
			var c = o as Component;
			// Destroying a Transform on its own is silently ignored here. Unity refuses it as
			// well, but logs an error saying to destroy the GameObject instead.
			if (c == null) o.destroyed = true;
			else if (!(c is Transform)) DestroyComponent(c);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var b = c as Behaviour;
			var mb = c as MonoBehaviour;
			if (b != null && b.live)
			{
				b.live = false;
				if (mb != null) Messages.Call(mb, "OnDisable");
			}
			if (mb != null)
			{
				if (mb.awoken) Messages.Call(mb, "OnDestroy");
				Scheduler.Stop(mb, x => true);
				Scheduler.CancelInvokes(mb);
			}
			c.EngineDestroy();
			c.destroyed = true;
			c.go.components.Remove(c);
		}

		static void ProcessDestroys()
		{
			var now = Time.time;
			var due = doomed.FindAll(p => p.Value <= now);
			doomed.RemoveAll(p => p.Value <= now);
			foreach (var p in due) DestroyNow(p.Key);
			objects.RemoveAll(x => x.destroyed);
			behaviours.RemoveAll(x => x.destroyed);
		}

		// Levels

		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		sealed class LevelLoad { public string name; public bool additive, sync; public AsyncOperation op; public int frames; }
		static readonly List<LevelLoad> loads = new List<LevelLoad>();

		internal static void RegisterScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }

		internal static AsyncOperation RequestLoad(string name, bool additive, bool sync)
		{
			var load = new LevelLoad { name = name, additive = additive, sync = sync, op = new AsyncOperation() };
			loads.Add(load);
			return load.op;
		}

		static void ProcessLoads()
		{
			if (loads.Count == 0) return;
			var load = loads[0];
			if (!load.sync)
			{
				if (load.frames++ == 0) { load.op.progressValue = 0.9f; return; }
				if (!load.op.allowSceneActivation) return;
			}
			loads.RemoveAt(0);
			LoadScene(load.name, load.additive);
			load.op.progressValue = 1f;
			load.op.done = true;
		}

		internal static void LoadScene(string name, bool additive)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Application.Log("Level '" + name + "' couldn't be loaded because it has not been registered.", "", LogType.Error);
				return;
			}
			if (!additive)
			{
				foreach (var g in SceneObjects()) if (g.tf.parentTf == null && !g.dontDestroy) DestroyNow(g);
				doomed.RemoveAll(p => p.Key.destroyed);
				objects.RemoveAll(x => x.destroyed);
				behaviours.RemoveAll(x => x.destroyed);
				Application.loadedLevelName = name;
			}
			suspend++;
			try { scenes[index].Value(); }
			catch (Exception e) { Application.LogException(e); }
			finally { suspend--; }
			var woken = suspended.ToArray();
			suspended.Clear();
			foreach (var g in woken) if (!g.destroyed) foreach (var c in g.components.ToArray()) Refresh(c);
			if (additive) return;
			foreach (var g in SceneObjects())
				if (g.activeInHierarchy) Messages.Send(g, "OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}

		// The frame

		static void Raise(Action a)
		{
			if (a == null) return;
			try { a(); }
			catch (Exception e) { Application.LogException(e); }
		}

		static void Each(string message)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.live && mb.started && !mb.destroyed) Messages.Call(mb, message);
		}

		static void RunStarts()
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Messages.Call(mb, "Start"); }
		}

		internal static void RunFrame()
		{
			float dt = UnityHost.FrameTime;
			// Time here does not follow the wall clock. Each frame advances game time by the fixed
			// UnityHost.FrameTime, and the loop sleeps only to hold that pace in real-time mode or
			// while WWW requests are in flight. Unity instead measures deltaTime from the real
			// time that has passed.
			if (UnityHost.RealTime || Volatile.Read(ref PendingRequests) > 0)
			{
				var wait = lastFrameWall + dt - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			lastFrameWall = clock.Elapsed.TotalSeconds;

			Time.frameCount++;
			Time.unscaledTime += dt;
			Time.frameDelta = dt * Time.timeScale;
			Time.frameTime += Time.frameDelta;
			Raise(BeforeFrame);
			RunStarts();
			float step = Time.fixedDeltaTime;
			// Fixed steps per frame have no cap here, so a long frame time runs as many
			// FixedUpdate rounds as fit. Unity stops catching up once the frame reaches
			// Time.maximumDeltaTime.
			while (step > 0f && Time.fixedTime + step <= Time.frameTime)
			{
				Time.fixedTime += step;
				Time.inFixedStep = true;
				try
				{
					Each("FixedUpdate");
					Raise(PhysicsStep);
					Scheduler.ResumeFixed();
				}
				finally { Time.inFixedStep = false; }
			}
			RunStarts();
			Each("Update");
			Scheduler.RunInvokes();
			Scheduler.ResumeAfterUpdate();
			Raise(AnimationStep);
			Each("LateUpdate");
			Scheduler.ResumeEndOfFrame();
			ProcessDestroys();
			ProcessLoads();
		}

		internal static void Reset()
		{
			foreach (var g in SceneObjects()) if (g.tf.parentTf == null) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			doomed.Clear();
			suspended.Clear();
			suspend = assetBuild = 0;
			scenes.Clear();
			loads.Clear();
			Scheduler.Clear();
			Time.Reset();
			Application.ResetState();
			PendingRequests = 0;
			Raise(ResetAll);
		}
	}
}
