/*
 * Wraps one user-search hit with its character and both follow flags, and converts it into a
 * FriendModel; a null user means no hit.
 */
using System;

[Serializable]
public class FriendSearchModel : BaseModel<FriendSearchModel>
{
	public SearchUserModel user;
	public CharaModel chara;
	public bool isFollowing;
	public bool isFollower;
	
	public bool IsNull()
	{
		return user == null;
	}
	
	public FriendModel ToFriendModel()
	{
		// Returns null instead of throwing when no user was found.
		if (IsNull()) return null;
		
		var f = new FriendModel();
		f.id = user.id;
		f.name = user.name;
		f.lv = user.lv;
		f.appeal = user.appeal;
		f.lastLoginAt = user.lastLoginAt;
		f.chara = chara;
		
		// Both true gives 2, both false 0, exactly one true 1; e.g. isFollowing true, isFollower
		// false gives 1.
		if (isFollowing && isFollower)
		{
			f.followStatus = 2;
		}
		else if (!isFollowing && !isFollower)
		{
			f.followStatus = 0;
		}
		else
		{
			f.followStatus = 1;
		}
		
		return f;
	}
}

[Serializable]
public class SearchUserModel
{
	public int id;
	public string name;
	public int lv;
	public string appeal;
	public int lastLoginAt;
}
