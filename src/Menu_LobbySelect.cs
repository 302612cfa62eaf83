/*
 * Runs the multiplayer quest menu. It loads the multi-quest list, then takes the player from a
 * dungeon list to that dungeon's quests and then to a list of cooperative lobbies, where they can
 * join or create a lobby before the battle scene loads. LoadAPIData reads equipment from the local
 * cache and then requests "/quest/multilist". OpenMultiQuestView stores that result in
 * m_MultiQuest, and later lookups index it by dungeon position and quest id. m_CurrentPage records
 * the page on screen, and BackButtonLogic uses it to step back. Join and create share a lazily
 * made request token, and lack-of-action errors lead to a stamina recovery dialog that can resend
 * the request once the purchase succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;


using Message;


public class Menu_LobbySelect : EX2D_GUIController
{
	/// <summary>
	/// Names matched in OnButtonPressed. Each quest list item is given ButtonName_Quest as its
	/// GameObject name so its press reaches the quest case. The Quest and Reload names also serve
	/// as keys in pressedButtonSet.
	/// </summary>
	const string	ButtonName_Quest				= "ButtonQuest";
	const string	ButtonName_LobbySearchingReload	= "ButtonLobbySearchingWorld";
	const string	ButtonName_LobbySearchingNearing= "ButtonLobbySearchingNearing";
	const string	ButtonName_CreateLobbyFriend	= "ButtonCreateLobbyFriend";
	const string	ButtonName_CreateLobbyLocation	= "ButtonCreateLobbyLocation";
	const string	ButtonName_CreateLobbyNonLocation	= "ButtonCreateLobbyNonLocation";
	/// <summary>
	/// Quest 再生 Mode を設定します
	/// </summary>
	Menu_Quest.Mode m_CurrentMode = Menu_Quest.Mode.MULTI;

	/// <summary>
	/// Set while a "/gold/use" request is pending, so a second UseCristalForStamina call is
	/// ignored. The response handler clears it whatever the result.
	/// </summary>
	private bool	m_StaminaReqLock		= false;


	/// <summary>
	/// 画面の背景
	/// </summary>
	[SerializeField]
	private GameObject	bgMask;

	private GameObject m_CurrentHelpPlayer;
	/// <summary>
	/// クエスト画面でヘルプボタンが押されたかどうか
	/// </summary>
	private bool m_IsHelp = false;

	/// <summary>
	/// Filled from the local cache in LoadAPIData before the quest list is requested.
	/// CheckAndWarningFullOfItem compares its count with the box capacity when a quest is pressed.
	/// </summary>
	private EquipmentsModel m_EquipmentsModel;

////////////////////////////////////////////////////////////////////////////////

	public enum Page { TOP, MULTI_DUNGEONS, QUESTSELECT, HELPSELECT, CONFIRM, LOBBY_SELECT };
	/// <summary>
	/// The shown flow goes MULTI_DUNGEONS, then QUESTSELECT when a dungeon is pressed, then
	/// LOBBY_SELECT when a quest is accepted. SetTitle and BackButtonLogic branch on it, and
	/// ResetValues sets it back to MULTI_DUNGEONS.
	/// </summary>
	private Page m_CurrentPage = Page.MULTI_DUNGEONS;
	/// <summary>
	/// Page containers. m_QuestSelect holds both the dungeon list and the quest list, because
	/// OpenMultiDungeonsListView activates it for the dungeon page too. OnTouchMoved scrolls every
	/// active container.
	/// </summary>
	public GameObject m_QuestSelect;
	public GameObject m_HelpSelect;
	public GameObject m_LobbySelect;
	public GameObject m_Confirm;
	public GameObject m_BackGround;
	
	[SerializeField]
	private QuestCaption	m_QuestTitle;
	[SerializeField]
	private exSprite		m_LabelSpriteClear;

	[SerializeField]
	private QuestCaption	m_SpecialQuestTitle;
	[SerializeField]
	private QuestCaption	m_MultiQuestTitle;

	[SerializeField]
	private GameObject			m_LobbyCreatingDialog;
	/// <summary>
	/// While true, HomeButtonLogic and the lobby-page branch of BackButtonLogic return at once. It
	/// is cleared only when the hide tween completes.
	/// </summary>
	private	bool				m_IsOpenedLobbyCreatingDialog = false;	// 部屋作成ダイアログ表示フラグ

	/// <summary>
	/// Set on each quest press before the later checks. Lobby reload and nearby search pass it to
	/// GetLobbyData so they query the same quest again.
	/// </summary>
	private QuestDataModel m_CurrentSelectedQuest;

////////////////////////////////////////////////////////////////////////////////

	public TextMesh	m_QuestTitleText;
	public EX2D_ScrollView_Helper m_QuestScrollViewHelper;
	public EX2D_ScrollView_Helper m_HelpScrollViewHelper;
	public EX2D_ScrollView_Helper m_LobbyScrollViewHelper;
	public GameObject m_ListItemQuestPrefab;
	public GameObject m_ListItemHelpPrefab;
	public GameObject m_listItemLobbyPrefab;
	public GameObject m_ListItemDungeonPrefab;
	/// <summary>
	/// These lists hold the instantiated list items, which are destroyed when a page is left and in
	/// ResetValues. Dungeon items are added to m_QuestListItems by CreateMultiDungeonScrollView, so
	/// they are destroyed and animated along with quest items.
	/// </summary>
	public List<GameObject> m_DungeonListItems = new List<GameObject>();
	public List<GameObject> m_QuestListItems = new List<GameObject>();
	public List<GameObject> m_HelpListItems = new List<GameObject>();
	public List<GameObject> m_LobbyListItems = new List<GameObject>();
	/// <summary>
	/// Result of "/quest/multilist". Each dungeon item's button id is its position in dungeons, so
	/// dungeon_id is used directly as an index into this list.
	/// </summary>
	public UserMultiQuestModel m_MultiQuest;
	public UserQuestFriendModel m_QuestFriend;
	public UserLobbyListModel m_UserLobbyList;
	
	[SerializeField]
	private Transform[] m_ConfirmPlayers_Locator;
	private List<ListItemCharacterConfirm> m_ConfirmPlayers = new List<ListItemCharacterConfirm>();

	[SerializeField]
	private PrefabLocator	m_QuestListDialogLocator;
	/// <summary>
	/// Each access resolves the dialog again through the locator's GetInstance.
	/// </summary>
	private QuestListDialog m_QuestListDialog		{ get { return m_QuestListDialogLocator.GetInstance<QuestListDialog>(); } }

	/// <summary>
	/// Built up step by step: dungeon_id and dungeon_name when a dungeon is pressed, then quest_id
	/// and quest_name when a quest passes its checks. Create, apply and recovery code read these
	/// ids back through GetQuestDataModel.
	/// </summary>
	Menu_Quest.CurrentDungeonInfo m_SelectedDungeonInfo = new Menu_Quest.CurrentDungeonInfo();
	public Menu_Quest.CurrentDungeonInfo SelectedDungeonInfo
	{
		get { return this.m_SelectedDungeonInfo; }
		set { m_SelectedDungeonInfo = value; }
	} 

	public Page CurrentPage { get { return m_CurrentPage; } }

	[SerializeField]
	private PrefabLocator	_uIAdviceCharacterWindowLocator;
	private UIAdviceCharacterWindow	uIAdviceCharacterWindow { get { return _uIAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>(); } }

	/// <summary>
	/// Empty means no token is pending. GetLobbyRequestToken creates one on first use, and the
	/// create and apply response handlers clear it, so a resend before a response carries the same
	/// token.
	/// </summary>
	private string m_LobbyRequestToken = string.Empty;

	/// <summary>
	/// Names of buttons whose request is still pending; while a name is present, further presses of
	/// that button return at once. GetLobbyData's response and WaitGetLocationData remove entries,
	/// and BackButtonLogic and LoadAPIData clear the whole set.
	/// </summary>
	private HashSet<string> pressedButtonSet = new HashSet<string>();

////////////////////////////////////////////////////////////////////////////////
	
	protected override void LoadAPIData()
	{
		// A reopened screen starts with no button blocked by a request from an earlier visit.
		pressedButtonSet.Clear();

		// Location acquisition starts here, so nearby search or nearby creation often finds it
		// already COMPLETE and skips the wait.
		Singleton<GUIManager>.I.StartCoroutine(Singleton<LocationManager>.I.StartAcquiringLocation());	// 位置情報取得開始

		Resources.UnloadUnusedAssets();
		GC.Collect();

		Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);

		//リストアイテム生成
		if(m_ConfirmPlayers.Count == 0)
		{
			// The character buttons are created only the first time (Count is zero), one per
			// locator and named after it. Their button and collider are disabled, so they only
			// display.
			GameObject prefab = (Resources.Load("Prefabs/UI/CharacterSelectButton") as GameObject);
			foreach (Transform item in m_ConfirmPlayers_Locator)
			{
				GameObject characterSelectButton = (Instantiate(prefab) as GameObject);
				characterSelectButton.name = item.gameObject.name;
				Transform t = characterSelectButton.transform;
				t.parent = item;
				// The button is parented first and its local transform reset afterwards, so it
				// sits exactly on the locator.
				t.ClearLocal();
				m_ConfirmPlayers.Add(characterSelectButton.GetComponent<ListItemCharacterConfirm>());

				EX2D_Button button = characterSelectButton.GetComponent<EX2D_Button>();
				if (button != null)
				{
					button.ButtonEnable = false;
				}
				if (characterSelectButton.collider != null)
				{
					characterSelectButton.collider.enabled = false;
				}
			}
		}

		m_QuestScrollViewHelper = m_QuestListDialog.QuestListScrollViewHelper;
		// After the dialog is shown, the scroll helper's panel is pointed at this controller so
		// its scroll view reports to this menu.
		m_QuestListDialog.gameObject.SetActive(true);	// スクロールビューのセットアップをするために、一瞬表示する
		if (m_QuestListDialog != null)
		{
			m_QuestScrollViewHelper = m_QuestListDialog.QuestListScrollViewHelper;
			if (m_QuestScrollViewHelper != null)
				m_QuestScrollViewHelper.ScrollView.Panel = this;
		}
		UICharaFace charFace = m_QuestListDialog.GetComponent<UICharaFace>();
		charFace.SetIcon(UICharaFace.QUEST_CHARACTER_TYPE.QUEST_BORIS, null);

		// The inherited counters follow this load: m_ConnectCount counts it as started, and
		// m_LoadSuccessCount is raised only on a NON_ERROR response.
		m_ConnectCount++;
		// Equipment is fetched first because the quest button's box-full check needs
		// m_EquipmentsModel. The multi-quest list is requested only from inside this callback.
		Singleton<LocalCacheManager>.I.Equipments.get(equipments => 
		{
			m_EquipmentsModel = equipments;

			Singleton<HTTPRequest2>.I.RequestAPI<UserMultiQuestModel>("/quest/multilist", result => 
			{
				Singleton<GUIManager>.I.DispConnecting(false);
	
				ErrorCode errorCode = result.GetErrorCode();
				// Any error goes to LoadingErrorOccured and stops here; the list view opens only
				// on success.
				if (errorCode != ErrorCode.NON_ERROR)
				{
					LoadingErrorOccured(result);
					return;
				}

				m_LoadSuccessCount++;

				OpenMultiQuestView(result);
			});
		}, null);
	}
	
	protected override bool OnLoadDataFailed()
	{
		// On a failed load the scene setting model is cleared and the player is sent home; the
		// method then reports true.
		Singleton<SceneManager>.I.ClearSceneSettingModel();
		ShowHome(null, true);

		return true;
	}

	protected override void OnLoadedData()
	{
		Singleton<GUIManager>.I.DispLoadingTips(false);
		
		// Resets to the dungeon page: every page container and caption is hidden, the page is
		// MULTI_DUNGEONS and the battle type is MULTI.
		m_Confirm.SetActive(false);
		m_HelpSelect.SetActive(false);
		m_LobbySelect.SetActive(false);
		m_QuestSelect.SetActive(false);

		m_QuestTitle.SetActive(false);
		m_MultiQuestTitle.SetActive(false);

		SetTitle();
		SetBgMask();

		uIAdviceCharacterWindow.Init();
		uIAdviceCharacterWindow.FaceType = UICharaFace.FACE_TYPE.BORIS_NORMAL;
		
		GUIManager.SetFooterKey("MultiQuest");
		// The footer's back calls BackButtonLogic and its home calls HomeButtonLogic. ShowShop
		// replaces this footer and reopens it in the same form when the shop is escaped.
		GUIManager.OpenFooter(this, BackButtonLogic, () => HomeButtonLogic());

		m_IsHelp = false;

		bgMask.SetActive(false);

		m_CurrentPage = Page.MULTI_DUNGEONS;
		Singleton<DataTransferManager>.I.BattleType = DataTransferManager.BATTLE_TYPE.MULTI;


		// The current orientation is applied right away instead of waiting for the next change.
		OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);
	}

	public override void OnOpened()
	{
		// The lobby creation dialog is hidden each time the panel opens.
		base.OnOpened();
		Singleton<GUIManager>.I.DispLoadingTips(false);

		// ダイアログを隠しておく
		m_LobbyCreatingDialog.SetActive(false);
	}
	
	public override void ClosePanel(string animationName)
	{
		// The base close runs first, then Close, which closes the footer before the base Close.
		base.ClosePanel(animationName);
		Close(animationName);
	}

	public override void Close(string animationName)
	{
		GUIManager.CloseFooter();

		base.Close(animationName);
	}

	public override void OnClosed()
	{
		base.OnClosed();
		
		// Every created list item is destroyed when the panel closes, and the page returns to
		// MULTI_DUNGEONS.
		ResetValues();
	}

	public override void OnEscape()
	{
		//BackButton
		BackButtonLogic();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// The button id means something different in each case: the lobby owner's userId for
		// "ButtonLobby", the dungeon's list index for "ButtonMultiDungeon", and the quest id for
		// quest buttons.
		switch (iButton.GetAliasNameOrObjectName()) {
			// ロビー部屋選択で部屋が押された場合の挙動
		case "ButtonLobby":
			// Presses that arrive while the list is scrolling are dropped, so a drag does not open
			// a dialog.
			if (m_LobbyScrollViewHelper.ScrollView.IsScrolling()) return;
			SetTitle();
			SetBgMask();
			ShowLobbyApplyConfirmDialog(iButton.id);
			break;
		case "ButtonMultiDungeon":
			if (m_QuestScrollViewHelper.ScrollView.IsScrolling()) return;
			SetTitle();
			SetBgMask();
			// クエスト選択を表示する
			foreach (GameObject item in m_DungeonListItems)
			{
				Destroy(item);
			}
			m_DungeonListItems.Clear();

			// Shows the chosen dungeon's quests in the shared quest container and stores the
			// dungeon index and name. balloon_id is set to -1 and the quest fields stay unset
			// until a quest is accepted.
			m_CurrentPage = Page.QUESTSELECT;
			m_QuestSelect.SetActive(true);
			CreateMultiQuestScrollView(m_MultiQuest.dungeons[iButton.id].quests, m_MultiQuest.dungeons[iButton.id].name);
			m_SelectedDungeonInfo = new Menu_Quest.CurrentDungeonInfo();
			m_SelectedDungeonInfo.dungeon_id      = iButton.id;
			m_SelectedDungeonInfo.dungeon_name    = m_MultiQuest.dungeons[iButton.id].name;
			m_SelectedDungeonInfo.balloon_id      = -1;
			m_SelectedDungeonInfo.prev_dungeon_count = 0;
			break;
		case ButtonName_Quest:
			// Fresh user data is fetched first. Inside the callback the checks run in order
			// (scrolling, quest enabled, box full, pending press), and only a press that passes
			// all of them records the quest and moves on to the lobby list.
			RequestMy(userMyModel => {
				// 最小のタップ数で連射すると、処理が複数回行われてしまうので
				if (m_QuestScrollViewHelper.ScrollView.IsScrolling()) return;

				var quest = GetQuestDataModel(m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, iButton.id);
				m_CurrentSelectedQuest = quest;
				// A quest that is not enabled offers to open the app's market page and goes no
				// further.
				if (!quest.enableFlag)
				{
					Dialog.Open("None",
					            GameString.GetString(Message.Common_msg.QUEST_VERSION_NOT_AVAILABLE),
					            EX2D_DialogType.YESNO,
					            (ret) => {
						if (ret == EX2D_DialogButtonType.YES)
						{
							Native.LaunchMyselfMarket();
						}
					});
					return;
				}
				if (CheckAndWarningFullOfItem(userMyModel.my)) return;

				// The guard is set only after every other check has passed, and GetLobbyData's
				// response removes it.
				if (pressedButtonSet.Contains(ButtonName_Quest))
				{
					Debug.Log("Pressed!!" + "\t" + ButtonName_Quest);
					return;
				}
				pressedButtonSet.Add(ButtonName_Quest);

				m_SelectedDungeonInfo.quest_id   = iButton.id;
				m_SelectedDungeonInfo.quest_name = iButton.GetComponent<ListItemQuest>().TextQuestName.text;
				
				GoLobbySelect(quest);
			});
			break;
		case ButtonName_LobbySearchingReload:
			// Reload is blocked by its own pending entry until the search response arrives.
			if (pressedButtonSet.Contains(ButtonName_LobbySearchingReload)) return;
			pressedButtonSet.Add(ButtonName_LobbySearchingReload);

			GetLobbyData(m_CurrentSelectedQuest, SEARCHING_TYPE.NORMAL);
			break;
		case ButtonName_LobbySearchingNearing:
			// Nearby search uses the Reload key as well, so reload and nearby search block each
			// other while either is pending. Declining the permission dialog removes the key, and
			// WaitGetLocationData removes it once the location wait ends.
			if (pressedButtonSet.Contains(ButtonName_LobbySearchingReload)) return;
			pressedButtonSet.Add(ButtonName_LobbySearchingReload);
			
			Dialog.Open("ScaleIn", string.Format(GameString.GetString(Common_msg.LOBBY_LOCATION_PERMISSION)), EX2D_DialogType.YESNO, (buttonType) => {
				if (buttonType == EX2D_DialogButtonType.YES)
				{
					WaitGetLocationData(() => GetLobbyData(m_CurrentSelectedQuest, SEARCHING_TYPE.NEARING));
				}
				else
				{
					pressedButtonSet.Remove(ButtonName_LobbySearchingReload);
				}
			});
			break;
		case "ButtonCreateLobby":
			// Opens the creation dialog, whose three buttons call OnButtonLobbyCreatePressed with
			// different options.
			ShowLobbyCreatingDialog();
			break;
		case ButtonName_CreateLobbyFriend:
			OnButtonLobbyCreatePressed(withFriend: true);
			break;
		case ButtonName_CreateLobbyLocation:
			OnButtonLobbyCreatePressed(withFriend: false, isNear: true);	// 近くだけを条件としたので
			break;
		case ButtonName_CreateLobbyNonLocation:
			OnButtonLobbyCreatePressed(withFriend: false);
			break;
		case "LobbyCreateDialogButtonClose":
			HideLobbyCreatingDialog();
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Checks the quest's required action before creating. For example, required 10 with maxAction
	/// 8 shows the over-max dialog; required 10 with current 5 and max 20 opens stamina recovery,
	/// whose callback is empty, so the player must press create again; otherwise the lobby is
	/// created directly or after location consent.
	/// </summary>
	private void OnButtonLobbyCreatePressed(bool withFriend, bool isNear = false)
	{
		SetTitle();
		SetBgMask();
		
		RequestMy(userMyModel => {
			QuestDataModel quest = GetQuestDataModel(m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, m_SelectedDungeonInfo.quest_id);

			if (quest.requiredAction > userMyModel.my.maxAction)
			{
				Dialog.OKDialog(Common_msg.QUEST_OVER_MAX_ACTION);
				return;
			}
			else if (quest.requiredAction > userMyModel.my.CurrentAction)
			{
				RequestMyExt(userMyExtModel => {
					RecoverStaminaOrGuideToPurchaseGoldIfNeeded(userMyExtModel.myExt, () => {
					});
				});
			}
			else
			{
				if (withFriend)
				{
					RequstCreateLobby(true);
				}
				else
				{
					if (isNear)
					{
						// Nearby creation asks for location consent first. Friend and plain
						// creation go straight to the request.
						ConfirmPermitSendLocationData();
					}
					else
					{
						RequstCreateLobby(false);
					}
				}
			}
		});
	}
	
	private void ConfirmPermitSendLocationData()
	{
		// Only YES continues to the location wait and a NEARING creation; NO closes the dialog and
		// nothing else happens.
		Dialog.Open("ScaleIn", string.Format(GameString.GetString(Common_msg.LOBBY_LOCATION_PERMISSION)), EX2D_DialogType.YESNO, (buttonType) => {
			if (buttonType == EX2D_DialogButtonType.YES)
			{
				WaitGetLocationData(() => RequstCreateLobby(false, SEARCHING_TYPE.NEARING));
			}
		});
	}
	
	private void WaitGetLocationData(System.Action onSuccess, System.Action onFailed = null)
	{
		// Acquisition restarts unless it is already COMPLETE, and the connecting indicator covers
		// the wait.
		if (Singleton<LocationManager>.I.CurrentStatus != LocationManager.STATUS.COMPLETE)
		{
			Singleton<GUIManager>.I.StartCoroutine(Singleton<LocationManager>.I.StartAcquiringLocation());	// 位置情報取得開始
		}

		Singleton<GUIManager>.I.DispConnecting(true);
		// In the callback given to AIUtil.InvokeAfterCoroutine, together with
		// LocationManager.IsCompleted(), the indicator is hidden and the status is checked.
		// COMPLETE runs onSuccess. Any other status shows a dialog offering the location settings,
		// and onFailed then runs whichever button was chosen.
		AIUtil.InvokeAfterCoroutine(this, () => {
			Singleton<GUIManager>.I.DispConnecting(false);
			// The Reload key is released whether or not location succeeded, so both search buttons
			// can be used again.
			pressedButtonSet.Remove(ButtonName_LobbySearchingReload);
			if (Singleton<LocationManager>.I.CurrentStatus == LocationManager.STATUS.COMPLETE)
			{
				if (onSuccess != null) onSuccess();
			}
			else
			{
				Dialog.Open("ScaleIn", string.Format(GameString.GetString(Common_msg.GET_LOCATION_DATA_FAILED)), EX2D_DialogType.YESNO, (buttonType) => {
					if (buttonType == EX2D_DialogButtonType.YES)
					{
						Native.OpenLocationSetting();
					}
					if (onFailed != null) onFailed();
				});
			}
		}, Singleton<LocationManager>.I.IsCompleted());
	}

	public override void OnButtonLongPressed(EX2D_Button iButton)
	{
		ListItemCharacter itemCharacter = iButton.GetComponent<ListItemCharacter>();
		// Long presses on items without a ListItemCharacter, or without a character model, are
		// ignored.
		if (itemCharacter == null || itemCharacter.CharaModel == null) return;

		Menu_FriendDetail controller = GUIManager.GetMenu<Menu_FriendDetail>();
		if(controller != null)
		{
		}
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 aDeltaPosition)
	{
		// Each active list receives the drag. The method returns true whether or not any list was
		// active.
		if (m_QuestSelect.activeSelf)
		{
			m_QuestScrollViewHelper.ScrollView.Scroll(inputPosition, aDeltaPosition);
		}
		if (m_HelpSelect.activeSelf)
		{
			m_HelpScrollViewHelper.ScrollView.Scroll(inputPosition, aDeltaPosition);
		}
		if (m_LobbySelect.activeSelf)
		{
			m_LobbyScrollViewHelper.ScrollView.Scroll(inputPosition, aDeltaPosition);
		}
		return true;
	}


	private void CloseFaceUI()
	{
		// Closes the face menu if it exists; it is called after returning to the title on an
		// unknown gold-use error.
		Menu_Face face = GUIManager.GetMenu<Menu_Face>();
		if (face != null)
		{
			face.ClosePanel("None");
		}
	}


	public void SetTitle()
	{
		// Only the helper, confirm and lobby pages have a title. The other pages hide it, and
		// base.SetTitle runs only when a title was chosen.
		TitleText = null;

		switch(m_CurrentPage)
		{
		case Page.HELPSELECT:
			TitleText = Common_msg.TITLE_HELPER.ToString();
			break;
		case Page.CONFIRM:
			TitleText = Common_msg.TITLE_DEPLOY.ToString();
			break;
		case Page.LOBBY_SELECT:
			TitleText = Common_msg.LOBBY_TITLE.ToString();
			break;
		default:
			HideTitle();
			break;
		}

		if (!string.IsNullOrEmpty(TitleText))	base.SetTitle();
	}

	void SetBgMask()
	{
	}

	void HomeButtonLogic()
	{
		// ロビー部屋作成中は阻害する
		if (m_IsOpenedLobbyCreatingDialog) return;
		// Controller input is disabled during the move to the home menu, and ResetValues is passed
		// as the transition callback.
		ControllerEnabled = false;
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), () => ResetValues(), null, "bg_02", false, true);
	}
	
	void BackButtonLogic()
	{
		// Back cancels every pending-press guard before moving, so buttons on the page being
		// returned to are usable at once.
		pressedButtonSet.Clear();

		uIAdviceCharacterWindow.Init();

		if (m_CurrentPage == Page.QUESTSELECT)
		{
			// Going back from the quest page rebuilds the dungeon list from the stored
			// m_MultiQuest without a new request.
			OpenMultiDungeonsListView();
		}
		else if (m_CurrentPage == Page.HELPSELECT)
		{
			foreach(GameObject item in m_HelpListItems)
			{
				Destroy(item);
			}
			m_HelpListItems = new List<GameObject>();

			m_CurrentPage = Page.QUESTSELECT;

			m_HelpSelect.SetActive(false);
			m_QuestSelect.SetActive(true);

			m_QuestTitle.SetActive(false);

			foreach (GameObject item in m_QuestListItems)
			{
				// x is set to 0 before ScrollCellAnimation, which records 0 as each item's target
				// and slides it in from the right.
				Vector3 pos = item.transform.localPosition;
				pos.x = 0;
				item.transform.localPosition = pos;
			}
			ScrollCellAnimation(m_QuestListItems);
		}
		else if (m_CurrentPage == Page.CONFIRM)
		{
			ResetPlayerModels();
			m_IsHelp = false;

			m_CurrentPage = Page.HELPSELECT;
			m_Confirm.SetActive(false);
			m_HelpSelect.SetActive(true);

			m_QuestTitle.SetActive(true);

			foreach (GameObject item in m_HelpListItems)
			{
				Vector3 pos = item.transform.localPosition;
				pos.x = 0;
				item.transform.localPosition = pos;
			}
			ScrollCellAnimation(m_HelpListItems);
		}
		else if (m_CurrentPage == Page.MULTI_DUNGEONS)
		{
			// Going back from the dungeon page leaves the screen the same way as the home button.
			HomeButtonLogic();
		}
		else if (m_CurrentPage == Page.LOBBY_SELECT)
		{
			// While the creation dialog is open, back does nothing. Otherwise the lobby items are
			// destroyed and the quest list is rebuilt for the stored dungeon.
			if (m_IsOpenedLobbyCreatingDialog) return;	// 部屋作成ダイアログ表示中は防除
			foreach(GameObject item in m_LobbyListItems)
			{
				Destroy(item);
			}
			m_LobbyListItems.Clear();

			m_CurrentPage = Page.QUESTSELECT;
			m_QuestSelect.SetActive(true);
			m_LobbySelect.SetActive(false);
			CreateMultiQuestScrollView(m_MultiQuest.dungeons[m_SelectedDungeonInfo.dungeon_id].quests, m_SelectedDungeonInfo.dungeon_name);
		}

		// The title follows the new page after the branch above.
		SetTitle();
		SetBgMask();
	}

	public void ResetValues()
	{
		// Also used as the transition callback for home, opening and disassembly, so the screen
		// reopens on the dungeon page with no leftover items.
		m_CurrentPage = Page.MULTI_DUNGEONS;
		if (m_IsHelp)
		{
			m_IsHelp = false;
			ResetPlayerModels();
		}
		foreach(GameObject item1 in m_QuestListItems)
		{
			Destroy(item1);
		}
		foreach(GameObject item in m_HelpListItems)
		{
			Destroy(item);
		}
		foreach(GameObject item in m_LobbyListItems)
		{
			Destroy(item);
		}
		m_DungeonListItems.Clear();
		m_QuestListItems.Clear();
		m_HelpListItems.Clear();
		m_LobbyListItems.Clear();
		m_HelpScrollViewHelper.Clear(true);
		m_LobbyScrollViewHelper.Clear(true);
	}
	
	/// <summary>
	/// Slides cells in from the right one after another. Each cell's current local x is kept as its
	/// target, the cell is moved to x = Screen.width, and it tweens back in 0.25 s after a 0.05 s ×
	/// i delay. For example, with five cells the last starts at 0.20 s and all are in place at 0.45
	/// s.
	/// </summary>
	private void ScrollCellAnimation(List<GameObject> cells)
	{
		//tween用の目標X座標を動的に変更しているため、別途List生成
		List<float> targetPosX = new List<float>();
		foreach (GameObject cell in cells)
		{
			targetPosX.Add(cell.transform.localPosition.x);
			cell.transform.localPosition = new Vector3(Screen.width, cell.transform.localPosition.y, cell.transform.localPosition.z);
		}

		for (int i = 0; i < cells.Count; i++)
		{
			// Cells destroyed before this loop test false under Unity's object check and are
			// skipped.
			if (cells[i])
				iTween.MoveTo(cells[i], iTween.Hash(
					"position", new Vector3(targetPosX[i], cells[i].transform.localPosition.y, cells[i].transform.localPosition.z), 
					"time", 0.25f, 
					"delay", 0.05f * i, 
					"islocal", true, 
					"easetype", iTween.EaseType.easeInOutQuart)
					);
		}
	}

	public void ResetPlayerModels()
	{
	}

////////////////////////////////////////////////////////////////////////////////

	void SetCaption(bool active, string text = null)
	{
		// Both captions are hidden first so only the multi caption can show. Text is replaced only
		// when non-empty, so a null text keeps the previous caption.
		m_QuestTitle.SetActive(false);
		m_MultiQuestTitle.SetActive(false);

		m_MultiQuestTitle.SetActive(active);
		if (!string.IsNullOrEmpty(text))
		{
			m_MultiQuestTitle.Text.text = text;
		}
	}

////////////////////////////////////////////////////////////////////////////////

	void OpenMultiDungeonsListView()
	{
		// The dungeon page sets the mode back to MULTI and reuses the quest container for its
		// list.
		m_CurrentPage = Page.MULTI_DUNGEONS;
		m_CurrentMode = Menu_Quest.Mode.MULTI;
		m_QuestSelect.SetActive(true);

		CreateMultiDungeonScrollView(m_MultiQuest);
	}

	void CreateMultiDungeonScrollView(UserMultiQuestModel multi)
	{
		m_QuestScrollViewHelper.Clear(true);
		m_QuestListItems.Clear();
		SetCaption(true, GameString.GetString(Common_msg.QUEST_MULTI));
	    
	    m_QuestListDialog.SetData(null, null, GameString.GetString(Common_msg.QUEST_MULTI_DESCRIPTION), 1);

		// Each dungeon gets the button id i, its position in dungeons, which the dungeon press
		// handler uses as an index.
		for (int i = 0; i < multi.dungeons.Count; ++i)
		{
			var dungeon = multi.dungeons[i];

			ListItemDungeon listItemDungeon = (Instantiate(m_ListItemDungeonPrefab) as GameObject).GetComponent<ListItemDungeon>();
			listItemDungeon.gameObject.transform.parent = m_QuestScrollViewHelper.ScrollView.transform;
			// Dungeons without a texture use the Setup overload that takes no texture.
			if (string.IsNullOrEmpty(dungeon.texture))
			{
				listItemDungeon.Setup(dungeon.name, gameObject, "ButtonMultiDungeon", i, 1);
			}
			else
			{
				listItemDungeon.Setup(dungeon.name, dungeon.texture, gameObject, "ButtonMultiDungeon", i);
			}

			m_QuestScrollViewHelper.AddItem(listItemDungeon.gameObject, false, true);
			m_QuestListItems.Add(listItemDungeon.gameObject);

			EX2D_Button button = listItemDungeon.GetComponent<EX2D_Button>();
			if (button)
			{
				button.SetScaleSetting(button.transform.localScale, button.PressedScale);
			}
		}

		// Content size and scroll position are reset after all items are added, so the slide-in
		// animation uses their final positions.
		m_QuestScrollViewHelper.UpdateScrollContentSize();
		m_QuestScrollViewHelper.ScrollView.ResetScrollPos();
		ScrollCellAnimation(m_QuestListItems);
	}
	
	void OpenMultiQuestView(UserMultiQuestModel multi_quest_model)
	{
		// The background changes without a fade and then fades in. m_MultiQuest is assigned and
		// the dungeon list is built only when the fade-in finishes.
		Singleton<GUIBgManager>.I.ChangeBGWithNoFade("BG_Colosseum", () => {
			Singleton<GUIBgManager>.I.FadeIn(() => {
				m_MultiQuestTitle.SetActive(true);
				m_MultiQuestTitle.Text.text = GameString.GetString(Common_msg.QUEST_MULTI);

				m_MultiQuest = multi_quest_model;

				foreach(var item in m_DungeonListItems) {
					Destroy(item);
				}

				OpenMultiDungeonsListView();
			});
		});
	}

	void ShowLobbyApplyConfirmDialog(int targetUserId)
	{
		// targetUserId is the owner's userId taken from the lobby button, and the owner's name is
		// formatted into the confirmation. YES sends the apply request.
		UserLobby userLobby = getUserLobby(targetUserId);
		Dialog.Open("ScaleIn", string.Format(GameString.GetString(Common_msg.LOBBY_APPLY), userLobby.ownerUser.name), EX2D_DialogType.YESNO, (buttonType) => {
			if (buttonType == EX2D_DialogButtonType.YES)
			{
				PostApplyToUserLobby(targetUserId);
			}
		});
	}

	UserLobby getUserLobby(int targetUserId)
	{
		// Linear search that returns the first lobby whose owner userId matches, or null when none
		// does.
		for (int i = 0; i < m_UserLobbyList.lobbies.Count(); i++)
		{
			UserLobby userLobby = m_UserLobbyList.lobbies[i];
			if (userLobby.userId == targetUserId)
			{
				return userLobby;
			}
		}
		return null;
	}

	private void PostApplyToUserLobby(int targetUserId)
	{
		Singleton<GUIManager>.I.DispConnecting(true);

		// Sends the owner id, the shared lobby token and the device id from Native.GetUUID. The
		// token is cleared on every response, so a later apply gets a new one.
		Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyApplyModel>("/coop/apply",
		                              HTTP.MakePostParams2(
			                              "targetUserId", targetUserId.ToString(),
			                              "token"        , GetLobbyRequestToken(),
			                              "tid"          , Native.GetUUID()
			),
		                              result => {
			Singleton<GUIManager>.I.DispConnecting(false);
			ClearLobbyRequestToken();

			switch(result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				// The joined lobby from the response is handed to the battle scene.
				LoadCoopBattleScene(result.userLobby);
				break;
			case ErrorCode.ERR_QUEST_LACK_ACTION:		// クエストに挑戦するために必要なアクションが足りません
			case ErrorCode.ERR_COOP_CHECK_LACK_ACTION:	// 協力バトルの挑戦を許可することを判定するにあたり、アクションが足りない
				// Lack of action: if the quest needs more than maxAction, an OK dialog reloads the
				// lobby list for the quest. Otherwise the recovery dialog runs, and a successful
				// purchase sends the same apply again.
				RequestMy(userMyModel => {
					var quest = GetQuestDataModel(m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, m_SelectedDungeonInfo.quest_id);
					if (quest.requiredAction > userMyModel.my.maxAction)
					{
						Dialog.OKDialog(Common_msg.QUEST_OVER_MAX_ACTION, () => GoLobbySelect(quest));
						return;
					}

					RequestMyExt(userMyExtModel => {
						RecoverStaminaOrGuideToPurchaseGoldIfNeeded(userMyExtModel.myExt, () => {
							PostApplyToUserLobby(targetUserId);
						});
					});
				});
				break;
			
			default:
				Dialog.ErrorDialog(result, (errorCode) => {
					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						// Only ERR_UNKNOWN leads back to the opening menu; other errors just show
						// the error dialog.
						Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>(), ResetValues, null);
					}
				});
				break;
			}
		});
	}

	void CreateMultiQuestScrollView(List<QuestDataModel> quests, String dungeonName)
	{
		m_QuestScrollViewHelper.Clear(true);
		m_QuestListItems.Clear();
	    
	    m_QuestListDialog.SetData(null, dungeonName, GameString.GetString(Common_msg.QUEST_MULTI_SELECT_DIFFICULTY), 1);
	    
		// Each item is named ButtonName_Quest so OnButtonPressed routes it to the quest case. Its
		// button id is the quest's id, not its position, and GetQuestDataModel searches by that
		// id.
		for (int i = 0; i < quests.Count; ++i)
		{
			var item = Instantiate(m_ListItemQuestPrefab) as GameObject;
			item.gameObject.name = ButtonName_Quest;
			item.GetComponent<EX2D_Button>().CallBackClass = gameObject;
			item.GetComponent<EX2D_Button>().id            = quests[i].id;
			item.transform.parent = m_QuestScrollViewHelper.ScrollView.transform;	// UIScrollViewでは、子要素がスクロールビューになっている必要があるので、ScrollViewをアタッチする
		    item.GetComponent<ListItemQuest>().SetData(Menu_Quest.Mode.MULTI, quests[i], string.Empty);
		    
			m_QuestScrollViewHelper.AddItem(item, false, true);
			m_QuestListItems.Add(item);

			EX2D_Button button = item.GetComponent<EX2D_Button>();
			if (button)
			{
				button.SetScaleSetting(button.transform.localScale, button.PressedScale);
			}
		}

		m_QuestScrollViewHelper.UpdateScrollContentSize();
		m_QuestScrollViewHelper.ScrollView.ResetScrollPos();
		ScrollCellAnimation(m_QuestListItems);
	}

////////////////////////////////////////////////////////////////////////////////
	
	void CreateLobbyScrollView()
	{
		// A missing list or missing lobbies returns before the helper is cleared, so the previous
		// items stay.
		if (m_UserLobbyList == null || m_UserLobbyList.lobbies == null) return;

		List<UserLobby> lobby = m_UserLobbyList.lobbies;
		m_LobbyScrollViewHelper.Clear(true);
		m_LobbyListItems.Clear();
		m_LobbyScrollViewHelper.Clear(true);
		
		for (int i = 0; i < lobby.Count; ++i)
		{
			UserLobby userLobby = lobby[i];
			var item = Instantiate(m_listItemLobbyPrefab) as GameObject;
			item.gameObject.name = "ButtonLobby";
			// Presses on room items are routed to this controller.
			item.GetComponent<EX2D_Button>().CallBackClass = gameObject;
			// The button id is the owner's userId, which ShowLobbyApplyConfirmDialog uses to find
			// the lobby again.
			item.GetComponent<EX2D_Button>().id            = lobby[i].userId;
			item.transform.parent = m_LobbyScrollViewHelper.ScrollView.transform;	// UIScrollViewでは、子要素がスクロールビューになっている必要があるので、ScrollViewをアタッチする
			var listItemLobby = item.GetComponent<ListItemLobby>();
			listItemLobby.SetData(lobby[i], this, LayerMaskDef.GUIClip);
		
			m_LobbyScrollViewHelper.AddItem(item, true, true);
			m_LobbyListItems.Add(item);
			// Lobbies the server marks as near show their IconNear child.
			if (userLobby.isNear)
			{
				GameObject iconNear = item.transform.FindChild("IconNear").gameObject;
				iconNear.SetActive(true);
			}
		}
		// Layout is recomputed after all items are added: content size, start position, item
		// positions, scroll position, then clipping, before the slide-in.
		m_LobbyScrollViewHelper.UpdateScrollContentSize();
		m_LobbyScrollViewHelper.UpdateStartPosition();
		m_LobbyScrollViewHelper.RepositionItems();
		m_LobbyScrollViewHelper.ScrollView.ResetScrollPos();
		m_LobbyScrollViewHelper.UpdateClipper(true);
		ScrollCellAnimation(m_LobbyListItems);
	}

	void ShowDialogForConfirmCreateLobby()
	{
		Dialog.Open("None",
		            GameString.GetString(Common_msg.COOP_LOBBY_CREATE_CONFIRM),
		            EX2D_DialogType.YESNO,
		            delegate(EX2D_DialogButtonType buttonType) {
			// YES creates a lobby with friends and NO creates one without them; both answers send
			// the request.
			bool   withFriend = false;
			if (buttonType == EX2D_DialogButtonType.YES) withFriend = true;
			RequstCreateLobby(withFriend);
			}
		);
	}

    /// <summary>
    /// NORMAL sends plain requests; NEARING adds location data and uses the nearby endpoint or
    /// flag.
    /// </summary>
    private enum SEARCHING_TYPE
    {
        NORMAL,
        NEARING,
    }

    private void RequstCreateLobby(bool withFriend, SEARCHING_TYPE searchingType = SEARCHING_TYPE.NORMAL)
    {
		// Controller input stays off until the response arrives.
		ControllerEnabled = false;

		Dictionary<string, string> postParams;
        // A nearby lobby adds latitude, longitude, the location hash and near=1 to the common
        // fields. wf is "1" for a friends lobby and "0" otherwise.
        if (searchingType == SEARCHING_TYPE.NEARING)
        {
            postParams = HTTP.MakePostParams2(
                "questId"   , m_SelectedDungeonInfo.quest_id.ToString(),
                "token"     , GetLobbyRequestToken(),
                "wf"        , withFriend ? "1" : "0",
                "lat"       , Singleton<LocationManager>.I.Latitude.ToString(),
                "lon"       , Singleton<LocationManager>.I.Longitude.ToString(),
                "hash"      , Singleton<LocationManager>.I.GenerateLocationDataHash(),
                "near"      , "1",
                "tid"       , Native.GetUUID()
			);
        }
        else
        {
            postParams = HTTP.MakePostParams2(
                "questId"   , m_SelectedDungeonInfo.quest_id.ToString(),
                "token"     , GetLobbyRequestToken(),
                "wf"        , withFriend ? "1" : "0",
                "tid"       , Native.GetUUID()
            );
        }

		Singleton<GUIManager>.I.DispConnecting(true);

        Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyModel>("/coop/create",
                                                             postParams,
                                                             result => {
			// On every response the token is cleared and input re-enabled before the result is
			// examined.
			ClearLobbyRequestToken();
			ControllerEnabled = true;
				Singleton<GUIManager>.I.DispConnecting(false);

				switch(result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				LoadCoopBattleScene(result.userLobby);
				break;
			case ErrorCode.ERR_QUEST_LACK_ACTION:		// クエストに挑戦するために必要なアクションが足りません
			case ErrorCode.ERR_COOP_CHECK_LACK_ACTION:	// 協力バトルの挑戦を許可することを判定するにあたり、アクションが足りない
				// Lack of action retries with the same withFriend and searchingType after a
				// successful purchase. Quests that need more than maxAction only get the over-max
				// dialog.
				RequestMy(userMyModel => {
					var quest = GetQuestDataModel(m_CurrentMode, m_SelectedDungeonInfo.dungeon_id, m_SelectedDungeonInfo.balloon_id, m_SelectedDungeonInfo.quest_id);
					if (quest.requiredAction > userMyModel.my.maxAction)
					{
						Dialog.OKDialog(Common_msg.QUEST_OVER_MAX_ACTION);
						return;
					}

					RequestMyExt(userMyExtModel => {
						RecoverStaminaOrGuideToPurchaseGoldIfNeeded(userMyExtModel.myExt, () => {
							RequstCreateLobby(withFriend, searchingType);
						});
					});
				});
				break;
			
			case ErrorCode.ERR_COOP_CREATE_WITH_FRIEND_NOT_LATEST_VERSION:	// クライアント側のバージョンが古い
				// The server reported the client as outdated; YES opens the app's market page.
				Dialog.Open("NONE",
				            result.GetErrorMessage(),
				            EX2D_DialogType.YESNO,
				            (buttonType) => { if (buttonType == EX2D_DialogButtonType.YES) Native.LaunchMyselfMarket(); });
				break;
			default:
				Dialog.ErrorDialog(result, (errorCode) => {
					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>(), ResetValues, null);
					}
				});
				break;
			}
			});
		}


	bool CheckAndWarningFullOfItem(MyModel myModel)
	{
		// The box counts as full when boxCount is at or below the count from WithoutPlainCount.
		// For example, 100 slots with 100 counted items opens the dialog. Returning true tells the
		// quest handler to stop.
		if (myModel.boxCount <= m_EquipmentsModel.WithoutPlainCount())
		{
			Menu_BoxFullDialog boxFullDialog = GUIManager.GetMenu<Menu_BoxFullDialog>();
			boxFullDialog.SetDelegates(
				() => {
					boxFullDialog.Reset();
					boxFullDialog.ClosePanel("None");

					Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_DisintMulti>(), ResetValues, null, "bg_party", false, true);
				},
				() => {
					boxFullDialog.Reset();
					boxFullDialog.ClosePanel("None");
				},
				() => {
					boxFullDialog.Reset();
					boxFullDialog.ClosePanel("None");
				});
			boxFullDialog.bgMaskColliderLayer = LayerMaskDef.GUIClip;
			boxFullDialog.SetParentGUIController(this);
			boxFullDialog.OpenPanel("ScaleIn", true);
			
			return true;
		}

		return false;
	}

	void RecoverStaminaOrGuideToPurchaseGoldIfNeeded(MyExtModel myExtModel, System.Action onPurchased, System.Action onLack = null)
	{
		// The confirmation shows the recovery cost RECOVER_GOLD_NUM. On YES, enough gold starts
		// the purchase; too little gold offers the shop instead. NO does nothing.
		string msg = string.Format(GameString.GetString(Common_msg.CONFIRM_COSMO_REFRESH), MyExtModel.RECOVER_GOLD_NUM);

		Dialog.Open("None", msg, EX2D_DialogType.YESNO, (buttonType) => {
			if (buttonType == EX2D_DialogButtonType.YES)
			{
				if (myExtModel.gold >= MyExtModel.RECOVER_GOLD_NUM)
				{
					UseCristalForStamina(onPurchased);
				}
				else
				{
					string msg2 = GameString.GetString(Common_msg.QUEST_RECOVER_ACTION);
					Dialog.Open("FadeIn", msg2, EX2D_DialogType.YESNO, (button) => {
						if (button == EX2D_DialogButtonType.YES)
						{
							ShowShop();
						}
					});
				}
			}
		});
	}

	public void UseCristalForStamina(System.Action onPurchased)
	{
		// Multi Request
		if (m_StaminaReqLock)
		{
			Debug.LogError("Multi Request. Operation was Igonored");
			return;
		}

		// The lock is taken before the request and released first thing in the response handler.
		m_StaminaReqLock = true;

		Singleton<GUIManager>.I.DispConnecting(true, true, LayerMaskDef.GUIClip);

		// The token is cached under "/gold/useaction" and cleared from that cache when the
		// response arrives, whatever the result.
		Dictionary<string, string> postParams = HTTP.MakePostParams2(
			"type"		,	"action",
			"token"		,	Singleton<LoginManager>.I.GenerateCachedToken("/gold/useaction")
			);

		Singleton<HTTPRequest2>.I.RequestAPI<GoldUseModel>(
			"/gold/use",
			postParams,
			result => {

				m_StaminaReqLock = false;

				Singleton<GUIManager>.I.DispConnecting(false);
				Singleton<LoginManager>.I.ClearCachedToken("/gold/useaction");

				ErrorCode errorCode = result.GetErrorCode();

				switch (errorCode)
				{
					// On success both local caches are refreshed from the response before
					// onPurchased runs, so a retried request and later checks see the restored
					// action.
					case ErrorCode.NON_ERROR:
						// Local Cache
						Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(result.my));
						Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(result.myext));

						Dialog.Open("None", GameString.GetString(Message.Common_msg.RESULT_LVUP_CHARGE), EX2D_DialogType.OK, (buttonType) => {
							if (onPurchased != null) onPurchased();
						});
						break;

						default:
						Dialog.ErrorDialog(result, (errorCode2) => {
							if (errorCode2 == ErrorCode.ERR_UNKNOWN)
							{
								// An unknown error returns to the title and then closes the face
								// menu.
								ReturnTitle(() => CloseFaceUI());
							}
						});
						break;
				}
			});
	}


	QuestDataModel GetQuestDataModel(Menu_Quest.Mode mode, int dungeonId, int balloonId, int questId)
	{
		// Indexes dungeons by list position, then returns the first quest whose id equals questId,
		// or null when none matches.
		var quests = m_MultiQuest.dungeons[dungeonId].quests;
		
		var quest_model = quests.Where(q => q.id ==  questId).FirstOrDefault();
		
		return quest_model;
	}

////////////////////////////////////////////////////////////////////////////////

	void GoLobbySelect(QuestDataModel quest)
	{
		Singleton<GUIManager>.I.DispConnecting(true);

		// The page is switched before the request so the lobby title shows. The list containers
		// swap only when the response arrives.
		m_CurrentPage = Page.LOBBY_SELECT;

		SetTitle();
		SetBgMask();

		GetLobbyData(quest);

		Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click);
	}

	void GetLobbyData(QuestDataModel quest, SEARCHING_TYPE searchingType = SEARCHING_TYPE.NORMAL)
	{
		// The lobby list is emptied before each search so old rooms do not stay visible during the
		// request.
		m_LobbyScrollViewHelper.Clear(true);
		// Shared by the success and not-found branches. It stores the list, swaps the quest
		// container for the lobby container and builds the view.
		Action<UserLobbyListModel> CreateLobbyList = (lobby_list_model) => {
			m_UserLobbyList = lobby_list_model;
			m_QuestSelect.SetActive(false);
			m_LobbySelect.SetActive(true);
			CreateLobbyScrollView();
		};

        string url = "/coop/search";
        Dictionary<string, string> postParams;

        // A nearby search posts type 0 plus location to "/coop/searchnear"; a normal search posts
        // type 1 to "/coop/search". The quest id is appended to either path, so quest 42 with a
        // normal search calls "/coop/search/questId/42".
        if (searchingType == SEARCHING_TYPE.NEARING)
        {
            // 近くの部屋検索
            postParams = HTTP.MakePostParams2(
                "type", 0.ToString(),
                "lat", Singleton<LocationManager>.I.Latitude.ToString(),
                "lon", Singleton<LocationManager>.I.Longitude.ToString(),
                "hash", Singleton<LocationManager>.I.GenerateLocationDataHash()
            );
            url = "/coop/searchnear";
        }
        else
        {
            postParams = HTTP.MakePostParams2(
                "type", 1.ToString()
            );
        }
        
		Singleton<GUIManager>.I.DispConnecting(true);

        Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyListModel>(url + "/questId/" + quest.id,
                                                                 postParams,
                                                                 result => {
			Singleton<GUIManager>.I.DispConnecting(false);
			// Both guard keys are released on every response, whatever the error code.
			pressedButtonSet.Remove(ButtonName_Quest);
			pressedButtonSet.Remove(ButtonName_LobbySearchingReload);
				
			switch(result.GetErrorCode())
			{
			case ErrorCode.NON_ERROR:
				// 通常ケース
				CreateLobbyList(result);

				// 該当無し的なメッセージ表示。
				if (result.lobbies == null || result.lobbies.Count <= 0)
				{
					Dialog.Open("None",
					            GameString.GetString(Common_msg.LOBBY_NOT_FOUND),
					            EX2D_DialogType.OK,
					            (ret) => {
					})
					;
					uIAdviceCharacterWindow.SetText(GameString.GetString(Common_msg.COOP_NO_LOBBY));
					uIAdviceCharacterWindow.Show();
				}
				else
				{
					uIAdviceCharacterWindow.Init();
				}
				
				break;

			// The list from the response is still shown, and the advice message appears before the
			// error dialog.
			case ErrorCode.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:		// ロビーが見つからなかった時も、候補表示したままダイアログ出すようにしました
				CreateLobbyList(result);
				
				uIAdviceCharacterWindow.SetText(GameString.GetString(Common_msg.COOP_NO_LOBBY));
				uIAdviceCharacterWindow.Show();
				Dialog.ErrorDialog(result, (errorCode) => {
				});
				break;

			default:
				Dialog.ErrorDialog(result, (errorCode) => {
					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						ReturnTitle();
					}
				});
				break;
			}
		});
	}

	public void LoadCoopBattleScene(UserLobby userLobby)
	{
		// The battle type and joined lobby are stored in DataTransferManager for the battle scene
		// before the transition.
		Singleton<DataTransferManager>.I.BattleType = DataTransferManager.BATTLE_TYPE.MULTI;
		Singleton<DataTransferManager>.I.LobbyModel = userLobby;
		ToChangeBattleScene();
	}
	
	void ToChangeBattleScene()
	{
		// After the fade-out, the panel is closed (which resets values through OnClosed), the UI
		// music is unloaded and the battle scene is loaded.
		Singleton<GUIBgManager>.I.FadeOut(() => {
			ClosePanel("None");
			Singleton<Sounds>.I.UnloadUIBGM();
			Singleton<SceneManager>.I.Load(SceneManager.Scene.Battle);
		});
	}

	/// <summary>
	/// ショップへ移動する処理
	/// </summary>
	public override void ShowShop(System.Action complete_fade_out = null)
	{
		// The shop opens over this screen and takes over the footer, and the quest dialog is
		// hidden. Escaping the shop restores this screen's footer and rebuilds the quest list for
		// the stored dungeon.
		Menu_Shop menuShop = GUIManager.GetMenu<Menu_Shop>();
		menuShop.EnableBackground(true);
		menuShop.OpenPanel("None", true);
		
		GUIManager.CloseFooter();
		GUIManager.OpenFooter(menuShop, LayerMaskDef.GUIOverClip, () => menuShop.OnEscape(), null);
		
		// 挙動は同様
		menuShop.EscapeEvent = () => {
			menuShop.ClosePanel("None");
			
			HideTitle();
			GUIManager.CloseFooter();
			GUIManager.OpenFooter(this, BackButtonLogic, () => HomeButtonLogic());
			
			m_QuestListDialog.gameObject.SetActive(true);
			CreateMultiQuestScrollView(m_MultiQuest.dungeons[m_SelectedDungeonInfo.dungeon_id].quests, m_SelectedDungeonInfo.dungeon_name);
		};
		
		m_QuestListDialog.gameObject.SetActive(false);
	}

////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// トークンを作成し、未作成時のみ保存する
    /// </summary>
	/// <returns></returns>
    private string GetLobbyRequestToken()
    {
        // Two calls before a response return the same token. After ClearLobbyRequestToken, the
        // next call generates a new one.
        if (m_LobbyRequestToken == string.Empty)
        {
            m_LobbyRequestToken = Singleton<LoginManager>.I.GenerateToken();
        }

        return m_LobbyRequestToken;
    }

    /// <summary>
    /// トークンをクリアする
    /// </summary>
    private void ClearLobbyRequestToken()
    {
        m_LobbyRequestToken = string.Empty;
    }

    public void ShowLobbyCreatingDialog()
    {
        // ダイアログ表示
        m_LobbyCreatingDialog.SetActive(true);
        // The flag is set as soon as the dialog appears, so back and home are blocked during the
        // grow animation.
        m_IsOpenedLobbyCreatingDialog = true;

        // The current scale is read before zeroing and used as the tween target, growing from 0 to
        // it in 0.3 s.
        var normalScale = m_LobbyCreatingDialog.transform.localScale;
        m_LobbyCreatingDialog.transform.localScale = new Vector3(0, 0, 0);
        // ゆっくりサイズ戻る
        iTween.ScaleTo(m_LobbyCreatingDialog,
                       iTween.Hash("scale", normalScale,
                                   "islocal", true,
                                   "easetype", iTween.EaseType.easeInOutQuart,
                                   "time", 0.3f));
    }

    public void HideLobbyCreatingDialog()
    {
        // Shrinks to zero in 0.2 s. The dialog is deactivated and the flag cleared only when the
        // tween completes, so back and home stay blocked until then.
        iTween.ScaleTo(m_LobbyCreatingDialog,
            iTween.Hash("scale",    new Vector3(0, 0, 0),
                        "islocal",  true,
                        "easetype", iTween.EaseType.easeInOutQuart,
                        "time",     0.2f,
                        "oncomplete", (Action)(()=> {
							                   m_LobbyCreatingDialog.SetActive(false);
							                   m_IsOpenedLobbyCreatingDialog = false;
						               })
            )
        );
    }
}
