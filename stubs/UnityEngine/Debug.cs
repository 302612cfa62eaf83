// Stand-in of the Unity engine: Debug (what the game and the plug-in stand-ins reach; src/Debug.cs shadows it in the game).
namespace UnityEngine
{
	public sealed class Debug
	{
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }

		static void Write(object message, LogType type)
		{
			Application.Log(message == null ? "Null" : message.ToString(), System.Environment.StackTrace, type);
		}
	}
}
