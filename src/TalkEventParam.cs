/*
 * Holds the serialized data for one talk scene, extending DataClassBase: a header listing the
 * speaking characters, a list of common scene settings (background, BGM and start/end sound keys)
 * and an ordered list of talk events. Each TalkEvent carries a type together with talk, item and
 * wait payloads side by side, whatever its type. Localized strings live in fixed four-slot arrays
 * indexed by the Language enum. The Name and Message getters pick a slot from the cached language
 * while LoginManager reports IsLogining, and otherwise from the device system language, Japanese
 * or else English.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TalkEventParam : DataClassBase
{

	[SerializeField]
	TalkHeader m_Header = new TalkHeader();
	public TalkHeader Header {
		get { return m_Header; }
		set { m_Header = value; }
	}

	[SerializeField]
	List<CommonEvent> m_CommonEventArray = new List<CommonEvent> ();
	public List<CommonEvent> CommonEventArray {
		get { return m_CommonEventArray; }
		set { m_CommonEventArray = value; }
	}

	[SerializeField]
	List<TalkEvent> m_EventArray = new List<TalkEvent> ();
	public List<TalkEvent> EventArray {
		get { return m_EventArray; }
		set { m_EventArray = value; }
	}

	[System.Serializable]
	public class CommonEvent
	{
		/// <summary>
		/// Default for the BGM and sound-effect keys, so an unset entry holds this marker rather
		/// than null or an empty string.
		/// </summary>
		public static readonly string ERROR_SOUND_KEY = "ERROR";
		[SerializeField]
		string m_Bg = string.Empty;
		public string Bg {
			get { return m_Bg; }
			set { m_Bg = value; }
		}
		[SerializeField]
		string m_BGM = ERROR_SOUND_KEY;

		/// <remarks>
		/// Debug用
		/// </remarks>
		public void SetBGMString(string bgm)
		{
			m_BGM = bgm;
		}

		public BGMClips BGM {
			// Enum.Parse throws ArgumentException when m_BGM does not name a BGMClips member,
			// which includes the default ERROR key if BGMClips has no such member.
			get { return (BGMClips)Enum.Parse( typeof(BGMClips), m_BGM ); }
			set { m_BGM = value.ToString(); }
		}

		[SerializeField]
		string m_StartSE = ERROR_SOUND_KEY;
		public string StartSE {
			get { return m_StartSE; }
			set { m_StartSE = value; }
		}
		[SerializeField]
		string m_EndSE = ERROR_SOUND_KEY;
		public string EndSE {
			get { return m_EndSE; }
			set { m_EndSE = value; }
		}

	}

	[System.Serializable]
	public class TalkHeader
	{
		[SerializeField]
		List<CharacterInfo> m_Characters = new List<CharacterInfo>();
		public List<CharacterInfo> Characters { 
			get { return m_Characters; }
			set { m_Characters = value; }
		}

		[System.Serializable]
		public class CharacterInfo
		{
			[SerializeField]
			string m_TexturePath;
			
			[SerializeField]
			string[] m_Name = new string[4];
			public void SetString(Language lang, string name)
			{
				m_Name[(int)lang] = name;
			}
			public string Name
			{
				get { 
					// During login the language cached in LocalCacheManager decides the slot;
					// otherwise only a Japanese system locale maps to JA, and every other locale
					// falls back to the EN slot.
					if (Singleton<LoginManager>.I.IsLogining) {
						return m_Name [(int)Singleton<LocalCacheManager>.I.Language];
					} else {
						SystemLanguage lang = Application.systemLanguage;
						switch (lang) {
						case SystemLanguage.Japanese:
							return m_Name [(int)Language.JA];
						default:
							return m_Name [(int)Language.EN];
						}
					}
				}
			}
			public string TexturePath {
				get { return m_TexturePath; }
				set { m_TexturePath = value; }
			}
		}


	}

	[System.Serializable]
	public class TalkEvent
	{
		/// <summary>
		/// MAX_NUM follows the six real types and so equals their count (6); a new type placed
		/// before it keeps that true.
		/// </summary>
		public enum EVENT_TYPE
		{
			TALK,
			ITEM,
			REGISTER_USER,
			WEAPON_SELECT,
			CHARA_MAKE,
			SOUND_DL,
			MAX_NUM,
		};

		[SerializeField]
		EVENT_TYPE m_Type;
		public EVENT_TYPE Type {
			get { return m_Type; }
			set { m_Type = value; }
		}

		[SerializeField]
		TalkParam m_TalkParam = new TalkParam();
		public TalkParam Talk {
			get { return m_TalkParam; }
			set { m_TalkParam = value; }
		}
		[System.Serializable]
		public class CharacterInfo
		{
			/// <summary>
			/// -1 marks an entry whose character id has not been set.
			/// </summary>
			const int ERROR_CHARCTER_ID = -1;

			[SerializeField]
			int m_Character_Id = ERROR_CHARCTER_ID;

			public int CharacterId{
				get { return m_Character_Id; }
				set { m_Character_Id = value; }
			}

			[SerializeField]
			TALK_CHARACTER_ACT m_OpeningAct;

			public TALK_CHARACTER_ACT OpeningAct {
				get { return m_OpeningAct; }
				set { m_OpeningAct = value; }
			}
			[SerializeField]
			TALK_CHARACTER_ACT m_ChangePageAct;

			public TALK_CHARACTER_ACT ChangePageAct {
				get { return m_ChangePageAct; }
				set { m_ChangePageAct = value; }
			}

		}
		[System.Serializable]
		public class TalkParam
		{
			public const int ERROR_ID = -1;

			[SerializeField]
			CharacterInfo m_Character = new CharacterInfo();
			public CharacterInfo Character{
				get { return m_Character; }
			}

			[SerializeField]
			int m_TalkingCharacterId = ERROR_ID;
			public int TalkingCharacterId{
				get { return m_TalkingCharacterId; }
				set { m_TalkingCharacterId = value; }
			}

			[SerializeField]
			string[] m_Mesasge = new string[4];
			public void SetMessage(Language lang,string message)
			{
				m_Mesasge[(int)lang] = message;
			}
			public string Message {
				get { 
					if (Singleton<LoginManager>.I.IsLogining) {
						// <BR> markers in the stored text become newlines on every read while the
						// stored array keeps them, so "Hi<BR>there" reads back as two lines.
						return m_Mesasge [(int)Singleton<LocalCacheManager>.I.Language].Replace ("<BR>", "\n");
					} else {
						SystemLanguage lang = Application.systemLanguage;
						switch (lang) {
						case SystemLanguage.Japanese:
							return m_Mesasge [(int)Language.JA].Replace ("<BR>", "\n");;
						default:
							return m_Mesasge [(int)Language.EN].Replace ("<BR>", "\n");;
						}
					}
				}
			}

			/// <summary>
			/// StartSE and EndSE have no setters, so their values can only come from serialized
			/// data.
			/// </summary>
			[SerializeField]
			string m_StartSE = string.Empty;
			public string StartSE {
				get { return m_StartSE; }
			}
			
			[SerializeField]
			string m_EndSe = string.Empty;
			public string EndSE {
				get { return m_EndSe; }
			}
		}

		[System.Serializable]
		public class ItemParam
		{
			[SerializeField]
			int m_Hash;
			public int Hash {
				get { return m_Hash; }
				set { m_Hash = value; }
			}
			/// <summary>
			/// Uses the same four-slot Language layout but exposes the whole array, so callers
			/// index it themselves.
			/// </summary>
			string[] m_Name = new string[4];
			public string[] Name {
				get { return m_Name; }
				set { m_Name = value; }
			}
			int m_Number = 1;
			public int Number {
				get { return m_Number; }
				set { m_Number = value; }
			}
		}

		[System.Serializable]
		public class WaitFrame
		{
			[SerializeField]
			float m_Timer;
			public float Timer {
				get { return m_Timer; }
				set { m_Timer = value; }
			}
		}
		[SerializeField]
		ItemParam m_ItemParam = new ItemParam();
		public ItemParam Item {
			get { return m_ItemParam; }
			set { m_ItemParam = value; }
		}
		[SerializeField]
		WaitFrame m_WaitParam = new WaitFrame();
		public WaitFrame Wait {
			get { return m_WaitParam; }
			set { m_WaitParam = value; }
		}
	}
}
