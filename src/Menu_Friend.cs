/*
 * Shows one page at a time of the user's follow list or follower list in a scroll view, and
 * handles follow, unfollow and follower removal from it. The list kind is set with SetFriendType
 * before the menu loads. LoadAPIData resets paging and requests the first page; the response is
 * stored in Friends, and CreateCharacter loads every character's resources and then rebuilds the
 * rows. Scroll paging callbacks request the neighbouring page, and m_IsDownloadingPage keeps it to
 * one page download at a time. Row taps and buttons open confirm dialogs whose YES sends the
 * matching request, and each success updates the rows and the local user cache.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_Friend : EX2D_GUIController {
	/// <summary>
	/// Chooses the API path, title text and row tap action: FOLLOW uses /friend/list and a row tap
	/// offers unfollow, while FOLLOWER uses /friend/followerlist and a row tap offers follow-back.
	/// </summary>
	public enum FriendType {        // フレンド区分
		FOLLOW		= 0,     // フレンド
		FOLLOWER	= 1,     // フレンド届出
	}

	/// <summary>
	/// Row i is placed at local y = START_Y_POSITION - i * MARGIN_HEIGHT, so rows 0, 1 and 2 sit at
	/// 200, 0 and -200.
	/// </summary>
	private static readonly int START_Y_POSITION = 200;
	private static readonly int MARGIN_HEIGHT = 200;

	/// <summary>
	/// Page the server last returned, or 0 before any page is loaded so that the first next-request
	/// asks for page 1; m_MaxPageNum holds the server's page count.
	/// </summary>
	private int m_CurrentPageIndex;
	private int m_MaxPageNum;

    public GameObject m_ListItemPrefab;
	public FriendsModel m_Friends;
	public EX2D_ScrollView_Helper ScrollViewHelper;

	/// <summary>
	/// Set only through SetFriendType, and it must be set before LoadAPIData because it picks the
	/// API path.
	/// </summary>
	private FriendType itemType;

    /// <summary>
    /// Set in OnOpened and cleared in CloseMenu, so Menu_Pub is reopened once for each opening.
    /// </summary>
    [SerializeField]
    private bool m_BackToPub = false;   // パブに戻るかどうか

	/// <summary>
	/// Set when loading or a list request fails; it stops OnLoadedData and OnOpened from building
	/// the screen and is passed on to CloseMenu.
	/// </summary>
	private bool m_ErrorOcurred = false;

	/// <summary>
	/// True from sending a page request until the rows are rebuilt or the request fails;
	/// RequestFriendList ignores calls while it is set.
	/// </summary>
	private bool m_IsDownloadingPage = false;

	/// <summary>
	/// Gathers the load commands of every friend's character into one batch, so all rows wait on a
	/// single load.
	/// </summary>
	private void CreateCharacter() {
        List<LoadCommand> commandList = new List<LoadCommand>();
        foreach (FriendModel friend in Friends.friends) {
            commandList.AddRange(friend.chara.GetLoadCommandList());
        }

        Singleton<ResourceManager>.I.Load(
          commandList,
          delegate(Dictionary<string, ResourceHolder> holders) {
              // A null result means the load failed, and the user is sent back to the title after
              // the error dialog.
              if (holders == null) {
                  Dialog.ErrorDialog(Message.error_msg.ERR_UNKNOWN, () => {
                      m_ErrorOcurred = true;
                      ReturnTitle();
                  });
                  return;
              }

              Singleton<GUIManager>.I.DispConnecting(false);
              // The page counts as done only here, after resources are ready, so a paging scroll
              // during loading is ignored.
              m_IsDownloadingPage = false;

              // Old rows are cleared and the scroll is reset so the new page starts at the top
              // instead of stacking on the previous one.
              ScrollViewHelper.Clear(true);
              ScrollViewHelper.ScrollView.ResetScrollPos();
              for (int i = 0; i < Friends.friends.Count; i++) {
                  GameObject instance = Instantiate(m_ListItemPrefab) as GameObject;
                  // OnButtonPressed switches on this name to route a tap to OnPushedListItem.
                  instance.name = "ListItemButton";
                  Transform instanceTransform = instance.transform;
                  instanceTransform.parent = this.ScrollViewHelper.ScrollView.transform;
                  instanceTransform.localPosition = new Vector3(0f, START_Y_POSITION - (i * MARGIN_HEIGHT), -1f);

                  ListItemCharacter item_character = instance.GetComponent<ListItemCharacter>();
                  item_character.SetData(Friends.friends[i], this);

                  EX2D_Button button = item_character.GetComponent<EX2D_Button>();
                  if (button != null) {
                      // Long tap is what opens the detail panel through OnButtonLongPressed.
                      button.LongTapDetect = true;
                  }

                  // The refollow icon marks followStatus 2, the same value FollowUser writes after
                  // a follow-back.
                  item_character.SetRefollowIcon(Friends.friends[i].followStatus == 2);
                  item_character.SetCallbackClass("UnffollowButton", gameObject);
                  ScrollViewHelper.AddItem(instance);
              }
              ScrollViewHelper.UpdateScrollContentSize(0f, 0f);
          }
        );
	}

	private void OnPagingPrevList() {
		RequestFriendList(false);
	}

	private void OnPagingNextList() {
		RequestFriendList(true);
	}

    /// <summary>
    /// Works out the target page from the current one and posts it to the list API chosen by
    /// itemType. With m_CurrentPageIndex 0 and m_MaxPageNum 1, as LoadAPIData sets them, a next
    /// request is allowed and asks for page 1. At page 3 of 3 a next request returns at once and a
    /// previous request asks for page 2. At page 1 a previous request returns.
    /// </summary>
    private void RequestFriendList(bool isNext) {
        if (m_IsDownloadingPage)
            return;

        bool isMaxPage = (m_MaxPageNum <= m_CurrentPageIndex);
        if (isNext && isMaxPage)
            return;
        if (!isNext && (m_CurrentPageIndex == 1))
            return;
		// The connecting indicator and the flag stay on until CreateCharacter finishes or the
		// response reports an error.
		Singleton<GUIManager>.I.DispConnecting(true);
		m_IsDownloadingPage = true;

        string apiAddress = "/friend/list";
        if (this.itemType == FriendType.FOLLOWER)
        {
            apiAddress = "/friend/followerlist";
        }

        ++m_ConnectCount;
        Dictionary<string, string> content = new Dictionary<string, string>();

        int targetPage = m_CurrentPageIndex + 1;
        if (isNext == false) {
            targetPage = m_CurrentPageIndex - 1;
        }
        content.Add("page", targetPage.ToString());

        Singleton<HTTPRequest2>.I.RequestAPI<FriendsModel>(
            apiAddress,
            content,
            new APISuccess<FriendsModel>(
				delegate (FriendsModel friends)
				{
					++m_LoadSuccessCount;
                    // Paging state is taken from the server response, not from the page number
                    // that was requested.
                    m_CurrentPageIndex = friends.page;
                    m_MaxPageNum = friends.pages;

					OperateFriendsResponse(
					    friends,
					    () => {
                            Friends = friends;
                            CreateCharacter();
                        },
                        () => {
						    m_ErrorOcurred = true;
						    m_IsDownloadingPage = false;
						    Singleton<GUIManager>.I.DispConnecting(false);
                        }
					);
				}
			)
        );
    }

	/// <summary>
	/// Paging and the error state are reset before the base load so each opening starts from page
	/// 1, and the paging callbacks are hooked up before the first request.
	/// </summary>
	protected override void LoadAPIData() {
        m_CurrentPageIndex = 0;
        m_MaxPageNum = 1;
		m_ErrorOcurred = false;
		base.LoadAPIData();
        this.ScrollViewHelper.ScrollView.CallbackPrevPaging = this.OnPagingPrevList;
        this.ScrollViewHelper.ScrollView.CallbackNextPaging = this.OnPagingNextList;

        RequestFriendList(true);
    }

    /// <summary>
    /// On error nothing is drawn; otherwise the title follows itemType and the footer's back action
    /// goes through OnEscape.
    /// </summary>
    protected override void OnLoadedData() {
        if (m_ErrorOcurred == true) {
            return;
        }

        if (itemType == FriendType.FOLLOWER) {
            TitleText = Message.Common_msg.FRIEND_FOLLOWERLIST_BUTTON.ToString();
        } else {
            TitleText = Message.Common_msg.FRIEND_FOLLOWLIST_BUTTON.ToString();
        }

        ScrollViewHelper.ScrollView.ResetScrollPos();
        this.ScrollViewHelper.UpdateStartPosition();

        GUIManager.SetFooterKey("Friend");
        GUIManager.OpenFooter(this, OnEscape, () => ShowHome(null, false));
    }

	/// <summary>
	/// Arms the return to the pub panel for CloseMenu, and on an empty list shows a notice whose OK
	/// closes the menu.
	/// </summary>
	public override void OnOpened() {
		if (m_ErrorOcurred == true) {
			return;
		}

		base.OnOpened();
		m_BackToPub = true;

		if (Friends.friends.Count == 0) {
			Dialog.Open(
				"None",
				GameString.GetString(Message.Common_msg.FRIEND_NOT_FOUND),
				EX2D_DialogType.OK,
				delegate(EX2D_DialogButtonType buttonTYpe) {
					OnEscape();
				}
			);
		}
	}

	public override void OnClosed() {
		base.OnClosed();
		CloseMenu(m_ErrorOcurred);
	}

    /// <summary>
    /// Runs on every close: the pub panel is reopened only if OnOpened armed it, with false passed
    /// when an error occurred, and the rows are cleared either way.
    /// </summary>
    private void CloseMenu( bool isError = false )
    {
		GUIManager.CloseFooter();

        if (m_BackToPub == true)
        {
            m_BackToPub = false;
            GUIManager.GetMenu<Menu_Pub>().OpenPanel(isError == false);
        }

		ScrollViewHelper.Clear(true, true);
		HideTitle();
	}

	protected override void PlayOpenAnimation(string animationName) {
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName) {
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	/// <summary>
	/// Every drag is forwarded to the scroll view and reported as handled.
	/// </summary>
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition) {
		ScrollViewHelper.ScrollView.Scroll(inputPosition, deltaPosition);
		return true;
	}
    public override void OnButtonLongPressed(EX2D_Button iButton)
    {
        // Presses that arrive while the list is scrolling are ignored.
        if (ScrollViewHelper.ScrollView.IsScrolling())
            return;

        ListItemCharacter item_character = iButton.GetComponent<ListItemCharacter>();
        if (item_character == null || item_character.CharaModel == null)
            return;

        // A row of the following list is followed by the user, one of the follower list follows
        // the user; followStatus 2 is mutual.
        Menu_FriendDetail menu = GUIManager.GetMenu<Menu_FriendDetail>();
        FriendModel friend = item_character.FriendModel;
        menu.SetFriendInfo(friend, itemType == FriendType.FOLLOW || friend.followStatus == 2, itemType == FriendType.FOLLOWER || friend.followStatus == 2);
        menu.OpenPanel();
    }

	/// <summary>
	/// Turns the controller and each row's button and collider off or on, and is used to block list
	/// input while a dialog is open.
	/// </summary>
	private void SetListActive(bool active) {
		ControllerEnabled = active;

		foreach (GameObject item in ScrollViewHelper.Items) {
			if (item == null) continue;

			EX2D_Button button = item.GetComponent<EX2D_Button>();
			if (button == null) continue;
			button.enabled = active;

			BoxCollider collider = item.GetComponent<BoxCollider>();
			if (collider == null) continue;
			collider.enabled = active;
		}
	}

	/// <summary>
	/// In the follow list a tap asks to unfollow that user; in the follower list it asks to follow
	/// back only when followStatus is 1, and other statuses do nothing.
	/// </summary>
	private void OnPushedListItem(EX2D_Button iButton){
		ListItemCharacter item_character = iButton.GetComponent<ListItemCharacter>();
		if (item_character == null || item_character.FriendModel == null) {
			return;
		}

        if ( itemType == FriendType.FOLLOW )
        {
			SetListActive(false);
			string message = GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_DELETE_CONF);
			message = string.Format(message, item_character.FriendModel.name);

			Dialog.Open(
				"None",
				message,
				EX2D_DialogType.YESNO,
				delegate(EX2D_DialogButtonType buttonType) {
					// Input is restored before any request is sent, whatever the answer.
					SetListActive(true);
					if (buttonType == EX2D_DialogButtonType.YES) {
						UnfollowUser(item_character.FriendModel, iButton);
					}
				}
			);
        }
        else
        {
            if (item_character.FriendModel.followStatus == 1) {
				SetListActive(false);
				string message = GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_CONF);
				message = string.Format(message, item_character.FriendModel.name);

				Dialog.Open(
					"None",
					message,
					EX2D_DialogType.YESNO,
					delegate(EX2D_DialogButtonType buttonType) {
						SetListActive(true);
						if (buttonType == EX2D_DialogButtonType.YES) {
							FollowUser(item_character.FriendModel);
						}
					}
				);
			}
        }
	}

	public override void OnEscape() {
		if (!Dialog.IsOpening) {
			ClosePanel("RightOut");
		}
	}
	/// <summary>
	/// Rows and their child buttons are told apart by GameObject name, and child buttons find their
	/// row with GetComponentInParent to get the friend.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton){
		if (ScrollViewHelper.ScrollView.IsScrolling())
            return;

		switch (iButton.name) {
			case "ListItemButton":
				OnPushedListItem(iButton);
				break;
			case "ButtonFollow":
				ListItemCharacter followItem = iButton.gameObject.GetComponentInParent<ListItemCharacter>();
				ShowConfirm(
					string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_CONF), followItem.FriendModel.name),
					() => FollowUser(followItem.FriendModel)
				);
				break;
			case "ButtonUnfollow":
				ListItemCharacter unfollowItem = iButton.gameObject.GetComponentInParent<ListItemCharacter>();
				ShowConfirm(
					string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_DELETE_CONF), unfollowItem.FriendModel.name),
					() => UnfollowUser(unfollowItem.FriendModel)
				);
				break;
			case "ButtonUnfollowInFollowerList":
				ListItemCharacter unfollowInFollowerItem = iButton.gameObject.GetComponentInParent<ListItemCharacter>();
				ShowConfirm(
					string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_DELETE_CONF), unfollowInFollowerItem.FriendModel.name),
					() => UnfollowUser(unfollowInFollowerItem.FriendModel)
				);
				break;
			case "ButtonRemoveFollower":
				ListItemCharacter removeFollower = iButton.gameObject.GetComponentInParent<ListItemCharacter>();
				ShowConfirm(
					string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOWER_DELETE_CONF), removeFollower.FriendModel.name),
					() => RemoveFollowerUser(removeFollower.FriendModel)
				);
				break;
		}
	}

	public void SetFriendType(FriendType type) {
        itemType = type;
	}

	/// <summary>
	/// On success the friend is marked followStatus 2, every row's refollow icon is refreshed, and
	/// the user cache is updated when the response carries my.
	/// </summary>
	public void FollowUser(FriendModel friend) {
		Singleton<HTTPRequest2>.I.RequestAPI<FollowModel>(
			"/friend/follow",
			HTTP.MakePostParams2("id", friend.id.ToString()),
			new APISuccess<FollowModel>(
				delegate(FollowModel followModel) {
                    OperateFriendResponse(
					    followModel,
                        () =>
                        {
                            if (followModel.my != null) {
                                LocalCacheManager.I.My.Update(new UserMyModel(followModel.my));
                            }

                            friend.followStatus = 2;
                            UpdateFollowStates();

                            string showText = GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_SUCCESS);
                            showText = string.Format(showText, friend.name);
                            ShowMessage(showText);
                        }
                    );
				}
			)
		);
	}

	/// <summary>
	/// On success removes the row and the friend from Friends; after the result dialog, if no
	/// friends remain, it shows the not-found notice and its OK closes the menu.
	/// </summary>
	public void UnfollowUser(FriendModel friend, EX2D_Button button = null) {
		Singleton<HTTPRequest2>.I.RequestAPI<UnfollowModel>(
			"/friend/unfollow",
			HTTP.MakePostParams2("id", friend.id.ToString()),
			new APISuccess<UnfollowModel>(
				delegate(UnfollowModel unfollowModel) {
					OperateFriendResponse(
					    unfollowModel,
					    () => {
                            RemoveFriend(friend);
                            if (unfollowModel.my != null) {
                                LocalCacheManager.I.My.Update(new UserMyModel(unfollowModel.my));
                            }

                            string message = string.Format(GameString.GetString(Message.Common_msg.FRIEND_FOLLOW_DELETE_SUCCESS), friend.name);
                            Dialog.Open("None", message, EX2D_DialogType.OK, delegate(EX2D_DialogButtonType buttonTYpe) {
                                if (Friends.friends.Count() == 0) {
                                    Dialog.Open("None", GameString.GetString(Message.Common_msg.FRIEND_NOT_FOUND), EX2D_DialogType.OK, delegate(EX2D_DialogButtonType button_type) {
                                        OnEscape();
                                    });
                                }
                            });
                        }
					);
				}
			)
		);
	}

	/// <summary>
	/// Follows the same flow as UnfollowUser against the follower deletion API, but shows a plain
	/// message and does not close on an empty list.
	/// </summary>
	public void RemoveFollowerUser(FriendModel friend) {
		Singleton<HTTPRequest2>.I.RequestAPI<DeletefollowerModel>(
			"/friend/deletefollower",
			HTTP.MakePostParams2("id", friend.id.ToString()),
			new APISuccess<DeletefollowerModel>(
				delegate(DeletefollowerModel deleteFollowerModel) {
					OperateFriendResponse(
					    deleteFollowerModel,
                        () => {
                            RemoveFriend(friend);
                            if (deleteFollowerModel.my != null) {
                                LocalCacheManager.I.My.Update(new UserMyModel(deleteFollowerModel.my));
                            }

                            string showText = GameString.GetString(Message.Common_msg.FRIEND_FOLLOWER_DELETE_SUCCESS);
                            showText = string.Format(showText, friend.name);
                            ShowMessage(showText);
                        }
					);
				}
			)
		);
	}

	/// <summary>
	/// The row is found by friend id, while the model is removed from Friends.friends by reference.
	/// </summary>
	private void RemoveFriend(FriendModel friend) {
		if (friend == null) {
			return;
		}

		ScrollViewHelper.RemoveItem(
			(x) => {
				return x.GetComponent<ListItemCharacter>().FriendModel.id == friend.id;
			},
			true
		);
		
		Friends.friends.Remove(friend);
	}

	/// <summary>
	/// Recomputes the icon from each row's own model, so a model changed in place, as FollowUser
	/// does, shows its new state.
	/// </summary>
	private void UpdateFollowStates() {
		ScrollViewHelper.UpdateListItems(
			(item) => {
				ListItemCharacter itemCharacter = item.GetComponent<ListItemCharacter>();
				if (itemCharacter != null) {
					itemCharacter.SetRefollowIcon(itemCharacter.FriendModel.followStatus == 2);
				}
			}
		);
	}

	/// <summary>
	/// List input stays blocked until the message is dismissed.
	/// </summary>
	private void ShowMessage(string message, string error = null){
		SetListActive(false);

		Dialog.Open(
			"FadeIn",
			message,
			EX2D_DialogType.OK,
			delegate(EX2D_DialogButtonType buttonType) {
				SetListActive(true);
			},
			error
		);
	}

	/// <summary>
	/// The yes action runs before list input is re-enabled.
	/// </summary>
	private void ShowConfirm(string message, System.Action yes){
		SetListActive(false);

		Dialog.Open(
			"FadeIn",
			message,
			EX2D_DialogType.YESNO,
			delegate(EX2D_DialogButtonType buttonType) {
				if (buttonType == EX2D_DialogButtonType.YES) {
					yes();
				}
				SetListActive(true);
			}
		);
	}
    /// <summary>
    /// On an error code the error dialog opens and onFail runs right after, not from the dialog
    /// callback; ERR_UNKNOWN from the dialog sends the user to the title. On OK only onSuccess
    /// runs.
    /// </summary>
    private void OperateFriendResponse(IErrorResponseModel response, System.Action onSuccess, System.Action onFail = null) {
        ErrorCode errorCode = response.GetErrorCode();

        if (errorCode != ErrorCode.OK) {
            Dialog.ErrorDialog(response, delegate (ErrorCode retErrorCode) {
                if (retErrorCode == ErrorCode.ERR_UNKNOWN) {
                    ReturnTitle();
                }
            });

            if (onFail != null) {
                onFail();
            }
        } else {
            if (onSuccess != null) {
                onSuccess();
            }
        }
	}

    /// <summary>
    /// Same handling as OperateFriendResponse, typed for the list response.
    /// </summary>
    private void OperateFriendsResponse(FriendsModel response, System.Action onSuccess, System.Action onFail = null)
    {
        ErrorCode errorCode = response.GetErrorCode();

        if (errorCode != ErrorCode.OK)
        {
            Dialog.ErrorDialog(response, delegate(ErrorCode retErrorCode)
            {
                if (retErrorCode == ErrorCode.ERR_UNKNOWN)
                {
                    ReturnTitle();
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

    /// <summary>
    /// Wraps the serialized m_Friends; CreateCharacter, RemoveFriend and the empty-list checks all
    /// read the list through it.
    /// </summary>
    public FriendsModel Friends {
        get
        {
            return this.m_Friends;
        }
        set
        {
            this.m_Friends = value;
        }
    }
}
