/*
 * Drives the pub/friends panel: on load it chains four server calls, each started inside the
 * previous callback: /user/my, RequestMyExt, /chara/list and /friend/info. It fills the appeal
 * comment, invite code, character model, friend counters and new-follower badge. An error at any
 * stage calls LoadingErrorOccured and stops the chain. Button presses lead to the follow lists,
 * the invite-code search dialog, the message list behind an age check, the invitation menu, or
 * editing of the appeal comment. isConnecting is shared by search and comment update so only one
 * of those requests runs at a time. m_BackKeyLock and the cached scroller carry state between the
 * load, the open, rotation and close events.
 */
using UnityEngine;
using System.Collections;

public class Menu_Pub : EX2D_GUIController
{
	private const int inviteLimit = 5;
	
	private MyModel m_MyModel;
 	protected MyModel MyModel { get { return m_MyModel; } set { m_MyModel = value; } }
	
	// テキスト自動スクロール
	[SerializeField]
	private TextMesh appealComment;
	
	[SerializeField]
	private TextMesh inviteCode;
	
    [SerializeField]
    private PrefabLocator _followingCounterWindowLocator;
    /// <summary>
    /// Resolved through the locator on every access; this class keeps no reference of its own.
    /// </summary>
    private FriendCounterWindow followingCounterWindow { get { return _followingCounterWindowLocator.GetInstance<FriendCounterWindow>(); } }

    [SerializeField]
    private PrefabLocator _followerCounterWindowLocator;
    private FriendCounterWindow followerCounterWindow { get { return _followerCounterWindowLocator.GetInstance<FriendCounterWindow>(); } }

    [SerializeField]
    TextMesh newFollowerCountLabel;

    [SerializeField]
    GameObject newFollowerBadge;

	[SerializeField]
	private Transform characterLocator;

	[SerializeField]
	private GameObject titleBg;

    [SerializeField]
    FriendInfoModel m_InfoModel;

	[SerializeField]
	GUIClip m_GuiClip;

	CharaModels m_CharaModels;

	// UIPlayer
	UIPlayer ui_player = null;

	Dialog m_CustomCodeInputDialog;

	/// <summary>
	/// Set when the KeyboardMessage button is pressed; OnButtonPressed closes it with an empty
	/// string before it handles any button.
	/// </summary>
	Keyboard m_CurrentKeyboard = null;

	// バックキー抑止
    bool m_BackKeyLock;

	// 通信中ロック
	bool isConnecting = false;
	
	// TextMeshScrollerコンポーネント
	TextMeshScroller m_CacheScrollComment = null;

	//--------------------------------------------------------------
	// フッタ作成
	//--------------------------------------------------------------
	public void CreateFooter()
    {
		GUIManager.SetFooterKey("Pub");
		GUIManager.OpenFooter(this, ()=>OnEscape());
    }
	
	//--------------------------------------------------------------
	// 開く
	//--------------------------------------------------------------
    bool	m_Request = true;

	/// <summary>
	/// The flag is stored before opening because LoadAPIData reads it; false makes LoadAPIData stop
	/// after the footer and back-key lock, so no server call is made and earlier data stays in
	/// place.
	/// </summary>
	public void OpenPanel(bool request)
	{
		m_Request = request;
		OpenPanel("None", true);
	}

