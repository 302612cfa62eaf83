// Stand-in of the Unity engine: immediate-mode GUI and Gizmos (they keep state and draw nothing; no control is ever clicked).
namespace UnityEngine
{
	public class GUIContent
	{
		public string text { get; set; }

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class RectOffset
	{
		public int bottom { get; set; }
	}

	/// <summary>
	/// Converting a string to a GUIStyle ignores the name and gives a fresh default style. Unity
	/// looks the name up in the current skin and logs an error when no style has that name.
	/// </summary>
	public sealed class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();

		// A style named by a string is the skin's style of that name.
		public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
	}

	public sealed class GUISkin : ScriptableObject { }

	public sealed class GUILayoutOption { }

	public class GUI
	{
		/// <summary>
		/// This is null until assigned, unlike Unity, which gives its built-in default skin inside
		/// OnGUI.
		/// </summary>
		public static GUISkin skin { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return text; }
		public static string TextArea(Rect position, string text, int maxLength) { return text; }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}
