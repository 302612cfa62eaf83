/*
 * Global build switches and language settings; because release always returns true, init always
 * turns analytics on and key control off.
 */
using UnityEngine;


public static class Property
{
	public static bool release {
		get {
			return true;
		}
	}
	
	public static bool analytics = true;

	public static string BundleIdentifier {
		get {
			return "jp.brarovik.slingshot";
		}
	}
	
	
	public static int BundleIndex = 0;
	public static int LanguageIndex = 0;
	
	public static bool keyControl = false;

	public static SystemLanguage[] supportLanguages = new SystemLanguage[] { SystemLanguage.Japanese, SystemLanguage.English, SystemLanguage.Korean, SystemLanguage.Chinese };

	/// <summary>
	/// ビルド初期化
	/// </summary>
	public static void init ()
	{
		if (release) {
			analytics = true;
			keyControl = false;
		}
	}
}
