/*
 * Fills one chat balloon row from a MessageModel and sizes it to the text. The sender decides
 * which of the two backgrounds is shown and which locator state is set, and the row height follows
 * the wrapped message text.
 */
using UnityEngine;

/// <summary>
/// メッセージ表示を行うListItem
/// </summary>
public class ListItemMessageBalloon : ListItemContainer
{
	[SerializeField]
	private TextMesh            textUserName;
	[SerializeField]
	private AutoNewLineTextMesh textMessage;
	[SerializeField]
	private TextMesh            textElapsedTime;
	[SerializeField]
	private exSpriteBorder      backgroundMy;
	[SerializeField]
	private exSpriteBorder      backgroundFriend;
	[SerializeField]
	private ToggleTransformTweener locator;

	/// <summary>
	/// メッセージ情報テキストを入れ込む
	/// </summary>
	/// <param name="messageModel">Message model.</param>
	/// <param name="isMy">If set to <c>true</c> is my.</param>
	public void SetMessageInfo (MessageModel messageModel, bool isMy)
	{
		// 送信したユーザー名表示
		this.textUserName.text			= messageModel.fromUserName;

		// メッセージ内容表示
		this.textMessage.text			= messageModel.body;

		// 送信してからの経過時間テキスト表示
		this.textElapsedTime.text		= messageModel.GetElapsedTimeText();

		// 背景色表示
		this.backgroundMy.gameObject.SetActive(isMy);
		this.backgroundFriend.gameObject.SetActive(!isMy);

		this.locator.Set (isMy ? "My" : "Friend");

		this.width  = 350;
		// The row height is the rounded-up text height plus a fixed 73, so a message 120.4 high
		// gives 121 + 73 = 194.
		this.height = Mathf.CeilToInt (this.textMessage.height) + 73;

		if (isMy)
		{
			// Dividing by the sprite's y scale makes its scaled height match the row: with scale.y
			// at 2 and a height of 194, the sprite gets 97.
			this.backgroundMy.height = height / this.backgroundMy.scale.y;
			this.backgroundMy.Commit ();
		}
		else
		{
			this.backgroundFriend.height = height / this.backgroundFriend.scale.y;
			this.backgroundFriend.Commit ();
		}
	}
}
