/// <summary>
/// Friend counters: new followers, follows, followers, remaining invites, inviteNextGem.
/// </summary>
[System.Serializable]
public class FriendInfoModel : BaseModel<FriendInfoModel>
{
	public int newFollowerCount;
	public int followCount;
	public int followerCount;
	public int canInviteCount;
	public int inviteNextGem;
}
