/*
 * Chat screen between the player and one friend, whose character and user id are set beforehand
 * with SetFriendInfo. LoadAPIData chains /user/my, /chara/list and /message/list, caching the
 * player's model and first character. OnLoadedData and OnOpened then build the balloon list, the
 * paging control and both head models. Sending asks for confirmation, posts, then reloads page 0,
 * and paging reloads the chosen page. isConnecting blocks the back, keyboard, send and paging
 * handlers while a post or page request is in flight, and list errors send the player to the title
 * screen or home.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_ChatRoom : EX2D_GUIController
{
	MyModel m_MyModel;
	MessageListModel m_MessageListModel;

	CharaModel cachedMyCharacter;
	CharaModel cachedFriendCharacter;

	int cachedFriendUserId;

	/// <summary>
	/// Menu type that the back button returns to; when null, back goes home.
	/// </summary>
	System.Type menuToBackType;

	[SerializeField]
	PrefabLocator _messageBalloonScrollViewLocator;
	[SerializeField]
	PrefabLocator _pagingOperatorLocator;
	[SerializeField]
	PrefabLocator _myDetailModelLocator;
	[SerializeField]
	PrefabLocator _friendDetailModelLocator;
	[SerializeField]
	EX2D_Button buttonSend;
	[SerializeField]
	EX2D_Button buttonOpenKeyboard;

	[SerializeField]
	Keyboard keyborad;
	[SerializeField]
	TextMesh initialKeyboradMessage;

	[SerializeField]
	TextMeshScroller textMeshScroller;

	[SerializeField]
	GameObject textInputRoot;

	//多重送信防止用
	bool isConnecting;

	///<summary>大天使のデータが存在しないのでフレンドID=0を入れる</summary>
	bool isAdmin
	{ 
		get { return cachedFriendUserId == 0; }
	}

	#region Views
	/// <summary>
	/// Each view is resolved through its locator on every access; the tweeners are components on
	/// the locator objects, not on the located instances.
	/// </summary>
	MessageBalloonScrollView messageBalloonScrollView
	{
		get
		{
			return _messageBalloonScrollViewLocator.GetInstance<MessageBalloonScrollView>();
		}
	}

	UIPagingOperator pagingOperator
	{
		get
		{
			return _pagingOperatorLocator.GetInstance<UIPagingOperator>();
		}
	}

	EquipmentDetailModel myDetailModel
	{
		get 
		{ 
			return _myDetailModelLocator.GetInstance<EquipmentDetailModel>();
		}
	}

	ToggleTransformTweener myDetailModelTweener
	{
		get
		{
			return _myDetailModelLocator.GetComponent<ToggleTransformTweener>();
		}
	}

	EquipmentDetailModel friendDetailModel
	{
		get
		{ 
			return _friendDetailModelLocator.GetInstance<EquipmentDetailModel>();
		}
	}

	ToggleTransformTweener friendDetailModelTweener
	{
		get
		{
			return _friendDetailModelLocator.GetComponent<ToggleTransformTweener>();
		}
	}
	#endregion

	public void SetFriendInfo(CharaModel characterModel, int friendUserId)
	{
		cachedFriendCharacter = characterModel;
		cachedFriendUserId = friendUserId;
	}

	public void SetMenuToBack(System.Type menuType)
	{
		menuToBackType = menuType;
	}

	/// ボタンの設定、キーボードのリセット、スクロールのリセットなど
	void Initialize()
	{
		// Runs at the start of every load, so button delegates, keyboard text, scroll position and
		// model tweens all start fresh.
		buttonSend.SetOnPressedDelegate(OnButtonSendPressed);
		buttonOpenKeyboard.SetOnPressedDelegate(OnButtonOpenKeyboradPressed);
		initialKeyboradMessage.gameObject.SetActive(true);
		keyborad.Clear();

		messageBalloonScrollView.ResetPosition();

		myDetailModelTweener.Init();
		friendDetailModelTweener.Init();
	}

	void ShowViews(bool withAnimation)
	{
		// Refreshes the scroll clipper for the current orientation before the messages are laid
		// out.
		OnOrientationChanged(OrientationManager.I.CurrentMode);
		//メッセージ表示

		messageBalloonScrollView.SetMessages(m_MessageListModel.messages, withAnimation);
		pagingOperator.SetPages(m_MessageListModel.page, m_MessageListModel.pages);
		pagingOperator.PageChanged += OnPageChanged;

		// The head models need the character's weapon type; the friend model is built only when a
		// friend character was set.
		myDetailModel.SetModelInfo(cachedMyCharacter, null, null, null, cachedMyCharacter.weapon.ToWeaponParameter().GetWeaponType());
		myDetailModel.StartLoad(EQUIPMENT_TYPE.HEAD, LayerMaskDef.GUI, (p) => {myDetailModelTweener.PlayTween("Show");});

		if(cachedFriendCharacter != null)
		{
			friendDetailModel.SetModelInfo(cachedFriendCharacter, null, null, null, cachedFriendCharacter.weapon.ToWeaponParameter().GetWeaponType());
			friendDetailModel.StartLoad(EQUIPMENT_TYPE.HEAD, LayerMaskDef.GUI, (p) => {friendDetailModelTweener.PlayTween("Show");});
		}
	}

	/// メッセージ一覧の取得リクエストを送る
	void RequestMessageList(int friendUserId, int page, System.Action onRequestAPIFinished = null, System.Action<ErrorCode> onRequestAPIFailed = null)
	{
		var body = new Dictionary<string, string>();
		body.Add("page", page.ToString());
		body.Add("toUserId", friendUserId.ToString());

		HTTPRequest2.I.RequestAPI<MessageListModel>("/message/list", body, (messageList) =>
			{
				// On error the previous m_MessageListModel is kept and the failure callback is
				// handed to the error dialog.
				if(messageList.IsError())
				{
					Dialog.ErrorDialog(messageList, onRequestAPIFailed);
					return;
				}

				// The cached list is replaced before the callback, so ShowViews reads the new
				// page.
				m_MessageListModel = messageList;
				//Data Set Success
				if(onRequestAPIFinished != null)
					onRequestAPIFinished();
			});
	}

	/// メッセージ投稿のリクエストを送る
	void RequestMessagePost(int friendUserId, string message, System.Action onPostMessageSucceeded, System.Action onPostMessageFailed)
	{
		var body = new Dictionary<string, string>();
		body.Add("toUserId", friendUserId.ToString());
		body.Add("message", message);

		// The indicator and isConnecting are cleared as soon as any response arrives, before the
		// error check.
		GUIManager.I.DispConnecting(true, false);
		isConnecting = true;

		// /message/postのレスポンスもMessageListModel
		HTTPRequest2.I.RequestAPI<MessageListModel>("/message/post", body, (messageList) =>
			{
				GUIManager.I.DispConnecting(false, false);
				isConnecting = false;

				if(messageList.GetErrorCode() != ErrorCode.NON_ERROR)
				{
					Dialog.ErrorDialog(messageList, (errorCode) => 
						{
							// ERR_UNKNOWN goes back to the title; other errors call
							// onPostMessageFailed.
							if(errorCode == ErrorCode.ERR_UNKNOWN)
							{
								ReturnTitle();
							}
							else if(onPostMessageFailed != null)
							{
								onPostMessageFailed();
							}
						});
					return;
				}

				if(onPostMessageSucceeded != null)
					onPostMessageSucceeded();
			});
	}

	protected override void LoadAPIData()
	{
		Initialize();
		// Counters from the base controller: connect is counted here, success when the message
		// list arrives, failure when the character list fails.
		m_ConnectCount++;
		HTTPRequest2.I.RequestAPI<UserMyModel>("/user/my", (mymodel) =>
			{
				// The whole chain stops if /user/my fails.
				if(ReturnTitleWhenErrorOccured(mymodel))
					return;

				// フレンドIDからメッセージ一覧を作る場合、ユーザーはログインしている
				// なので、getCacheDataではなくgetData mainPlayerは不要
				m_MyModel = mymodel.my;
				
				//キャラクラスを取得
				HTTPRequest2.I.RequestAPI<CharaModels>("/chara/list", (charaModel) =>
					{
						if(charaModel.IsError())
						{
							Dialog.ErrorDialog(charaModel, (errorCode) => 
								{
									switch (errorCode)
									{
										// Only ERR_UNKNOWN leaves for the title; other character
										// list errors show the dialog and count a failure.
										case ErrorCode.ERR_UNKNOWN:
										ReturnTitle();
										break;
									}
								});

							m_LoadFailedCount++;
							return;
						}

						//ディテールモデルのために、自分のキャラクタージソンを保持
						cachedMyCharacter = charaModel.charas[0];

						//メッセージリストは１つのprefab中で取る
						RequestMessageList(cachedFriendUserId, 0, () => m_LoadSuccessCount++, (errorCode) => OnRequestMessageListError(errorCode, true));
					});
			});
	}


	protected override void OnLoadedData ()
	{
		// The scroll view needs the player's id, set here once data has loaded and before OnOpened
		// shows messages.
		messageBalloonScrollView.Init(m_MyModel.id);
		messageBalloonScrollView.SetParentController(this);
	}

	public override void OnOpened ()
	{
		base.OnOpened ();

		ShowViews(true);

		textMeshScroller.Reset(false);

		// Chats with friend id 0 are read-only.
		textInputRoot.SetActive(!isAdmin);

		GUIManager.GetMenu<Menu_Face>().Open();
		GUIManager.GetMenu<Menu_Title>().Open();
		GUIManager.OpenFooter(this, OnBackButtonPressed, GoHome);
		GUIManager.SetFooterKey("ChatRoom");
	}

	public override void OnClosed ()
	{
		base.OnClosed ();
	}

	public override void OnButtonPressed (EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		}
	}

	protected override bool OnTouchBegan (Vector3 inputPosition)
	{
		return true;
	}

	protected override bool OnTouchMoved (Vector3 inputPosition, Vector3 deltaPosition)
	{
		//動き幅が小さい時は無視
		if(deltaPosition.sqrMagnitude < 5)
		{
			return false;
		}

		//スクロール処理
		messageBalloonScrollView.OnTouchMoved(inputPosition, deltaPosition);

		return base.OnTouchMoved (inputPosition, deltaPosition);
	}

	protected override bool OnTouchEnded (Vector3 inputPosition)
	{
		return true;
	}

	public override void OnEscape ()
	{
		OnBackButtonPressed();
	}

	/// OS戻るボタン、footer左ボタンを押した時
	void OnBackButtonPressed()
	{
		// Leaving is refused while a post or page request is in flight.
		if(isConnecting)
			return;
		
		if(menuToBackType == null)
		{
			GoHome();
			return;
		}

		// The target menu is looked up by the type's name string.
		var menuToBack = GUIManager.GetMenu(menuToBackType.ToString());

		GUIBgManager.I.Transition(this, menuToBack, () => {}, () => {}, "bg_02", true, true);
	}

	public override void OnOrientationChanged (OrientationManager.Orientation orientation)
	{
		messageBalloonScrollView.UpdateClipper();
		base.OnOrientationChanged (orientation);
	}

	void OnButtonOpenKeyboradPressed(EX2D_Button btn)
	{
		if(isConnecting)
			return;
		
		initialKeyboradMessage.gameObject.SetActive(false);

		keyborad.Open((KeyCode, str) =>
			{
				// An empty result brings back the placeholder; otherwise the scroller checks
				// whether the entered text needs scrolling.
				if(string.IsNullOrEmpty(str))
				{
					initialKeyboradMessage.gameObject.SetActive(true);
				}
				else
				{
					textMeshScroller.CheckAndStartScroll();
				}
			});
	}

	void OnButtonSendPressed(EX2D_Button btn)
	{
		if(isConnecting)
			return;
		
		// Empty text sends nothing; the text is captured now, before the confirmation dialog
		// opens.
		var message = keyborad.GetText();
		if(string.IsNullOrEmpty(message))
			return;

		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.FRIEND_MESSAGE_CONF), EX2D_DialogType.YESNO, (EX2D_DialogButtonType buttonType) => 
		            {
						switch (buttonType)
						{
							// YES and OK both post; any other choice keeps the keyboard text
							// unsent.
							case EX2D_DialogButtonType.YES:
							case EX2D_DialogButtonType.OK:

								RequestMessagePost(cachedFriendUserId, message, () =>
									{
										//メッセージ送信直後はtopに
										messageBalloonScrollView.ResetPosition();

										RequestMessageList(cachedFriendUserId, 0, 
											() => ShowViews(false),
											(errorCode) => OnRequestMessageListError(errorCode, false));

										//keyboradをリセット
										keyborad.Clear();
										initialKeyboradMessage.gameObject.SetActive(true);
									}, 
									() => {
									});
								break;
						}
					});
	}

	/// <summary>
	/// Busy state is cleared when the request finishes; on error the screen leaves for home or title.
	/// </summary>
	void OnPageChanged(int page)
	{
		if(isConnecting)
			return;
		
		GUIManager.I.DispConnecting(true, false);
		isConnecting = true;

		RequestMessageList(cachedFriendUserId, page, () => 
			{
				GUIManager.I.DispConnecting(false, false);
				isConnecting = false;

				//表示位置をリセットする
				messageBalloonScrollView.ResetPosition();
				ShowViews(true);
			}, (errorCode) =>
			{
				GUIManager.I.DispConnecting(false, false);
				isConnecting = false;
				OnRequestMessageListError(errorCode, false);
			});
	}

	void OnRequestMessageListError(ErrorCode errorCode, bool startFadeFromBlack)
	{
		// startFadeFromBlack is true only for the first list request in the load chain.
		if(errorCode == ErrorCode.ERR_UNKNOWN)
		{
			ReturnTitle();
		}
		else
		{
			ShowHome(null, startFadeFromBlack);
		}
	}

	void GoHome()
	{
		// Close is passed to ShowHome as its completion callback.
		ShowHome(() =>
			{
				Close();
			}, false);
	}
}
