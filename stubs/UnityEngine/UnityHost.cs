// The Unity stand-in's host interface for the start and the tests, not part of Unity's API: frames, scenes, folders.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		/// <summary>Game seconds per frame.</summary>
		public static float FrameTime { get; set; } = 1f / 30f;
		/// <summary>Pace every frame to the wall clock.</summary>
		public static bool RealTime { get; set; }
		/// <summary>Application.systemLanguage.</summary>
		public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.Japanese;
		/// <summary>persistentDataPath and temporaryCachePath live below it.</summary>
		public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "unityhost-" + Process.GetCurrentProcess().Id);

		/// <summary>Destroys everything, clears scenes, registries and time.</summary>
		public static void Reset() { EngineLoop.Reset(); }

		public static void RunFrame() { EngineLoop.RunFrame(); }
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

		/// <summary>Runs frames for that many unscaled game seconds.</summary>
		public static void RunFor(float gameSeconds)
		{
			float end = Time.unscaledTime + gameSeconds;
			while (Time.unscaledTime < end) EngineLoop.RunFrame();
		}

		/// <summary>Runs frames until done() holds (checked before each frame); false if maxGameSeconds pass first.</summary>
		public static bool RunUntil(Func<bool> done, float maxGameSeconds)
		{
			float end = Time.unscaledTime + maxGameSeconds;
			while (!done())
			{
				if (Time.unscaledTime >= end) return false;
				EngineLoop.RunFrame();
			}
			return true;
		}

		/// <summary>A scene: the builder creates its objects; Awake/OnEnable follow, Start comes on the next frame.</summary>
		public static void RegisterScene(string name, Action build) { EngineLoop.RegisterScene(name, build); }
		public static void LoadFirstScene(string name) { EngineLoop.LoadScene(name, false); }
	}
}
