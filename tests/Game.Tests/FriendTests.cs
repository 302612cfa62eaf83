/*
 * Drives the friends hub through the UI. Each test starts the server with Play.Server, reaches
 * Menu_Pub through Pub, and presses buttons by name. It then checks the requests the client sent,
 * the labels on screen and the local caches. Play.Wait hands back the opened menu, which Text and
 * Shows inspect by reflection because the labels and buttons are fields the menus do not expose.
 * The checks on ShopPlay.After pair one request with a request expected after it, such as
 * friend/list after friend/unfollow.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Friends (J38), the chat room (J39) and invitations (J40): from the home screen's header Pub button, against the
// server stand-in.
public class FriendTests
{
	/// <summary>Home → header menu → Pub (the friends hub).</summary>
	static Menu_Pub Pub()
	{
		Play.Home();
		Play.Press("MenuOpenButton");
		Play.Press("PubButton");
		return Play.Wait<Menu_Pub>();
	}

	/// <summary>
	/// Reads a TextMesh field by name, public or not, from any object. If the name does not exist,
	/// GetField returns null and the next line throws; a field of another type fails the cast.
	/// </summary>
	static string Text(object o, string field)
	{
		var f = o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return ((TextMesh)f.GetValue(o)).text;
	}

	/// <summary>
	/// Looks only at non-public instance fields of Menu_FriendDetail. activeSelf is the button's
	/// own flag, so a hidden parent does not make it false.
	/// </summary>
	static bool Shows(Menu_FriendDetail detail, string button)
	{
		var f = typeof(Menu_FriendDetail).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic);
		return ((EX2D_Button)f.GetValue(detail)).gameObject.activeSelf;
	}

	[Fact]
	public void UnfollowingAFriendFromTheFollowingListReloadsIt()
	{
		Play.Server();
		var pub = Pub();
		// AB12CD is the player's own invite code; SearchingForOnesOwnCodeIsRefused types this same
		// code.
		Assert.Equal("AB12CD", Text(pub, "inviteCode"));
		Play.Press("ButtonFriendList");
		Play.Wait<Menu_FriendFollowingList>();
		Play.Press("ButtonSelect");
		var detail = Play.Wait<Menu_FriendDetail>();
		Assert.Equal("Rin", Text(detail, "textCharacterName"));
		// Someone already followed gets send-message and unfollow, and the follow button is
		// hidden.
		Assert.True(Shows(detail, "buttonSendMessage") && Shows(detail, "buttonUnfollow") && !Shows(detail, "buttonFollow"));

		Play.Press("ButtonUnfollow");

		// Unfollowing user 7 must be followed by a reload of page 0 of the following list, and the
		// detail panel must end closed.
		Assert.Contains("friend/list page=0 apv=1.0.0", ShopPlay.After("friend/unfollow id=7"));
		Assert.Equal(EX2D_GUIController.State.Closed, detail.CurrentState);
	}

	[Fact]
	public void FollowingBackAFollowerMakesThemMutual()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonFollowerList");
		Play.Wait<Menu_FriendFollowerList>();
		Play.Press("ButtonSelect");
		var detail = Play.Wait<Menu_FriendDetail>();
		// A follower not yet followed back is offered only the follow button, with no messaging.
		Assert.True(Shows(detail, "buttonFollow") && !Shows(detail, "buttonSendMessage"));

		Play.Press("ButtonFollow");

		Assert.Contains("friend/follow id=8", Play.Requests());
		Assert.True(Shows(detail, "buttonSendMessage") && Shows(detail, "buttonUnfollow") && !Shows(detail, "buttonFollow"));
		// The list row's own info must change too, not only the detail panel's buttons.
		var row = (ListItemFriend)Object.FindObjectOfType(typeof(ListItemFriend));
		Assert.Equal((int)FOLLOW_STATUS.RERATION_FOLLOW, row.GetFriendInfo().followStatus);
	}

	[Fact]
	public void SearchingByInviteCodeShowsThatPlayer()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonSearchFriend");
		Play.Shown("FRIEND_INPUT_INVITE_CODE");
		Play.Type("KeyboardInput", "XY99");
		Play.Press("ButtonYesEx");

		Assert.Contains("friend/search code=XY99", Play.Requests());
		Play.Wait<Menu_FriendSearch>();
		// Gives the search menu a second to build its list before a row is read.
		UnityHost.RunFor(1f);
		var row = (ListItemFriend)Object.FindObjectOfType(typeof(ListItemFriend));
		Assert.Equal("Mio", row.GetFriendInfo().name);
		// One this player does not follow yet, who does not follow it either.
		Assert.Equal((int)FOLLOW_STATUS.NONE_FOLLOW, row.GetFriendInfo().followStatus);
	}

	[Fact]
	public void SearchingForOnesOwnCodeIsRefused()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonSearchFriend");
		Play.Type("KeyboardInput", "AB12CD");
		Play.Press("ButtonYesEx");

		// The own code is caught on the client: the notice is shown and no friend/search request
		// goes out.
		Play.Shown("FRIEND_CANT_SEARCH_ONESELF");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("friend/search"));
	}

	[Fact]
	public void TheOwnCommentIsSentAndShownAsTheServerKeptIt()
	{
		Play.Server();
		// The reply to user/updatecomment carries the comment as the server kept it. Both the Pub
		// label and the cached my.appeal are checked against it.
		Play.Answer("user/updatecomment", "{\"my\": {\"id\": 1, \"name\": \"Player\", \"lv\": 1, \"action\": 10, \"maxAction\": 10, \"recoveryMin\": 5, \"appeal\": \"See you\"}}");
		var pub = Pub();
		// Typing into KeyboardMessage alone is what brings up the confirmation; no send button is
		// pressed.
		Play.Type("KeyboardMessage", "See you");
		Play.Shown("PROFILE_COMMENT_CONF");
		Play.Press("ButtonYes");

		Assert.Contains("user/updatecomment comment=See you", Play.Requests());
		Assert.Equal("See you", Text(pub, "appealComment"));
		Assert.Equal("See you", LocalCacheManager.I.My.GetClone().my.appeal);
	}

	[Fact]
	public void ChattingWithAMutualFriendListsAndPostsMessages()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonMessage");
		Play.Wait<Menu_FriendMutualList>();
		Play.Press("ButtonSelect");
		Play.Wait<Menu_ChatRoom>();
		// Waits a second so the room's first message/list call has been made and its balloons
		// exist.
		UnityHost.RunFor(1f);
		Assert.Contains("message/list page=0 toUserId=7", Play.Requests());
		var balloon = (ListItemMessageBalloon)Object.FindObjectOfType(typeof(ListItemMessageBalloon));
		Assert.Equal("Rin", Text(balloon, "textUserName"));

		// The message is typed through the ButtonOpenKeyboard control, then sent and confirmed.
		Play.Type("ButtonOpenKeyboard", "Hi there");
		Play.Press("ButtonSend");
		Play.Shown("FRIEND_MESSAGE_CONF");
		Play.Press("ButtonYes");

		// After the post, the room must reload page 0 of the conversation with user 7.
		Assert.Contains("message/list page=0 toUserId=7", ShopPlay.After("message/post toUserId=7 message=Hi there"));
	}

	[Fact]
	public void MessagesAreClosedToAPlayerUnderThirteen()
	{
		Play.Server();
		// Setting is13thOver to false in user/myext marks the player as under thirteen.
		Play.EditPlayer("user/myext", "\"is13thOver\": true", "\"is13thOver\": false");
		Pub();
		Play.Press("ButtonMessage");

		Play.Shown("AGELIMIT_INPUT_MSG");
		// The age check stops the Message button before the mutual list is ever fetched.
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("friend/mutuallist"));
	}

	[Fact]
	public void ACustomInviteCodeIsSentUpperCasedAndShown()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonInvitation");
		var invitation = Play.Wait<Menu_Invitation>();
		Assert.Equal("AB12CD", Text(invitation, "m_LabelInviteCode"));
		Play.Press("ButtonSettingCode");
		// Lower-case input is upper-cased before user/createcode is sent. MYCODE must then reach
		// both the label and the cached myExt.customInviteCode.
		Play.Type("KeyboardInput", "mycode");
		Play.Press("ButtonYesEx");

		Assert.Contains("user/createcode code=MYCODE", Play.Requests());
		Play.Shown("CUSTOM_INVITE_CHANGE");
		Assert.Equal("MYCODE", Text(invitation, "m_LabelInviteCode"));
		Assert.Equal("MYCODE", LocalCacheManager.I.MyExt.GetClone().myExt.customInviteCode);
	}

	[Fact]
	public void SharingTheCodeWithNoSuchAppSaysSo()
	{
		Play.Server();
		Pub();
		Play.Press("ButtonInvitation");
		Play.Wait<Menu_Invitation>();
		Play.Press("ButtonLine");

		// Pressing Line asks the native side to post. Native.Calls records that call, and since no
		// app can take it, the notice is shown.
		Assert.Contains("Line Post FRIEND", Native.Calls);
		Play.Shown("No app on this device can share to Line.");
	}
}