	//--------------------------------------------------------------
	// サーバーデータロード
	//--------------------------------------------------------------
	protected override void LoadAPIData()
	{
		// Footer setup and the back-key lock run even when m_Request is false.
		CreateFooter();

        // The coroutine runs on the GUIManager singleton rather than on this component.
        Singleton<GUIManager>.I.StartCoroutine(WaitKeyInput());

        if (!m_Request)
        {
            return;
        }

		// Counted once for the whole four-request chain; m_LoadSuccessCount rises only at the end
		// of the innermost /friend/info callback, so a failure at any stage leaves the two counts
		// different.
		m_ConnectCount++;
		
		HTTPRequest2.I.RequestAPI<UserMyModel>( "/user/my", (mymodel) =>
		{
			if(mymodel.IsError())
			{
				LoadingErrorOccured(mymodel);
				return;
			}
			m_MyModel = mymodel.my;
			if (m_MyModel != null)
			{
				SetAppealComment(m_MyModel.appeal);
			}

			RequestMyExt((myext) =>
			{
					if (myext.IsError())
					{
						LoadingErrorOccured(myext);
						return;
					}

					MyExtModel mye = myext.myExt;
					// GetInviteCode already prefers customInviteCode and falls back to inviteCode
					// when the custom one is null or empty.
					inviteCode.text = GetInviteCode(mye);

					if (!string.IsNullOrEmpty(mye.customInviteCode)) {
						inviteCode.text = mye.customInviteCode;
					}

					HTTPRequest2.I.RequestAPI<CharaModels>( "/chara/list", (chara_models) =>
					{
						if( chara_models.IsError())
						{
							LoadingErrorOccured(chara_models);
							return;
						}

						m_CharaModels = chara_models;


						//--
						if (ui_player == null)
						{
							GameObject obj = Resources.Load(CharacterGenerator.UIPlayerPrefabPath) as GameObject;
							GameObject uiplayer = GameObject.Instantiate(obj) as GameObject;
							obj = null;

							if (uiplayer != null)
							{
								ui_player = uiplayer.GetComponent<UIPlayer>();
								if (ui_player != null)
								{
									Transform t = ui_player.transform;
									// The instance is parented under characterLocator, placed at
									// its origin, scaled uniformly by 110 and turned 180 degrees
									// about Y.
									t.parent = characterLocator;
									t.localPosition = Vector3.zero;
									t.localScale = Vector3.one * 110f;
									t.localEulerAngles = new Vector3(0f, 180f, 0f);
								}
							}
						}

						//--

						HTTPRequest2.I.RequestAPI<FriendInfoModel>( "/friend/info", (info) =>
						{
							if( info.IsError() ) 
							{
								LoadingErrorOccured(info);
								return;
							}

							m_InfoModel = info;
							
							// フレンドカウンターウィンドウ初期化
							followingCounterWindow.SetFriendCount(m_InfoModel.followCount, m_MyModel.maxFollowCnt, FriendCounterWindow.MODE.FOLLOWING);
							// Each counter pairs a count from /friend/info with its cap from the
							// /user/my result stored earlier in the chain.
							followerCounterWindow.SetFriendCount(m_InfoModel.followerCount, m_MyModel.maxFollowerCnt, FriendCounterWindow.MODE.FOLLOWER);
							
							// 承認待ちフォロワー数を見て「New」バッジの表示・非表示を切り替え
							if(info.newFollowerCount > 0)
							{
								// Any positive count shows the badge with that number; zero or
								// below hides the badge and leaves the label's old text untouched.
								newFollowerBadge.SetActive(true);
								newFollowerCountLabel.text = info.newFollowerCount.ToString();
							}
							else
							{
								newFollowerBadge.SetActive(false);
							}

							var inviteMenu = GUIManager.GetMenu<Menu_Invitation>();
							if(inviteMenu != null)
							{
								// Only runs if a Menu_Invitation is registered; it receives the
								// remaining invite count from the same response.
								inviteMenu.LeftInviteCount = info.canInviteCount;
							}

							if(m_GuiClip != null)
							{
								// The clip is initialized again here, in OnOrientationChanged and
								// in OnOpened, so it follows every layout change.
								m_GuiClip.Init();
							}
							m_LoadSuccessCount++;
						});
					});
			});
		});
	}

	//--------------------------------------------------------------
	// 読み込み失敗
	//--------------------------------------------------------------
	protected override bool OnLoadDataFailed()
	{
	    // A failed load sends the user to the home screen instead of leaving this panel half
	    // filled.
	    ShowHome(null, false);
	    return true;
	}
	
	//--------------------------------------------------------------
	// デバイス回転通知
	//--------------------------------------------------------------
	public override void OnOrientationChanged(OrientationManager.Orientation ori)
	{
		if(m_GuiClip != null)
		{
			m_GuiClip.Init();
		}
		if (m_CacheScrollComment != null)
		{
			// The scroller is moved back to its local origin and re-initialized before scrolling
			// restarts, so after a rotation the text scrolls from its start.
			m_CacheScrollComment.transform.localPosition = Vector3.zero;
			m_CacheScrollComment.Init();
			StartAppealScroll();
		}
	
		base.OnOrientationChanged(ori);
	}
    
    //--------------------------------------------------------------
    // 開いたイベント
    //--------------------------------------------------------------
    public override void OnOpened()
	{
		base.OnOpened();
		// Relies on LoadAPIData having created ui_player and stored m_CharaModels; the leader
		// character is loaded on the GUI layer.
		ui_player.InitWithDownLoadAsset(m_CharaModels.GetLeader(), LayerMaskDef.GUI, null, null);
		
		if (m_GuiClip != null)
		{
			m_GuiClip.Init();
		}
		StartAppealScroll();
	}
	
