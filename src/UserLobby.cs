/*
 * Serializable lobby entry for a two-player session, holding both users, the quest, status and
 * session tokens. MyToken and PartnerToken only rename f and t. invitationUrl joins the host from
 * HTTPRequest2 with iKey.
 */
using System;

[Serializable]
public class UserLobby
{
	public int userId;
	public int partnerUserId;
	public bool isOwner;
	public bool withFriend;
	public int status;
	public int questId;
	public int expiredAt;
	public string wsHost;
	public QuestFriendModel ownerUser;
	public QuestFriendModel guestUser;
	public string iKey;
	
	/// <summary>
	/// 一定以上の距離間近かどうか
	/// </summary>
	public bool isNear;
	
	/// <summary>
	/// 唯一の一致するトークン
	/// </summary>
	public string f;
	
	/// <summary>
	/// 唯一の一致するトークン
	/// </summary>
	public string t;
	
	/// <summary>
	/// 対戦セッションの自分のキー
	/// </summary>
	public string MyToken {
		get{ return f; }
	}
	
	/// <summary>
	/// 対戦セッションの相手のキー
	/// </summary>
	public string PartnerToken {
		get{ return t; }
	}

	public string invitationUrl {
		get {
			// For an iKey of abc, the result is the host followed by /r?k=lt&v=abc.
			return Singleton<HTTPRequest2>.I.GetHost (false) + "/r?k=lt&v=" + iKey;
		}
	}
}
