/*
 * Follower-list version of the shared friend list. It supplies the follower API path, footer key,
 * empty-list text and follower counts, and decides what the detail actions allow. Friends with
 * followStatus 1 cannot be messaged or unfollowed here.
 */
using UnityEngine;

public class Menu_FriendFollowerList : Menu_FriendListBase {
    protected override string GetFriendModelAPIString() {
        return "/friend/followerlist";
    }
    protected override string GetFooterKey() { return "FriendFollowerList"; }

    protected override string GetNoFriendAdviceString() {
        return GameString.GetString(Message.Common_msg.FRIEND_NO_FOLLOWER_MESSAGE);
    }

    
    protected override void RequestFriendCountImpl(FriendsModel friendsModel, MyModel myModel, FriendCountRequestDelegate friendCountRequest) {
        friendCountRequest.Invoke(friendsModel.followerCount, myModel.maxFollowerCnt, FriendCounterWindow.MODE.FOLLOWER);
    }

    protected override void OnFriendSelected(FriendModel friendModel) {
        // Everyone in this list follows the user, so isFollowed is always true, while isFollowing
        // depends on status 2.
        ShowDetail(friendModel, friendModel.followStatus == 2, true);
    }

    protected override void OnSendMessageRequested(FriendModel friendModel) {
        // 相手が単フォローだったらメッセージ飛ばせない.
        if (friendModel.followStatus == 1) {
            return;
        }

        ShowChatRoom(friendModel);
    }

    protected override void OnFollowRequested(FriendModel friendModel) {
        RequestFollowFriend(friendModel,
          () => {
              // ステータス更新.
              UpdateFollowStatus(friendModel, FOLLOW_STATUS.RERATION_FOLLOW);
              // After a follow-back both flags are true, which makes the detail panel show the
              // mutual state.
              UpdateDetail(friendModel, true, true);
          }
        );
    }

    protected override void OnUnfollowRequested(FriendModel friendModel) {
        // 相手が単フォローだったらフォロー外せない.
        if (friendModel.followStatus == 1) {
            return;
        }

        RequestUnfollowFriend(friendModel,
          () => {
              // ステータス更新.
              UpdateFollowStatus(friendModel, FOLLOW_STATUS.SINGLE_FOLLOW);
              // After unfollowing, the friend still follows the user.
              UpdateDetail(friendModel, false, true);
          }
        );
    }
}// class Menu_FriendFollowerList
