// Stand-in of the Unity engine: Input, Touch, TouchPhase, KeyCode and the location service, fed by UnityHost.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

	public struct Touch
	{
		internal int m_FingerId;
		internal Vector2 m_Position, m_Delta;
		internal TouchPhase m_Phase;

		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_Delta; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		internal float m_Latitude, m_Longitude;

		public float latitude { get { return m_Latitude; } }
		public float longitude { get { return m_Longitude; } }
	}

	public sealed class LocationService
	{
		internal LocationServiceStatus m_Status;
		internal LocationInfo m_Last;

		public LocationServiceStatus status { get { return m_Status; } }
		public LocationInfo lastData { get { return m_Last; } }

		// The fix arrives on the next frame (Input.Advance): Running with the host's location, or Failed when the
		// host has location turned off.
		public void Start(float desiredAccuracyInMeters) { m_Status = LocationServiceStatus.Initializing; }
		public void Stop() { m_Status = LocationServiceStatus.Stopped; }
	}

	// Everything the host feeds is queued and applied at the start of a later frame (EngineLoop.BeforeFrame), at
	// most one event per finger and per key and frame, so Began and Ended are each seen on a frame of their own.
	// As on a device (simulateMouseWithTouches, on by default), the first touch is also mouse button 0, and
	// mousePosition is where it is or was last.
	public sealed class Input
	{
		struct Pending { public int id; public int kind; public Vector2? pos; }	// touches: kind is a TouchPhase

		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly List<Pending> s_TouchQueue = new List<Pending>();
		static readonly List<KeyCode> s_KeyQueue = new List<KeyCode>(), s_KeysDown = new List<KeyCode>();
		static LocationService s_Location = new LocationService();
		internal static bool s_LocationEnabled = true;
		internal static LocationInfo s_Fix;
		static Vector3 s_MousePosition;

		static Input()
		{
			EngineLoop.BeforeFrame += Advance;
			EngineLoop.ResetAll += Clear;
		}

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_Touches.Count > 0 && !Lifted(s_Touches[0]); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Touches.Count > 0 && s_Touches[0].m_Phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Touches.Count > 0 && Lifted(s_Touches[0]); }
		static bool Lifted(Touch t) { return t.m_Phase == TouchPhase.Ended || t.m_Phase == TouchPhase.Canceled; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		public static LocationService location { get { return s_Location; } }

		// The buttons of the default input settings.
		public static bool GetButtonDown(string buttonName)
		{
			switch (buttonName) {
			case "Fire1": return GetMouseButtonDown(0);
			case "Fire2": return GetMouseButtonDown(1);
			case "Fire3": return GetMouseButtonDown(2);
			case "Jump": return GetKeyDown(KeyCode.Space);
			}
			throw new ArgumentException("Input Button " + buttonName + " is not setup.");
		}

		internal static void QueueTouch(int fingerId, TouchPhase phase, Vector2? position)
		{
			s_TouchQueue.Add(new Pending { id = fingerId, kind = (int)phase, pos = position });
		}

		internal static void QueueKey(KeyCode key) { s_KeyQueue.Add(key); }

		static void Advance()
		{
			s_Touches.RemoveAll(Lifted);
			for (int i = 0; i < s_Touches.Count; i++) {
				Touch t = s_Touches[i];
				t.m_Phase = TouchPhase.Stationary;
				t.m_Delta = Vector2.zero;
				s_Touches[i] = t;
			}
			var seen = new List<int>();
			for (int q = 0; q < s_TouchQueue.Count; q++) {
				Pending p = s_TouchQueue[q];
				if (seen.Contains(p.id)) continue;
				seen.Add(p.id);
				s_TouchQueue.RemoveAt(q--);
				int i = s_Touches.FindIndex(t => t.m_FingerId == p.id);
				Touch touch = i < 0 ? new Touch { m_FingerId = p.id } : s_Touches[i];
				if ((TouchPhase)p.kind != TouchPhase.Began && p.pos.HasValue) touch.m_Delta = p.pos.Value - touch.m_Position;
				if (p.pos.HasValue) touch.m_Position = p.pos.Value;
				touch.m_Phase = (TouchPhase)p.kind;
				if (i < 0) s_Touches.Add(touch); else s_Touches[i] = touch;
			}
			if (s_Touches.Count > 0) s_MousePosition = s_Touches[0].m_Position;

			s_KeysDown.Clear();
			s_KeysDown.AddRange(s_KeyQueue);
			s_KeyQueue.Clear();

			if (s_Location.m_Status == LocationServiceStatus.Initializing) {
				s_Location.m_Status = s_LocationEnabled ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
				if (s_LocationEnabled) s_Location.m_Last = s_Fix;
			}
		}

		static void Clear()
		{
			s_Touches.Clear();
			s_TouchQueue.Clear();
			s_KeyQueue.Clear();
			s_KeysDown.Clear();
			s_MousePosition = Vector3.zero;
			s_Location = new LocationService();
		}
	}
}
