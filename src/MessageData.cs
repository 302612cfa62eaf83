using UnityEngine;

/// <summary>
/// メッセージテーブル (Resources/Message/Common_ja.msg など)。data[i] is the text of the message
/// whose enum value is i.
/// </summary>
public class MessageData : ScriptableObject
{
	public string[] data;

	public string GetString(int index)
	{
		return data[index];
	}
}
