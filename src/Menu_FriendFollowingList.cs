/// <summary>
/// Lists the players the user follows. It plugs the base list menu into the /friend/list endpoint
/// and shows the counter in following mode. Selecting a row opens the friend's detail, and a
/// successful unfollow refetches the page so that entry drops out.
/// </summary>
public class Menu_FriendFollowingList : Menu_FriendListBase
{
	protected override string GetFriendModelAPIString()
	{
		return "/friend/list";
	}
	protected override string GetFooterKey()
	{
		return "FriendFollowingList";
	}
	protected override string GetNoFriendAdviceString()
	{
		return GameString.GetString(Message.Common_msg.FRIEND_NO_FOLLOWING_MESSAGE, -1);
	}
	protected override void RequestFriendCountImpl(FriendsModel friendsModel, MyModel myModel, Menu_FriendListBase.FriendCountRequestDelegate friendCountRequest)
	{
		friendCountRequest(friendsModel.followCount, myModel.maxFollowCnt, FriendCounterWindow.MODE.FOLLOWING);
	}
	protected override void OnFriendSelected(FriendModel friendModel)
	{
		// Every row in this list is followed, so isFollowing is always true. isFollowed is true
		// only when the row's followStatus equals 2.
		ShowDetail(friendModel, true, friendModel.followStatus == 2);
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
