/*
 * Abstract base for the friend-list menus. LoadAPIData fetches the user's own model and then one
 * page of friends from the endpoint the subclass names, and caches both. OnOpened then draws the
 * counter, the scroll list, the pager and, for an empty list, an advice window. Page changes and
 * removals refetch through RequestAndCacheModels and redraw. Selecting a row opens a detail menu
 * whose buttons call back into the subclass hooks. Follow and unfollow requests pass their result
 * through OperateFriendResponse. isConnecting is shared by these paths, and OnPageChanged ignores
 * page changes while it is set.
 */
using System;
using UnityEngine;

public abstract class Menu_FriendListBase : EX2D_GUIController
{
	/// <summary>
	/// Subclasses call this with the count, the maximum and the counter mode; the base stores the
	/// three values for ShowViews.
	/// </summary>
	public delegate void FriendCountRequestDelegate(int currentCount, int maxCount, FriendCounterWindow.MODE mode);

	[SerializeField]
	private PrefabLocator _friendScrollViewLocator;

	[SerializeField]
	private PrefabLocator _friendCounterWindowLocator;

	[SerializeField]
	private PrefabLocator _pagingOperatorLocator;

	[SerializeField]
	private PrefabLocator _uIAdviceCharacterWindowLocator;

	private MyModel m_MyModel;

	private FriendsModel m_FriendsModel;

	/// <summary>
	/// Filled only by the RequestFriendCountImpl callback. If a subclass never invokes it, the
	/// count stays 0, and ShowViews treats that as an empty list.
	/// </summary>
	private int m_FriendCount;

	private int m_FriendCountMax;

	private FriendCounterWindow.MODE m_Mode;

	/// <summary>
	/// Set when a fetch or a follow request starts and cleared on its success path; OnPageChanged
	/// checks it.
	/// </summary>
	private bool isConnecting;

	protected FriendScrollView friendScrollView
	{
		get
		{
			return this._friendScrollViewLocator.GetInstance<FriendScrollView>();
		}
	}

	private FriendCounterWindow friendCounterWindow
	{
		get
		{
			return this._friendCounterWindowLocator.GetInstance<FriendCounterWindow>();
		}
	}

	private UIPagingOperator pagingOperator
	{
		get
		{
			return this._pagingOperatorLocator.GetInstance<UIPagingOperator>();
		}
	}

	private UIAdviceCharacterWindow uIAdviceCharacterWindow
	{
		get
		{
			return this._uIAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>();
		}
	}

	/// <summary>
	/// Runs on every LoadAPIData. It subscribes OnFriendSelected to row taps, and OnClosed removes
	/// that subscription again.
	/// </summary>
	protected virtual void Initialize()
	{
		this.friendScrollView.Init();
		this.friendScrollView.SetParentController(this);
		this.friendScrollView.ButtonSelectPressed += new Action<FriendModel>(this.OnFriendSelected);
		this.pagingOperator.Init();
		this.pagingOperator.PageChanged += new Action<int>(this.OnPageChanged);
		this.uIAdviceCharacterWindow.Init();
		this.isConnecting = false;
	}

	/// <summary>
	/// Needs m_FriendsModel, so it must run after a successful fetch. For example, a count of 0
	/// shows the advice text, and a count of 3 hides the advice window.
	/// </summary>
	protected virtual void ShowViews(bool withAnimation)
	{
		this.friendCounterWindow.SetFriendCount(this.m_FriendCount, this.m_FriendCountMax, this.m_Mode);
		this.friendScrollView.SetFriends(this.m_FriendsModel.friends, withAnimation);
		this.pagingOperator.SetPages(this.m_FriendsModel.page, this.m_FriendsModel.pages);
		if (this.m_FriendCount <= 0)
		{
			this.uIAdviceCharacterWindow.SetText(this.GetNoFriendAdviceString());
			this.uIAdviceCharacterWindow.Show();
		}
		else
		{
			this.uIAdviceCharacterWindow.Hide();
		}
	}

	protected override void LoadAPIData()
	{
		this.Initialize();
		// m_LoadSuccessCount is raised only when onRequestFinished runs, that is, after a
		// successful friend fetch or when the subclass names no friend endpoint.
		this.m_ConnectCount++;
		this.RequestAndCacheModels(0, delegate
		{
			this.m_LoadSuccessCount++;
		});
	}

