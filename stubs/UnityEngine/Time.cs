// Stand-in of the Unity engine: Time (driven by the player loop).
namespace UnityEngine
{
	public sealed class Time
	{
		internal static float frameTime, frameDelta, fixedTime, unscaledTime;
		internal static bool inFixedStep;
		static float scale = 1f, fixedStep = 0.02f;

		public static float deltaTime { get { return inFixedStep ? fixedStep : frameDelta; } }
		public static float time { get { return inFixedStep ? fixedTime : frameTime; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
		public static int frameCount { get; internal set; }
		// Game time that does not scale: it follows the wall clock whenever the loop is paced.
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Reset()
		{
			frameTime = frameDelta = fixedTime = unscaledTime = 0f;
			inFixedStep = false;
			scale = 1f;
			fixedStep = 0.02f;
			frameCount = 0;
		}
	}
}
