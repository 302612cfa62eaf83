// Stand-in of the Unity engine: SystemInfo, Handheld, the iPhone keyboard and the Android Java bridge of a stand-in phone.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static bool supportsRenderTextures { get { return true; } }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	// A movie has nothing to show here, so it ends at once; vibration and the shader cache do nothing.
	public sealed class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
		public static void Vibrate() { }
		public static void ClearShaderCache() { }
	}

	public enum iPhoneKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The keyboard stays open until the host types on it (UnityHost.TypeOnKeyboard).
	public sealed class iPhoneKeyboard
	{
		internal static iPhoneKeyboard s_Open;
		string m_Text;
		bool m_Done;

		static iPhoneKeyboard() { EngineLoop.ResetAll += () => s_Open = null; }

		public string text { get { return m_Text; } }
		public bool done { get { return m_Done; } }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return s_Open = new iPhoneKeyboard { m_Text = text ?? "" };
		}

		internal static bool Type(string text, bool done)
		{
			iPhoneKeyboard k = s_Open;
			if (k == null) return false;
			k.m_Text = text;
			k.m_Done = done;
			if (done) s_Open = null;
			return true;
		}
	}

	// There is no Java here: calls do nothing and reads give the type's default.
	public class AndroidJavaObject
	{
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
