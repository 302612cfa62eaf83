/*
 * Reuses the friend-list menu to show one search result, held in friendSearch, as a single-row
 * list. Its friend endpoint is null, so a load fetches only the user's own model. ShowViews loads
 * the result's character resources before displaying it. Follow and unfollow change friendSearch
 * and the row's follow status in place and refresh the open detail, without refetching.
 * m_BackToPub is set on Open and decides whether Close reopens the pub panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu_FriendSearch : Menu_FriendListBase
{
	public enum FriendType
	{
		FOLLOW,
		FOLLOWER
	}

	/// <summary>
	/// Must be assigned before the menu is shown; the selection and follow handlers read it too.
	/// </summary>
	public FriendSearchModel friendSearch;

	[SerializeField]
	private bool m_BackToPub;

	private static readonly int START_Y_POSITION = 200;

	private static readonly int MARGIN_HEIGHT = 200;

	/// <summary>
	/// Wires only the scroll view, so the pager, counter and advice windows are never initialised
	/// or drawn here.
	/// </summary>
	protected override void Initialize()
	{
		this.friendScrollView.Init();
		this.friendScrollView.SetParentController(this);
		this.friendScrollView.ButtonSelectPressed += new Action<FriendModel>(this.OnFriendSelected);
	}

	protected override void ShowViews(bool withAnimation)
	{
		this.SetFriendSearch(this.friendSearch, withAnimation);
	}

	/// <summary>
	/// When the character yields no load commands, it returns and the list is left untouched. Once
	/// the resources load, the result is converted and shown as a one-entry list.
	/// </summary>
	private void SetFriendSearch(FriendSearchModel friendSearch, bool withAnimation)
	{
		List<LoadCommand> list = new List<LoadCommand>();
		list.AddRange(friendSearch.chara.GetLoadCommandList());
		if (list.Count == 0)
		{
			return;
		}
		Singleton<ResourceManager>.I.Load(list, delegate(Dictionary<string, ResourceHolder> holders)
		{
			List<FriendModel> list2 = new List<FriendModel>
			{
				friendSearch.ToFriendModel()
			};
			this.friendScrollView.SetFriends(list2, withAnimation);
		}, null, null);
	}

	/// <summary>
	/// Open sets the flag, then runs the base opening.
	/// </summary>
	public override void Open(string animationName)
	{
		this.m_BackToPub = true;
		base.Open(animationName);
	}

	/// <summary>
	/// Closes the footer. If the flag is still set, it clears the flag and opens the pub panel
	/// before the base close runs.
	/// </summary>
	public override void Close(string animationName)
	{
		GUIManager.CloseFooter();
		if (this.m_BackToPub)
		{
			this.m_BackToPub = false;
			GUIManager.GetMenu<Menu_Pub>().OpenPanel("None", true);
		}
		base.Close(animationName);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		this.friendScrollView.OnTouchMoved(inputPosition, deltaPosition);
		// Unlike the base class, it reports the drag as handled without passing it to the base
		// controller.
		return true;
	}

	protected override string GetFriendModelAPIString()
	{
		// A null endpoint makes the base fetch stop after the user's own model.
		return null;
	}

	protected override string GetFooterKey()
	{
		return null;
	}

	protected override string GetNoFriendAdviceString()
	{
		return string.Empty;
	}

	/// <summary>
	/// Left empty; the counts it would set are not read, because ShowViews is overridden.
	/// </summary>
	protected override void RequestFriendCountImpl(FriendsModel friendsModel, MyModel myModel, Menu_FriendListBase.FriendCountRequestDelegate friendCountRequest)
	{
	}

	protected override void OnFriendSelected(FriendModel friendModel)
	{
		// The follow flags come from the search result, not from the row's followStatus.
		this.ShowDetail(friendModel, this.friendSearch.isFollowing, this.friendSearch.isFollower);
	}

	protected override void OnSendMessageRequested(FriendModel friendModel)
	{
		// Messaging is allowed only when followStatus equals 2; otherwise the request is dropped.
		if (friendModel.followStatus != 2)
		{
			return;
		}
		this.ShowChatRoom(friendModel);
	}

	protected override void OnFollowRequested(FriendModel friendModel)
	{
		this.RequestFollowFriend(friendModel, delegate
		{
			// The new status depends on whether the searched player follows the user:
			// RERATION_FOLLOW when friendSearch.isFollower is set, SINGLE_FOLLOW otherwise.
			if (this.friendSearch.isFollower)
			{
				this.UpdateFollowStatus(friendModel, FOLLOW_STATUS.RERATION_FOLLOW);
			}
			else
			{
				this.UpdateFollowStatus(friendModel, FOLLOW_STATUS.SINGLE_FOLLOW);
			}
			this.friendSearch.isFollowing = true;
			this.UpdateDetail(friendModel, this.friendSearch.isFollowing, this.friendSearch.isFollower);
		});
	}

	protected override void OnUnfollowRequested(FriendModel friendModel)
	{
		this.RequestUnfollowFriend(friendModel, delegate
		{
			// After an unfollow, the status falls to SINGLE_FOLLOW when friendSearch.isFollower is
			// set, and to NONE_FOLLOW otherwise.
			if (this.friendSearch.isFollower)
			{
				this.UpdateFollowStatus(friendModel, FOLLOW_STATUS.SINGLE_FOLLOW);
			}
			else
			{
				this.UpdateFollowStatus(friendModel, FOLLOW_STATUS.NONE_FOLLOW);
			}
			this.friendSearch.isFollowing = false;
			this.UpdateDetail(friendModel, this.friendSearch.isFollowing, this.friendSearch.isFollower);
		});
	}

	private void BackLogic()
	{
		// Clearing the flag when the transition completes keeps a later Close from opening the pub
		// panel a second time.
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Pub>(), delegate
		{
			this.m_BackToPub = false;
		}, null, "bg_02", true, true);
	}

	private void GoHome()
	{
		// Goes home, then closes this menu with the "None" animation.
		base.ShowHome(delegate
		{
			this.Close("None");
		}, false);
	}
}
