// Stand-in of the Unity engine: Application (levels, paths, platform facts, log callbacks).
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback logCallback;
		[ThreadStatic] static bool inLog;

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		internal static void Log(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception) Console.Error.WriteLine(condition + Environment.NewLine + stackTrace);
			else if (type == LogType.Error || type == LogType.Assert) Console.Error.WriteLine(condition);
			var cb = logCallback;
			if (cb == null || inLog) return;
			inLog = true;
			try { cb(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine(e); }
			finally { inLog = false; }
		}

		internal static void LogException(Exception e)
		{
			Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
		}

		internal static void ResetState() { logCallback = null; loadedLevelName = ""; targetFrameRate = -1; }

		/// <summary>
		/// Fixed at true, unlike Unity, where it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get { return UnityHost.SystemLanguage; } }
		/// <summary>
		/// Fixed at the local network, unlike Unity, which reports the device's current connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string persistentDataPath { get { return Folder("files"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }

		static string Folder(string name)
		{
			var path = Path.Combine(UnityHost.DataFolder, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Only prints the URL; Unity opens it in the system browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[Application.OpenURL] " + url); }

		public static void LoadLevel(string name) { EngineLoop.RequestLoad(name, false, true); }
		public static void LoadLevel(int index) { EngineLoop.RequestLoad(EngineLoop.SceneName(index), false, true); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.RequestLoad(levelName, false, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineLoop.RequestLoad(levelName, true, false); }
	}
}
