/*
 * A single message, a paged message list, and a response to a message action.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MessageModel
{
	public int 		id;
	public int 		fromUserId;
	public string	fromUserName;
	public string	body;
	public int		showStatus;
	public int		createdAt;
	public int 		showAt;
	public int 		presentId;
	public int 		protect;
	public bool		withPresent;
	/// <summary>
	/// Separate DateTime fields; the helpers here use only the int createdAt.
	/// </summary>
	public DateTime createdAtDateTime;
	public DateTime showAtDateTime;
	
	public string GetElapsedTimeText()
	{
		// Elapsed text is built by TimeUtil from the int createdAt timestamp.
		return TimeUtil.GetElapsedTimeText(createdAt);
	}

	public bool IsMyMessage(int myUserid)
	{
		// True only when the given user id equals the sender id.
		return myUserid == fromUserId;
	}
}

public class MessageListModel : BaseModel<MessageListModel>
{
	public int		page;
	public int		pages;
	public List<MessageModel> messages;
}

/// <summary>
/// Action result with gold, mate, money, count, an item, equipment list and result.
/// </summary>
public class MessageResponseModel : BaseModel<MessageResponseModel>
{
	public string body;
	public int gold;
	public int mate;
	public int money;
    public int count;
    public ItemModel item;
    public List<EquipmentModel> quipments;
	public string result;
}
