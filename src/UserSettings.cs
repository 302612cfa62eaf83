/*
 * Stores user settings in PlayerPrefs under keys made of SETTINGS_PREFIX plus a SETTING_KEY name,
 * for example SETTINGS_BGM. Typed properties go through private Get/Set helpers that return the
 * given default when the key is absent and call PlayerPrefs.Save after each write. SEEnabled reads
 * and writes PlayerPrefs directly and does not call Save. A separate plain class holds three
 * attribution strings that it can log.
 */
using UnityEngine;

public class UserFromAttributeData
{
	public string fromCode;
	public string fromParam;
	public string fromAffiliate;

	public UserFromAttributeData ()
	{
	}

	public void printData()
	{
		Debug.Log ("fromCode: " + fromCode +", fromParam: "+ fromParam +", fromAffiliate: "+ fromAffiliate);
	}
}

public class UserSettings : Singleton<UserSettings>
{
	// ユーザー設定を管理するコマンドです。
	public static readonly string SETTINGS_PREFIX = "SETTINGS_";

	public enum SETTING_KEY
	{
		SE,
		BGM,
		ADVANCED,
		AGE_AUTHENTICATED,
		ADVANCED_MAIL,
		PROM_A,
		PROM_P,
		PROM_C,
		IS13OVER,
		SETGOOGLEPASSWORD,
		FIRST_CHARACTER,
		SECOND_CHARACTER,
		ADVICE_CHARACTER_FACE_ID,
		MAX_NUM,
		
	}

	/// <summary>
	/// Keeps the singleton across scene loads and calls Native.RequestCheckReferrerSendToAppBrowser
	/// once when it initializes.
	/// </summary>
	protected override void Initialize()
	{
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
		Native.RequestCheckReferrerSendToAppBrowser ();
	}

	// SE設定を行います。
	public bool SEEnabled
	{
		set
		{
			// Unlike SetBool, this write does not call PlayerPrefs.Save here.
			PlayerPrefs.SetInt(SETTINGS_PREFIX + SETTING_KEY.SE.ToString(), value ? 1 : 0);
		}
		get
		{
			// The default of 1 means SE counts as enabled until the user turns it off.
			return PlayerPrefs.GetInt(SETTINGS_PREFIX + SETTING_KEY.SE.ToString(), 1) == 1;
		}
	}
	
	// BGM設定を行います。
	public bool BGMEnabled
	{
		get{ return GetBool(SETTING_KEY.BGM, true); }
		set{ SetBool(SETTING_KEY.BGM, value); }
	}

	// 上級者設定を行います。
	public bool IsAdvanced
	{
		get{ return GetBool(SETTING_KEY.ADVANCED, false); }
		set{ SetBool(SETTING_KEY.ADVANCED, value); }
	}
	// Googleパスワードの設定、を行います。
	public bool IsSetGooglePassword
	{
		get { return GetBool(SETTING_KEY.SETGOOGLEPASSWORD, false); }
		set{ SetBool(SETTING_KEY.SETGOOGLEPASSWORD, value); }
	}


	// 上級者のメールアドレスを取得、もしくは取得に成功したメールアドレスを保存します。
	public string AdvancedUserMail
	{
		get{ return GetString(SETTING_KEY.ADVANCED_MAIL, string.Empty); }
		set{ SetString(SETTING_KEY.ADVANCED_MAIL, value); }
	}

	// プロモーションコードを設定する
	public string PromA
	{
		get{ return GetString(SETTING_KEY.PROM_A, string.Empty); }
		set{ SetString(SETTING_KEY.PROM_A, value); }
	}

	public string PromP
	{
		get{ return GetString(SETTING_KEY.PROM_P, string.Empty); }
		set{ SetString(SETTING_KEY.PROM_P, value); }
	}

	public string PromC
	{
		get{ return GetString(SETTING_KEY.PROM_C, string.Empty); }
		set{ SetString(SETTING_KEY.PROM_C, value); }
	}


	
	public int FirstCharacterId{
		get{
			// The defaults -2, -3 and -1 are returned only while the matching key has never been
			// written.
			return GetInt (SETTING_KEY.FIRST_CHARACTER, -2);
		}
		set{
			SetInt (SETTING_KEY.FIRST_CHARACTER, value);
		}
	}
	
	public int SecondCharacterId{
		get{
			return GetInt (SETTING_KEY.SECOND_CHARACTER, -3);
		}
		set{
			SetInt (SETTING_KEY.SECOND_CHARACTER, value);
		}
	}
	
   public int AdviceCharacterFaceID{
		get{
			return GetInt (SETTING_KEY.ADVICE_CHARACTER_FACE_ID, -1);
		}
		set{
			SetInt (SETTING_KEY.ADVICE_CHARACTER_FACE_ID, value);
		}
	}

	
	// プロモーションコード設定
	public void SetPromotionCode(string prom)
	{
		Debug.Log(prom);
		// Only a string that splits into exactly three parts is stored: "a:b:c" sets PromA=a,
		// PromP=b and PromC=c, while "a:b" or "a:b:c:d" changes nothing. A null prom throws at
		// Split.
		string[] promCodes = prom.Split (':');
		
		if (promCodes.Length == 3)
		{
			PromA = promCodes[0];
			PromP = promCodes[1];
			PromC = promCodes[2];
		}
	}
	
	
	private bool GetBool(SETTING_KEY key, bool defaultValue)
	{
		// Checking HasKey first lets a missing key return defaultValue; when the key is present,
		// any stored int other than 1 reads as false.
		if (!PlayerPrefs.HasKey(SETTINGS_PREFIX + key.ToString())) {
			return defaultValue;
		}
			
		return PlayerPrefs.GetInt(SETTINGS_PREFIX + key.ToString(), defaultValue ? 1 : 0) == 1;
	}
	
	private void SetBool(SETTING_KEY key, bool inputValue)
	{
		PlayerPrefs.SetInt(SETTINGS_PREFIX + key.ToString(), inputValue ? 1 : 0);
		// Save writes the preferences to storage straight away instead of waiting for the
		// application to quit.
		PlayerPrefs.Save();
	}
	
	private string GetString(SETTING_KEY key, string defaultValue)
	{
		if (!PlayerPrefs.HasKey(SETTINGS_PREFIX + key.ToString())) {
			return defaultValue;
		}
		
		return PlayerPrefs.GetString(SETTINGS_PREFIX + key.ToString());
	}
	
	private void SetString(SETTING_KEY key, string inputValue)
	{
		PlayerPrefs.SetString(SETTINGS_PREFIX + key.ToString(), inputValue);
		PlayerPrefs.Save();
	}
	
	private int GetInt(SETTING_KEY key, int defaultValue)
	{
		if (!PlayerPrefs.HasKey(SETTINGS_PREFIX + key.ToString())) {
			return defaultValue;
		}
		
		return PlayerPrefs.GetInt(SETTINGS_PREFIX + key.ToString(), defaultValue);
	}
	
	private void SetInt(SETTING_KEY key, int inputValue)
	{
		PlayerPrefs.SetInt(SETTINGS_PREFIX + key.ToString(), inputValue );
		PlayerPrefs.Save();
	}
}