	//--------------------------------------------------------------
	// 閉じるイベント
	//--------------------------------------------------------------
	public override void ClosePanel(string animation = "None")
	{
		//スクロール無効化
		if (m_CacheScrollComment != null)
		{
			// Disabling the component stops scrolling while the panel is closed; StartAppealScroll
			// enables it again.
			m_CacheScrollComment.enabled = false;
		}
		
		base.ClosePanel(animation);
	}
	
	//--------------------------------------------------------------
	// オープンアニメーション
	//--------------------------------------------------------------
	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	//--------------------------------------------------------------
	// 閉じるアニメーション
	//--------------------------------------------------------------
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	//--------------------------------------------------------------
	// ボタン
	//--------------------------------------------------------------
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// キーボード入力を強制的にクローズ
		if (m_CurrentKeyboard != null)
		{
			m_CurrentKeyboard.Close(string.Empty);
		}
		
		// Buttons are told apart by GameObject name; names not listed are ignored.
		switch(iButton.name)
		{
		case "ButtonFriendList":
			ClosePanel( "None");
			OpenFollowList();
			break;
		case "ButtonFollowerList":
			ClosePanel( "None");
			OpenFollowerList();
			break;
		case "ButtonSearchFriend":
			// myExt is fetched fresh on each press, so the self-search check in DialogCallBack
			// compares against the current invite code.
			RequestMyExt((userMyExtModel)=>
			{
				// Text typed into a previous code dialog is copied into the new one, so reopening
				// the search keeps the user's input.
				string inputStr = string.Empty;
				if (m_CustomCodeInputDialog != null) {
					inputStr = m_CustomCodeInputDialog.KeyboardInput.GetComponent<Keyboard>().InputText;
				}

				m_CustomCodeInputDialog = Dialog.Open("FadeIn", GameString.GetString("FRIEND_INPUT_INVITE_CODE"), EX2D_DialogType.INPUT_YESNO, (btn)=>
				{
					DialogCallBack(btn, userMyExtModel.myExt);
				});
				m_CustomCodeInputDialog.KeyboardInput.GetComponent<Keyboard>().InputText = inputStr;
			});
			break;
		case "ButtonMessage":
			// 確認画面
			RequestMyExt((userMyExtModel)=>{
				Debug.Log("userMyExtModel.myExt.isAgeAuthenticated : " + userMyExtModel.myExt.isAgeAuthenticated);
				CheckInputAge(GameString.GetString(
						Message.Common_msg.AGELIMIT_INPUT_MSG),
						userMyExtModel.myExt, ()=>{
						    OpenMessageList();
						} );
			});
			break;
		case "ButtonInvitation":
			// The invitation menu opens over this panel. The appeal comment is hidden until that
			// menu's close callback shows it again and restarts scrolling; assigning the callback
			// replaces any earlier one.
			Menu_Invitation menu = GUIManager.GetMenu<Menu_Invitation>();
			menu.OpenPanel("UpIn", true);
			menu.OnCloseCallback = ()=>
			{
				appealComment.gameObject.SetActive(true);

				StartAppealScroll();
			};
			appealComment.gameObject.SetActive(false);
			break;
		case "KeyboardMessage":
			RequestMyExt((userMyExtModel)=>{
				// The keyboard is captured before the age check so the callback opens the one that
				// was pressed.
				m_CurrentKeyboard = iButton.GetComponent<Keyboard>();
				if (m_CurrentKeyboard != null)
				{
					CheckInputAge(GameString.GetString(
							Message.Common_msg.AGELIMIT_INPUT_MSG),
							userMyExtModel.myExt, ()=>{
							    KeyboardInputMessage(m_CurrentKeyboard);
							} );
				}
			});
			break;
		}
	}
	
	//--------------------------------------------------------------
	// エスケープ
	//--------------------------------------------------------------
	public override void OnEscape()
	{
		// Escape is ignored during the single frame after a load, while WaitKeyInput holds the
		// lock.
		if(m_BackKeyLock)
		{
			return;
		}

		ShowHome(null, false);
	}
	
	//--------------------------------------------------------------
	// フレンド一覧を開く
	//--------------------------------------------------------------
    private void OpenFollowList()
	{
		var menu = GUIManager.GetMenu<Menu_FriendFollowingList>();
		// Switches to the follow list with the "bg_02" background and empty start and end
		// callbacks; the two list openers below work the same way.
		Singleton<GUIBgManager>.I.Transition(this, menu, ()=>
		{}, ()=>
		{}, "bg_02", true, true);
    }
	
	//--------------------------------------------------------------
	// フォロワー一覧を開く
	//--------------------------------------------------------------
	private void OpenFollowerList()
	{
		var menu = GUIManager.GetMenu<Menu_FriendFollowerList>();
		Singleton<GUIBgManager>.I.Transition(this, menu, ()=>
		{}, ()=>
		{}, "bg_02", true, true);
    }
	
	//--------------------------------------------------------------
	// 相互フォローのフレンド一覧を開く
	//--------------------------------------------------------------
	private void OpenMessageList()
	{
		var menu = GUIManager.GetMenu<Menu_FriendMutualList>();
		Singleton<GUIBgManager>.I.Transition(this, menu, ()=>
		{}, ()=>
		{}, "bg_02", true, true);
	}
	
	//--------------------------------------------------------------
	// ダイアログコールバック
	//--------------------------------------------------------------
	void DialogCallBack(EX2D_DialogButtonType btn, MyExtModel myExtModel)
	{
		// Only YES and OK act; any other button closes the dialog with no effect.
		switch (btn)
		{
		case EX2D_DialogButtonType.YES:
		case EX2D_DialogButtonType.OK:
			// The text is read from m_CustomCodeInputDialog, the dialog most recently opened by
			// the search button.
			string inputStr = m_CustomCodeInputDialog.InputText;

			// 紹介コードが未入力or長さが0
			if (string.IsNullOrEmpty(inputStr))
			{
				// 紹介コードが未入力
				Dialog.Open(
					"FadeIn",
					GameString.GetString("FRIEND_INPUT_EMPTY_INVITE_CODE"),
					EX2D_DialogType.OK);
			}
			// 自身検索
			else if (GetInviteCode(myExtModel).Equals(inputStr))
			{
				// Exact string match against the user's own effective code, custom code first, so
				// a user cannot search for themselves.
				Dialog.Open(
					"FadeIn",
					GameString.GetString("FRIEND_CANT_SEARCH_ONESELF"),
					EX2D_DialogType.OK
					);
			}
			else
			{
				// A second confirm while a search is in flight is dropped.
				if (isConnecting)
				{
					return;
				}
				
				GUIManager.I.DispConnecting(true, true);
				isConnecting = true;
					
				HTTPRequest2.I.RequestAPI<FriendSearchModel>("/friend/search",
					HTTP.MakePostParams2("code", inputStr),
					(friendSearch) =>
					{
						// The connecting indicator and lock are cleared before the result is
						// checked, so both the error and the success path unlock.
						GUIManager.I.DispConnecting(false, false);
						isConnecting = false;
						
						ErrorCode err = friendSearch.GetErrorCode();
						if (err != ErrorCode.SUCCESS)
						{
							// 取得失敗ダイアログ表示
							Dialog.ErrorDialog(friendSearch, (errorCode)=>
							{
								// Only ERR_UNKNOWN returns to the title screen; other errors just
								// show the error dialog.
								if (errorCode == ErrorCode.ERR_UNKNOWN)
								{
									this.ReturnTitle(null);
								}
							});
						}
						else
						{
							Menu_FriendSearch menu = GUIManager.GetMenu<Menu_FriendSearch>();
							// The search result is handed to the search menu before the transition
							// so it is there when that menu opens.
							menu.friendSearch = friendSearch;
							
							Singleton<GUIBgManager>.I.Transition(this, menu, null, null, "bg_02", true, true);
						}
				});
			}
			break;
		}
	}
	
	/// <summary>
	/// Returns an empty string for null; otherwise returns customInviteCode when it is non-empty,
	/// else inviteCode.
	/// </summary>
	public string GetInviteCode (MyExtModel myExtModel) {
		if (myExtModel == null) {
			return string.Empty;
		} else {
			return (string.IsNullOrEmpty(myExtModel.customInviteCode)) ? myExtModel.inviteCode : myExtModel.customInviteCode;
		}
	}
	
	/// <summary>
	/// Holds m_BackKeyLock for exactly one frame: the lock is set, yield return null waits a frame,
	/// then the lock clears.
	/// </summary>
	IEnumerator WaitKeyInput()
	{
	    m_BackKeyLock = true;

	    yield return null;

	    m_BackKeyLock = false;
	}

	//-------------------
	// Appeal Part
	//-------------------
	private void SetAppealComment(string comment)
	{
		// An empty or null comment shows the placeholder text from the string table instead.
		if (string.IsNullOrEmpty(comment) || comment.Length == 0)
		{
			appealComment.text = GameString.GetString(
				Message.Common_msg.PUB_APPEAL_EMPTY_TEXT );
		}
		else
		{
			appealComment.text = comment;
		}
	}

	// アピールコメントのスクロール開始
	private void StartAppealScroll()
	{
		// 招待メニューが表示中なら更新しない
		Menu_Invitation menu_Invitation = GUIManager.GetMenu<Menu_Invitation>();
		// While the invitation menu is open and enabled, scrolling is not restarted; that menu's
		// close callback restarts it.
		if (menu_Invitation.CurrentState == EX2D_GUIController.State.Opened && menu_Invitation.ControllerEnabled) {
			return;
		}
		
		// The scroller is looked up and initialized only on the first call that finds it; later
		// calls reuse the cached reference.
		if (m_CacheScrollComment == null)
		{
			m_CacheScrollComment = appealComment.GetComponent<TextMeshScroller>();
			if (m_CacheScrollComment != null)
			{
				m_CacheScrollComment.Init();
			}
		}
		
		if (m_CacheScrollComment != null)
		{
			m_CacheScrollComment.enabled = true;
			m_CacheScrollComment.CheckAndStartScroll();
		}
	}
	
	private void SendUpdateMessage(string message)
	{
		// Shares isConnecting with the invite-code search, so a comment update cannot start while
		// a search is running, and the reverse.
		if (isConnecting)
		{
			return;
		}
				
		GUIManager.I.DispConnecting(true, true);
		isConnecting = true;
		
		HTTPRequest2.I.RequestAPI<UserMyModel>("/user/updatecomment",
			HTTP.MakePostParams2(
				"comment", message
				),
			(result) =>
			{
				GUIManager.I.DispConnecting(false, false);
				isConnecting = false;
				
				ErrorCode err = result.GetErrorCode();
				if (err != ErrorCode.SUCCESS)
				{
					// エラーダイアログ表示
					Dialog.ErrorDialog(result);
				}
				else
				{
					// The label is set from the appeal the server sends back, not from the typed
					// text, and the local cache is updated with the same result.
					SetAppealComment(result.my.appeal);
					StartAppealScroll();
					Singleton<LocalCacheManager>.I.My.Update(result);
					
					Dialog.Open("FadeIn", GameString.GetString(Message.Common_msg.UPDATE_APPEAL_COMMENT),
									EX2D_DialogType.OK);
				}
			}
		);
	}
	
	protected override void OnPreClose()
	{
	}

	private void KeyboardInputMessage(Keyboard keyboard)
	{
		// A save is offered only when the keyboard reports SUCCESS and the text is non-empty and
		// differs from the current appeal.
		keyboard.Open((result, text) =>
		{
			// 確認画面で「はい」が選択されたらサーバーに送信する
			if (result == Keyboard.RESULT.SUCCESS
					&& m_MyModel.appeal != text
					&& !string.IsNullOrEmpty(text))
			{
				Dialog.Open("ScaleIn",
					GameString.GetString(Message.Common_msg.PROFILE_COMMENT_CONF),
					EX2D_DialogType.YESNO,
					(buttonType) =>
				{
					switch (buttonType)
					{
						case EX2D_DialogButtonType.YES:
						case EX2D_DialogButtonType.OK:
							SendUpdateMessage(text);
							break;
						default:
							// Declining the confirmation puts the keyboard text back to the
							// current appeal.
							keyboard.SetText(m_MyModel.appeal);
							break;
					}
				});
			}
		});

	}

	// 年齢入力チェック
	private void CheckInputAge(string limitMessage, MyExtModel myExtModel, System.Action successCallback)
	{
		// An already verified user needs is13thOver or gets the limit message. Otherwise the age
		// dialog opens; when it closes with any button, myExt is fetched again and the callback
		// runs only if the fresh data reports authentication.
		if (myExtModel.isAgeAuthenticated)
		{
			if (!myExtModel.is13thOver)
			{
				Dialog.OKDialog(limitMessage);
				return;
			}
			
			if (successCallback != null)
			{
				successCallback();
			}
		}
		else
		{
			// 年齢認証ダイアログを開く
			Dialog.AgeInputDialog(GameString.GetString(Message.Common_msg.REG_AGE_TITLE), (buttonType) =>
			{
				// 年齢判断
				RequestMyExt((updatedUserMyExtModel) =>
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
						// 年齢制限
						Dialog.OKDialog(limitMessage);
					}
				});
			});
		}
	}
	//--------------------------------------------------------------
	// お誘い成功時のコールバック
	//--------------------------------------------------------------
	public void InvitationSucceed(string value)
	{
	}
	
	//--------------------------------------------------------------
	// お誘い成功時のイベント
	//--------------------------------------------------------------
	public void InvitationOwnerSucceed(string aCountString)
	{
	}
}
