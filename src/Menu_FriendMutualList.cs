/// <summary>
/// Lists mutual friends by plugging the base list menu into /friend/mutuallist. The counter runs in
/// mutual mode, with the user's follow limit as its maximum. A successful unfollow refetches the
/// page so the entry drops out.
/// </summary>
public class Menu_FriendMutualList : Menu_FriendListBase
{
	protected override string GetFriendModelAPIString()
	{
		return "/friend/mutuallist";
	}
	protected override string GetFooterKey()
	{
		return "FriendMutualList";
	}
	protected override string GetNoFriendAdviceString()
	{
		return GameString.GetString(Message.Common_msg.FRIEND_NO_MUTUAL_MESSAGE, -1);
	}
	protected override void RequestFriendCountImpl(FriendsModel friendsModel, MyModel myModel, Menu_FriendListBase.FriendCountRequestDelegate friendCountRequest)
	{
		friendCountRequest(friendsModel.mutualCount, myModel.maxFollowCnt, FriendCounterWindow.MODE.MUTUAL);
	}
	protected override void OnFriendSelected(FriendModel friendModel)
	{
		// A tap opens the chat room at once, skipping the detail menu and the age check that
		// ShowDetail wires to its message button.
		ShowChatRoom(friendModel);
	}
	protected override void OnSendMessageRequested(FriendModel friendModel)
	{
		ShowChatRoom(friendModel);
	}
	protected override void OnFollowRequested(FriendModel friendModel)
	{
	}
	protected override void OnUnfollowRequested(FriendModel friendModel)
	{
		RequestUnfollowFriend(friendModel, delegate
		{
			RemoveFriendFromList(friendModel);
		});
	}
}