	protected override void OnLoadedData()
	{
	}

	public override void OnOpened()
	{
		base.OnOpened();
		this.ShowViews(true);
		GUIManager.OpenFooter(this, new System.Action(this.OnBackButtonPressed), new System.Action(this.GoHome));
		// Subclasses that return null or empty here keep whatever footer key is already set.
		if (!string.IsNullOrEmpty(this.GetFooterKey()))
		{
			GUIManager.SetFooterKey(this.GetFooterKey());
		}
	}

	public override void OnClosed()
	{
		this.friendScrollView.ButtonSelectPressed -= new Action<FriendModel>(this.OnFriendSelected);
		base.OnClosed();
	}

	protected abstract string GetFriendModelAPIString();

	protected abstract string GetFooterKey();

	protected abstract string GetNoFriendAdviceString();

	protected abstract void RequestFriendCountImpl(FriendsModel friendsModel, MyModel myModel, Menu_FriendListBase.FriendCountRequestDelegate friendCountRequest);

	protected abstract void OnFriendSelected(FriendModel friendModel);

	protected abstract void OnSendMessageRequested(FriendModel friendModel);

	protected abstract void OnFollowRequested(FriendModel friendModel);

	protected abstract void OnUnfollowRequested(FriendModel friendModel);

	public override void OnButtonPressed(EX2D_Button iButton)
	{
	}

	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		return base.OnTouchBegan(inputPosition);
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Drags go to the scroll view first, then to the base controller.
		this.friendScrollView.OnTouchMoved(inputPosition, deltaPosition);
		return base.OnTouchMoved(inputPosition, deltaPosition);
	}

	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		return base.OnTouchEnded(inputPosition);
	}

	public override void OnEscape()
	{
		this.OnBackButtonPressed();
	}

	private void OnBackButtonPressed()
	{
		// Returns to the pub menu using the "bg_02" background transition.
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Pub>(), delegate
		{
		}, delegate
		{
		}, "bg_02", true, true);
	}

	private void GoHome()
	{
		base.ShowHome(delegate
		{
			this.Close("None");
		}, false);
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}

	/// <summary>
	/// Makes two chained requests. The user's own model from /user/my comes first; if
	/// ReturnTitleWhenErrorOccured reports an error, the chain stops there. With no friend
	/// endpoint, only that model is cached before onRequestFinished runs. Otherwise the code
	/// requests the endpoint with the page appended, for example "/friend/list?page=2".
	/// </summary>
	private void RequestAndCacheModels(int page, System.Action onRequestFinished)
	{
		this.isConnecting = true;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", new APISuccess<UserMyModel>(delegate(UserMyModel mymodel)
		{
			if (base.ReturnTitleWhenErrorOccured<UserMyModel>(mymodel, null))
			{
				return;
			}
			this.m_MyModel = mymodel.my;
			if (string.IsNullOrEmpty(this.GetFriendModelAPIString()))
			{
				if (onRequestFinished != null)
				{
					onRequestFinished();
				}
				return;
			}
			Singleton<HTTPRequest2>.I.RequestAPI<FriendsModel>(this.GetFriendModelAPIString() + "?page=" + page.ToString(), new APISuccess<FriendsModel>(delegate(FriendsModel friends)
			{
				if (!friends.IsError())
				{
					this.m_FriendsModel = friends;
					// The counts are read by ShowViews inside onRequestFinished just below, so the
					// subclass has to invoke the delegate before returning. Both shown list
					// subclasses do this.
					this.RequestFriendCountImpl(this.m_FriendsModel, this.m_MyModel, delegate(int count, int max, FriendCounterWindow.MODE mode)
					{
						this.m_FriendCount = count;
						this.m_FriendCountMax = max;
						this.m_Mode = mode;
					});
					this.isConnecting = false;
					if (onRequestFinished != null)
					{
						onRequestFinished();
					}
				}
				else
				{
					// On this path onRequestFinished is not called. ERR_UNKNOWN sends the user to
					// the title screen, and any other code goes home.
					Dialog.ErrorDialog(friends, delegate(ErrorCode errorCode)
					{
						if (errorCode == ErrorCode.ERR_UNKNOWN)
						{
							this.ReturnTitle(null);
						}
						else
						{
							this.ShowHome(null, true);
						}
					});
				}
			}), null, false);
		}), null, false);
	}

	/// <summary>
	/// Opens the detail panel for the given friend. Send-message goes through the age check first,
	/// while follow and unfollow go straight to the subclass hooks. Row taps stay disabled until
	/// the detail menu reports that it closed.
	/// </summary>
	protected void ShowDetail(FriendModel friendModel, bool isFollowing, bool isFollowed)
	{
		Menu_FriendDetail menu = GUIManager.GetMenu<Menu_FriendDetail>();
		menu.SetFriendInfo(friendModel, isFollowing, isFollowed);
		menu.OpenPanel("None", true);
		menu.SetDelegates(new Action<FriendModel>(this.AgeCheckWrapperForOnSendMessageRequested), new Action<FriendModel>(this.OnFollowRequested), new Action<FriendModel>(this.OnUnfollowRequested), new Action(this.OnDetailMenuClosed));
		this.friendScrollView.EnableFriendModels(false);
	}

	/// <summary>
	/// Refreshes a detail panel that is already open with new follow flags, without reopening it.
	/// </summary>
	protected void UpdateDetail(FriendModel friendModel, bool isFollowing, bool isFollowed)
	{
		Menu_FriendDetail menu = GUIManager.GetMenu<Menu_FriendDetail>();
		menu.SetFriendInfo(friendModel, isFollowing, isFollowed);
		menu.UpdateViews();
	}

	/// <summary>
	/// The back target is this object's runtime type, so leaving the chat returns to the concrete
	/// list menu that opened it.
	/// </summary>
	protected void ShowChatRoom(FriendModel friendModel)
	{
		Menu_FriendDetail menu = GUIManager.GetMenu<Menu_FriendDetail>();
		menu.CloseFriendDetail();
		Menu_ChatRoom menu2 = GUIManager.GetMenu<Menu_ChatRoom>();
		menu2.SetFriendInfo(friendModel.chara, friendModel.id);
		menu2.SetMenuToBack(base.GetType());
		Singleton<GUIBgManager>.I.Transition(this, menu2, delegate
		{
		}, delegate
		{
		}, "bg_02", true, true);
	}

	/// <summary>
	/// Posts the friend's id while the connecting overlay is shown. Any user model in the response
	/// is written to the local cache before the error code is checked. On success the caller's
	/// callback runs, then a sound plays.
	/// </summary>
	protected void RequestFollowFriend(FriendModel friendModel, System.Action onRequestSucceeded)
	{
		this.isConnecting = true;
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		Singleton<HTTPRequest2>.I.RequestAPI<FollowModel>("/friend/follow", HTTP.MakePostParams2(new string[]
		{
			"id",
			friendModel.id.ToString()
		}), new APISuccess<FollowModel>(delegate(FollowModel response)
		{
			this.isConnecting = false;
			Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
			if (response.my != null)
			{
				Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(response.my));
			}
			this.OperateFriendResponse(response, delegate
			{
				if (onRequestSucceeded != null)
				{
					onRequestSucceeded();
				}
				Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.RewardNotice, 1f, 1f);
			}, null);
		}), null, false);
	}

	/// <summary>
	/// Same flow as RequestFollowFriend against /friend/unfollow, without the sound.
	/// </summary>
	protected void RequestUnfollowFriend(FriendModel friendModel, System.Action onRequestSucceeded)
	{
		this.isConnecting = true;
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		Singleton<HTTPRequest2>.I.RequestAPI<UnfollowModel>("/friend/unfollow", HTTP.MakePostParams2(new string[]
		{
			"id",
			friendModel.id.ToString()
		}), new APISuccess<UnfollowModel>(delegate(UnfollowModel response)
		{
			this.isConnecting = false;
			Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
			if (response.my != null)
			{
				Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(response.my));
			}
			this.OperateFriendResponse(response, onRequestSucceeded, null);
		}), null, false);
	}

	/// <summary>
	/// Refetches the current page after a removal. When the removed friend was the page's only
	/// entry, it steps back one page, for example from page 3 to page 2.
	/// </summary>
	protected void RemoveFriendFromList(FriendModel friendModel)
	{
		Menu_FriendDetail menu = GUIManager.GetMenu<Menu_FriendDetail>();
		menu.CloseFriendDetail();
		int num = this.pagingOperator.currentPage;
		if (this.m_FriendsModel.friends.Count <= 1)
		{
			num--;
		}
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		this.RequestAndCacheModels(num, delegate
		{
			Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
			this.friendScrollView.ResetPosition();
			this.ShowViews(false);
		});
	}

	/// <summary>
	/// Does nothing when the status is unchanged; otherwise it stores the new status and redraws
	/// without animation.
	/// </summary>
	protected void UpdateFollowStatus(FriendModel friendModel, FOLLOW_STATUS resultStatus)
	{
		if (friendModel.followStatus == (int)resultStatus)
		{
			return;
		}
		friendModel.followStatus = (int)resultStatus;
		this.ShowViews(false);
	}

	/// <summary>
	/// Re-enables the list rows disabled by ShowDetail, along with this controller.
	/// </summary>
	private void OnDetailMenuClosed()
	{
		this.friendScrollView.EnableFriendModels(true);
		this.ControllerEnabled = true;
	}

	private void OnPageChanged(int page)
	{
		if (this.isConnecting)
		{
			return;
		}
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);
		// Shows the overlay for the fetch, then resets the scroll position and redraws with
		// animation.
		this.RequestAndCacheModels(page, delegate
		{
			Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);
			this.friendScrollView.ResetPosition();
			this.ShowViews(true);
		});
	}

	/// <summary>
	/// Fetches the extended user model first, so the age check works on fresh data. Only a passed
	/// check reaches the subclass's OnSendMessageRequested.
	/// </summary>
	private void AgeCheckWrapperForOnSendMessageRequested(FriendModel friendMode)
	{
		this.RequestMyExt(delegate(UserMyExtModel userMyExtModel)
		{
			Debug.Log("userMyExtModel.myExt.isAgeAuthenticated : " + userMyExtModel.myExt.isAgeAuthenticated);
			this.CheckInputAge(GameString.GetString(Message.Common_msg.AGELIMIT_INPUT_MSG, -1), userMyExtModel.myExt, delegate
			{
				this.OnSendMessageRequested(friendMode);
			});
		});
	}

	/// <summary>
	/// If the user is already authenticated, being under 13 gets only the limit message, and
	/// otherwise the callback runs. If not, the age-input dialog opens; after any button the model
	/// is refetched, and now only isAgeAuthenticated decides between the callback and the limit
	/// message.
	/// </summary>
	private void CheckInputAge(string limitMessage, MyExtModel myExtModel, System.Action successCallback)
	{
		if (myExtModel.isAgeAuthenticated)
		{
			if (!myExtModel.is13thOver)
			{
				Dialog.OKDialog(limitMessage, null);
				return;
			}
			if (successCallback != null)
			{
				successCallback();
				return;
			}
		}
		else
		{
			Dialog.AgeInputDialog(GameString.GetString(Message.Common_msg.REG_AGE_TITLE, -1), delegate(EX2D_DialogButtonType buttonType)
			{
				this.RequestMyExt(delegate(UserMyExtModel updatedUserMyExtModel)
				{
					if (updatedUserMyExtModel.myExt.isAgeAuthenticated)
					{
						if (successCallback != null)
						{
							successCallback();
						}
					}
					else
					{
						Dialog.OKDialog(limitMessage, null);
					}
				});
			}, null);
		}
	}

	/// <summary>
	/// On any code other than ERR_OK, an error dialog opens and onFail runs at once, not after the
	/// dialog is dismissed. Only ERR_UNKNOWN returns to the title screen when the dialog is closed.
	/// </summary>
	private void OperateFriendResponse(IErrorResponseModel response, System.Action onSuccess, System.Action onFail = null)
	{
		ErrorCode resultCode = response.GetErrorCode();
		if (resultCode != ErrorCode.ERR_OK)
		{
			Dialog.ErrorDialog(response, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.ERR_UNKNOWN)
				{
					this.ReturnTitle(null);
				}
			});
			if (onFail != null)
			{
				onFail();
			}
		}
		else
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
	}
}
