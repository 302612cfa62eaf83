/*
 * Loads message tables for the current language from Resources and returns their entries as
 * display strings. Initialize records the Common table's entry lengths, reads the language from
 * LocalizationManager, then loads the Common, Ingame, error and ErrorCode tables. The static
 * GetString overloads turn an enum value into a table index and replace the line-break and comma
 * markers; the MessageData overload can also wrap lines by visible character count. The enum and
 * key lookups return empty results while no instance exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class GameString : Singleton<GameString>
{
	public MessageData commonMsgData;
	public MessageData ingameMsgData;
	public MessageData errorMsgData;
	public MessageData errorCodeData;
	public MessageData clientErrorMsgData;
	/// <summary>
	/// Length of each Common entry in enum order, captured once during Initialize.
	/// </summary>
	List<int> commonMsgDataSize = new List<int>();

	Language m_CurrentLanguage;
	/// <summary>
	/// Each list is indexed by System.DayOfWeek, which counts from Sunday as 0.
	/// </summary>
	Dictionary<Language, List<string>> m_DayOfWeekDictionary = new Dictionary<Language, List<string>>(){
		{Language.JA, new List<string>(){"日","月","火","水","木","金","土"}},
		{Language.EN, new List<string>(){"Sun.","Mon.","Tue.","Wed.","Thu.","Fri.","Sat."}}
	};

    public GameString()
    {
        

    }
    /// <summary>
    /// Markers are replaced before wrapping, so a converted newline resets the line count. A null
    /// table gives an empty string.
    /// </summary>
    public static string GetString(MessageData data, int index, int max_one_line_character = -1)
	{
		if( data == null) return string.Empty;

		string result = data.GetString(index).Replace(@"\n", "\n")
							.Replace(@"<BR>", "\n")
	                        .Replace(@"<CM>", ",");

		return InsertNewLineAuto(result, max_one_line_character);
	}
	/// <summary>
	/// 自動で改行を挿入する
	/// ※【max_character数文字】によって改行するもので、常に一定の文字数で区切って
	/// 　改行を挿入するものではない。
	/// 　改行の位置は、2バイト文字と1バイト文字の割合で変動する。
	/// </summary>
	/// <returns>The new line auto.</returns>
	/// <param name="source">Source.</param>
	/// <param name="max_one_line_character">Max one line character.</param>
	public static string InsertNewLineAuto(string source, int max_one_line_character = -1)
	{

		if( max_one_line_character == -1)
		{
			return source;
		}

		const int MAX_NEW_LINE_NUM = 20;

		// Capacity leaves room for 20 inserted breaks; the builder grows if more are needed.
		StringBuilder sb = new StringBuilder(source, source.Length + MAX_NEW_LINE_NUM);

		int count = 0;
		int one_line_character = 0;
	
		// Characters from '<' through '>' form a rich-text tag; neither the tag nor its brackets
		// count toward the line length.
		bool isRichText = false;

		// The loop re-reads sb.Length on each pass because each insert makes the builder longer.
		for( count = 0; count < sb.Length; count++)
		{
			if( sb[count] == '\n')
			{
				one_line_character = 0;
			}
			else if(sb[count] == '<')
			{
				isRichText = true;
			}
			else if(sb[count] == '>')
			{
				isRichText = false;
			}
			else
			{
				if( !isRichText)
				{
					++one_line_character;

					// With a maximum of 3 on "abcde", 'd' pushes the count to 4, so a break goes
					// in before it. The loop then reaches 'd' again and counts it as 1, giving
					// "abc\nde".
					if( max_one_line_character < one_line_character)
					{
						sb.Insert(count, "\n");
						one_line_character = 0;
					}
				}
			}
		}

		return sb.ToString();
	}

	public static string GetString(Message.Common_msg msg, int max_one_line_character = -1)
	{
		if( Singleton<GameString>.I == null) return string.Empty;
		return GetString(Singleton<GameString>.I.commonMsgData, (int)msg, max_one_line_character);
	}

	public static string GetString(Message.Ingame_msg msg, int max_one_line_character = -1)
	{
		if( Singleton<GameString>.I == null) return string.Empty;
		return GetString(Singleton<GameString>.I.ingameMsgData, (int)msg, max_one_line_character);
	}
	
	/// <summary>
	/// Element 0 is the message text and element 1 is the ErrorCode entry at the same index. Both
	/// are empty when there is no instance or no message table.
	/// </summary>
	public static string[] GetString(Message.error_msg msg)
	{
		if( Singleton<GameString>.I == null) return new string[] {string.Empty, string.Empty};
		
		if( Singleton<GameString>.I.errorMsgData == null) return new string[] {string.Empty, string.Empty};
		
		return new string[] {
		                Singleton<GameString>.I.errorMsgData.GetString((int)msg).Replace(@"\n","\n")
						.Replace(@"<BR>", "\n")
						.Replace(@"<CM>", ","),
					Singleton<GameString>.I.errorCodeData.GetString((int)msg).Replace(@"\n","\n")
						.Replace(@"<BR>", "\n")
						.Replace(@"<CM>", ",")};
	}
	
	/// <summary>
	/// Goes through DecodeString, which also turns the yen-sign form of the escape into a newline.
	/// </summary>
	public static string GetString(Message.Client_error_msg msg)
	{
		if( Singleton<GameString>.I == null) return string.Empty;
		
		if( Singleton<GameString>.I.clientErrorMsgData == null) return string.Empty;
		return DecodeString((Singleton<GameString>.I.clientErrorMsgData.GetString((int)msg)));
	}

	/// <summary>
	/// The key must exactly match a Common_msg member name, with case. Any other key logs an error
	/// and returns empty.
	/// </summary>
	public static string GetString(string key)
	{
		if(System.Enum.IsDefined(typeof(Message.Common_msg),key) == false)
		{
			Debug.LogError ("Common_msg : Invalid Message Key Index:" + key);
			return string.Empty;
		}
		
		return GetString((Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg),key));
	}
	
	/// <summary>
	/// Works like GetString(string) for Ingame_msg, but an unknown name only logs a warning.
	/// </summary>
	public static string GetStringInGame(string key)
	{
		
		if(System.Enum.IsDefined(typeof(Message.Ingame_msg),key) == false)
		{
			Debug.LogWarning ("Ingame_msg : Invalid Message Key Index:" + key);
			return string.Empty;
		}
		
		return GetString((Message.Ingame_msg)System.Enum.Parse(typeof(Message.Ingame_msg),key));
	}

	public static string DecodeString(string str)
	{
        string result = str.Replace(@"\n", "\n")
                        .Replace(@"<BR>", "\n")
                        .Replace(@"<CM>", ",")
			            .Replace(@"¥n", "\n");
		return result;
	}

	protected override void Initialize()
	{
		CacheBaseCommonMessageDataLength();

		m_CurrentLanguage = Singleton<LocalizationManager>.I.GetSystemLanguage();

		commonMsgData = GetMessageDataPath("Common");
        ingameMsgData = GetMessageDataPath("Ingame");
		errorMsgData = GetMessageDataPath("error");
		errorCodeData = GetMessageDataPath("ErrorCode");
	}
	
	/// <summary>
	/// For suffix "Common" and Language.JA the path is "Message/Common_ja.msg". The cast throws if
	/// the asset found is not a MessageData.
	/// </summary>
	public MessageData GetMessageDataPath(string suffix)
	{
		string path = "Message/" + suffix + "_" + m_CurrentLanguage.ToString().ToLower() + ".msg";
		return (MessageData)Resources.Load(path);
	}
	
	void CacheBaseCommonMessageDataLength()
	{
		commonMsgData = GetMessageDataPath("Common");
		foreach (string str in commonMsgData.data)
		{
			commonMsgDataSize.Add(str.Length);
		}
	}
	
	/// <summary>
	/// Throws ArgumentOutOfRangeException when the enum value is past the number of cached entries.
	/// </summary>
	public int GetBaseCommonMessageStringLength(Message.Common_msg common_msg_key)
	{
		return commonMsgDataSize[(int)common_msg_key];
	}

	/// <summary>
	/// Any language other than JA uses the English abbreviations. For example, Wednesday (3) gives
	/// "水" in JA and "Wed." otherwise.
	/// </summary>
	public string GetDayOfWeekString(System.DayOfWeek dayOfWeek)
	{
		int index = (int)dayOfWeek;
		switch(m_CurrentLanguage)
		{
			case Language.JA:
				return m_DayOfWeekDictionary[Language.JA][index];
			
			case Language.EN:
				return m_DayOfWeekDictionary[Language.EN][index];
			
			default:
				return m_DayOfWeekDictionary[Language.EN][index];
		}
	}

}
