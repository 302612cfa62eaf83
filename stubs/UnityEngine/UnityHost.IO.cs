// The Unity stand-in's host interface for the start and the tests, not part of Unity's API: input, screen, assets,
// PlayerPrefs and the device.
using System;
using System.IO;

namespace UnityEngine
{
	public static partial class UnityHost
	{
		static string s_ResourcesFolder, s_PlayerPrefsFile;

		// Where Resources.Load finds files (default: "Resources" beside the running program).
		public static string ResourcesFolder {
			get { return s_ResourcesFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); }
			set { s_ResourcesFolder = value; Resources.ForgetFiles(); }
		}

		// A prefab, map or other asset that Resources.Load(resourcePath) returns, built on its first load.
		public static void RegisterAsset(string resourcePath, Func<Object> build) { Resources.Register(resourcePath, build); }

		// The PlayerPrefs file (default: PlayerPrefs.json in DataFolder).
		public static string PlayerPrefsFile {
			get { return s_PlayerPrefsFile ?? Path.Combine(DataFolder, "PlayerPrefs.json"); }
			set { s_PlayerPrefsFile = value; PlayerPrefs.Forget(); }
		}

		// The screen's size as it is turned now (default 640x1136, portrait).
		public static void SetScreenSize(int width, int height) { Screen.SetSize(width, height); }

		// Turns the device; the screen follows under ScreenOrientation.AutoRotation.
		public static void RotateDevice(ScreenOrientation orientation)
		{
			Screen.s_Device = orientation;
			Screen.FollowDevice();
		}

		// Input is applied at the start of a later frame, one event per finger and key and frame: Tap gives
		// Began on the next frame and Ended on the one after.
		public static void TouchDown(Vector2 position, int fingerId = 0) { Input.QueueTouch(fingerId, TouchPhase.Began, position); }
		public static void TouchMove(Vector2 position, int fingerId = 0) { Input.QueueTouch(fingerId, TouchPhase.Moved, position); }
		public static void TouchUp(int fingerId = 0) { Input.QueueTouch(fingerId, TouchPhase.Ended, null); }
		public static void Tap(Vector2 position) { TouchDown(position); TouchUp(); }

		// Input.GetKeyDown(key) is true for the next frame.
		public static void KeyDown(KeyCode key) { Input.QueueKey(key); }

		// What the location service reports (default: on, at 0, 0); off makes it fail.
		public static void SetLocation(float latitude, float longitude, bool enabledByUser = true)
		{
			Input.s_Fix = new LocationInfo { m_Latitude = latitude, m_Longitude = longitude };
			Input.s_LocationEnabled = enabledByUser;
		}

		// Types into the open iPhoneKeyboard and, with done, closes it; false when no keyboard is open.
		public static bool TypeOnKeyboard(string text, bool done = true) { return iPhoneKeyboard.Type(text, done); }
	}
}
