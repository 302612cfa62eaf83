// Stand-in of the Unity engine: Screen, ScreenOrientation and SleepTimeout of a phone held by UnityHost.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// The size is that of the screen as it is turned now: turning between portrait and landscape swaps width and
	// height. Under AutoRotation the screen follows the device (UnityHost.RotateDevice) where the autorotateTo
	// flags allow it, and orientation reads the orientation the screen has, never AutoRotation.
	public sealed class Screen
	{
		static int s_Width = 640, s_Height = 1136;
		static ScreenOrientation s_Current = ScreenOrientation.Portrait, s_Requested = ScreenOrientation.Portrait;
		internal static ScreenOrientation s_Device = ScreenOrientation.Portrait;

		static Screen() { EngineLoop.ResetAll += Clear; }

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static ScreenOrientation orientation {
			get { return s_Current; }
			set {
				s_Requested = value;
				if (value != ScreenOrientation.AutoRotation) Turn(value);
				else FollowDevice();
			}
		}

		internal static void SetSize(int w, int h) { s_Width = w; s_Height = h; }

		internal static void FollowDevice()
		{
			if (s_Requested != ScreenOrientation.AutoRotation) return;
			switch (s_Device) {
			case ScreenOrientation.Portrait: if (autorotateToPortrait) Turn(s_Device); break;
			case ScreenOrientation.PortraitUpsideDown: if (autorotateToPortraitUpsideDown) Turn(s_Device); break;
			case ScreenOrientation.LandscapeLeft: if (autorotateToLandscapeLeft) Turn(s_Device); break;
			case ScreenOrientation.LandscapeRight: if (autorotateToLandscapeRight) Turn(s_Device); break;
			}
		}

		static bool Landscape(ScreenOrientation o) { return o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight; }

		static void Turn(ScreenOrientation o)
		{
			if (Landscape(o) != Landscape(s_Current)) SetSize(s_Height, s_Width);
			s_Current = o;
		}

		static void Clear()
		{
			Turn(ScreenOrientation.Portrait);
			s_Requested = s_Device = ScreenOrientation.Portrait;
			sleepTimeout = SleepTimeout.SystemSetting;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}
	}
}
