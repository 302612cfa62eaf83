using UnityEngine;

/// <summary>
/// メッセージテーブル (Resources/Message/Common_ja.msg など)
/// </summary>
public class MessageData : ScriptableObject
{
	// data[i] is the text of the message whose enum value is i.
	public string[] data;

	public string GetString(int index)
	{
		return data[index];
	}
}
