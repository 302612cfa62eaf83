/*
 * One page of friends plus follow, follower and mutual totals, with page and pages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendsModel : BaseModel<FriendsModel>
{
	public List<FriendModel> friends;
	public int page;
	public int pages;
	public int followCount;
	public int followerCount;
	public int mutualCount;
}

[Serializable]
public class FriendModel
{
	public int id;
	public string name;
	public int lv;
	public int lastLoginAt;
	public CharaModel chara;
	public string appeal;
	public bool isNew;		// DB追加時に使用した、フラグ
	/// <summary>
	/// ToFriendModel sets 0 when neither side follows and 1 when exactly one does.
	/// </summary>
	public int followStatus;	// フォロー関係(成立：2 or フォロー中：1 or フォローされている：0)
}
