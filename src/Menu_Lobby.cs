/*
 * Runs a two-player co-op lobby screen. After the base controller's load step fetches the lobby
 * and both sides' character lists, the screen shows a selection window for the local player and
 * one for the partner. The local player picks a main and a sub character from three, each change
 * is relayed over the web socket, and the battle request starts once both sides have confirmed.
 * Server calls go through HTTPRequest2; their callbacks either refresh cached lobby state or open
 * an error dialog that leaves the scene. Which cached list is "player" or "partner" follows
 * CoopManager's host flag, and which window instance is used follows the current orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

public class Menu_Lobby : EX2D_GUIController
{
	[SerializeField] private GameObject m_Background;
	[SerializeField] private Material m_BlankMaterial;
	[SerializeField] private EX2D_Button m_ButtonReady;
	[SerializeField] private EX2D_Button m_ButtonCancel;
	[SerializeField] private PrefabLocator _playerRegularSelectWindowLocatorPortrait;
	[SerializeField] private PrefabLocator _playerRegularSelectWindowLocatorLandscape;
	[SerializeField] private PrefabLocator _partnerRegularSelectWindowLocatorPortrait;
	[SerializeField] private PrefabLocator _partnerRegularSelectWindowLocatorLandscape;
	[SerializeField] private UIPlayer uiPlayer;
	/// <summary>
	/// Six clones of uiPlayer, created on first use by GetUIPlayers: slots 0–2 show the local
	/// player's characters and slots 3–5 show the partner's.
	/// </summary>
	private UIPlayer[] uiPlayers;
	[SerializeField] private GameObject textSelectCharacters;
	[SerializeField] private ToggleTransformTweener waitingPartnerWindowTween;
	[SerializeField] private ToggleTransformTweener snsInvitationWindowTween;
	[SerializeField] private EX2D_Button buttonInvitationLine;
	[SerializeField] private EX2D_Button buttonInvitationFacebook;
	[SerializeField] private EX2D_Button buttonInvitationTwitter;
	[SerializeField] private EX2D_Button buttonInvitationGooglePlus;
	[SerializeField] private EX2D_Button buttonInvitationMail;

	private List<CharaModel> m_HostCharaModels;
	private List<CharaModel> m_GuestCharaModels;
	private UserLobby m_UserLobby;
	/// <summary>
	/// One entry per character slot (three in all), each NON_SELECT, MAIN or SUB;
	/// OnCharacterButtonPressed keeps the player list to at most one MAIN and one SUB.
	/// </summary>
	private List<LOBBY_CHARACTER_SELECT_STATUS> m_PlayerCharacterSelectionStatuses;
	private List<LOBBY_CHARACTER_SELECT_STATUS> m_PartnerCharacterSelectionStatuses;
	private bool m_PlayerReady;
	private bool m_PartnerReady;
	/// <summary>
	/// An empty string means no token has been made yet; GetMultiBattleToken fills it on first use
	/// and then returns the same value.
	/// </summary>
	private string m_MultiBattleToken = string.Empty;
	private GameObject blackBg;
	[SerializeField] private ThumbnailCreator thumbnailCreatorPrefab;
	private ThumbnailCreator _thumbnailCreatorInstance;

	private bool m_SnsInvitationMode;
	/// <summary>
	/// Seconds without input (while not yet confirmed) before OnTimeout runs.
	/// </summary>
	private const float timeoutSeconds = 180f;
	private float elapsedSeconds;
	/// <summary>
	/// Set when OnTimeout fires so it runs only once; nothing in this class clears it.
	/// </summary>
	private bool timeoutFlag;

	/// <summary>
	/// Keyed by UIPlayer; true once that model's download callback has run. A missing or false
	/// entry makes UpdateCharacterWindow start the load again.
	/// </summary>
	private Dictionary<UIPlayer, bool> assetLoadCompletionDictionary;
	private bool goingToBattle;

	private void Awake()
	{
		// Each button posts through a different SNSPostBase subtype; the pressed button argument
		// is ignored.
		buttonInvitationLine.SetOnPressedDelegate((EX2D_Button btn) => { OnButtonInvitePressed<SNS.Line>(); });
		buttonInvitationFacebook.SetOnPressedDelegate((EX2D_Button btn) => { OnButtonInvitePressed<SNS.Facebook>(); });
		buttonInvitationTwitter.SetOnPressedDelegate((EX2D_Button btn) => { OnButtonInvitePressed<SNS.Twitter>(); });
		buttonInvitationGooglePlus.SetOnPressedDelegate((EX2D_Button btn) => { OnButtonInvitePressed<SNS.GooglePlus>(); });
		buttonInvitationMail.SetOnPressedDelegate((EX2D_Button btn) => { OnButtonInvitePressed<SNS.Mail>(); });
	}

	/// <summary>
	/// Both portrait and landscape windows are initialised because the orientation can change
	/// later. Only the player windows get a tap handler; the partner windows get null. Ready stays
	/// disabled and grey until two characters are chosen. The MaskedObject added to the dialog here
	/// is destroyed again in ExitScene.
	/// </summary>
	private void Initialize()
	{
		m_PlayerCharacterSelectionStatuses = NonSelectedStatusList();
		m_PartnerCharacterSelectionStatuses = NonSelectedStatusList();
		_playerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>().Init(OnCharacterButtonPressed);
		_playerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>().Init(OnCharacterButtonPressed);
		_partnerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>().Init(null);
		_partnerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>().Init(null);
		waitingPartnerWindowTween.Init();
		snsInvitationWindowTween.Init();
		textSelectCharacters.SetActive(false);
		m_ButtonReady.Enable(false);
		m_ButtonReady.SetGrayScale(true);
		m_ButtonCancel.Enable(true);
		Menu_ActionDialog menu = GUIManager.GetMenu<Menu_ActionDialog>();
		menu.gameObject.AddComponent<MaskedObject>();
		goingToBattle = false;
		// A fresh dictionary, so no load flags survive from an earlier open.
		assetLoadCompletionDictionary = new Dictionary<UIPlayer, bool>();
	}

	private void UpdateViews(bool withSlideInAnimation, bool withWindowPopupAnimation)
	{
		UpdateViewsImpl(withSlideInAnimation, withWindowPopupAnimation);
	}

	/// <summary>
	/// The player window is drawn only when its list has entries. The partner side shows the
	/// partner window if the partner has characters; otherwise it shows the invitation window in
	/// SNS mode, or the waiting window. The other overlay is forced to "Initial" so only one
	/// overlay shows. PlayTween animates; Set jumps straight to the state.
	/// </summary>
	private void UpdateViewsImpl(bool withSlideInAnimation, bool withWindowPopupAnimation)
	{
		textSelectCharacters.SetActive(true);

		if (playerCharaModels != null && playerCharaModels.Count > 0)
		{
			UpdateCharacterWindow(playerRegularSelectWindow, playerFriendModel, playerCharaModels, m_PlayerCharacterSelectionStatuses, true, withSlideInAnimation);
		}
		if (partnerCharaModels != null && partnerCharaModels.Count > 0)
		{
			UpdateCharacterWindow(partnerRegularSelectWindow, partnerFriendModel, partnerCharaModels, m_PartnerCharacterSelectionStatuses, false, withSlideInAnimation);
		}
		else if (m_SnsInvitationMode)
		{
			if (withWindowPopupAnimation)
			{
				snsInvitationWindowTween.PlayTween("Show");
			}
			else
			{
				snsInvitationWindowTween.Set("Show");
			}
			waitingPartnerWindowTween.Set("Initial");
			// In invitation mode the prompt stays hidden until InvitationFinished shows it.
			textSelectCharacters.SetActive(false);
		}
		else
		{
			if (withWindowPopupAnimation)
			{
				waitingPartnerWindowTween.PlayTween("Show");
			}
			else
			{
				waitingPartnerWindowTween.Set("Show");
			}
			snsInvitationWindowTween.Set("Initial");
		}
	}

	/// <summary>
	/// Pairs UIPlayer i with charaModels[i], so charaModels needs at least three entries. Models
	/// already marked loaded are not reloaded, which keeps orientation redraws from downloading
	/// again.
	/// </summary>
	private void UpdateCharacterWindow(LobbyRegularSelectWindow selectWindow, QuestFriendModel friendModel, List<CharaModel> charaModels, List<LOBBY_CHARACTER_SELECT_STATUS> selectStatuses, bool isPlayer, bool withAnimation)
	{
		UIPlayer[] ups = GetUIPlayers(isPlayer);

		for (int i = 0; i < ups.Length; i++)
		{
			var currentUIPlayer = ups [i];

			if(assetLoadCompletionDictionary.ContainsKey(currentUIPlayer) && assetLoadCompletionDictionary[currentUIPlayer])
			{
				selectWindow.EnableLoadingIndicator(i, false);
			}
			else
			{
				selectWindow.EnableLoadingIndicator(i, true);

				CharacterGenerator generator = ups [i].gameObject.GetComponentInChildren<CharacterGenerator>();
				generator.Reset();

				// A per-iteration copy, so each callback uses its own slot index and not the loop
				// variable's final value.
				var index = i;
				ups [i].InitWithDownLoadAsset(charaModels [i], (LayerMaskDef)gameObject.layer, () => 
				{
					ups [index].gameObject.AddComponent<MaskedObject>();
					selectWindow.EnableLoadingIndicator(index, false);
					assetLoadCompletionDictionary[ups[index]] = true;
				});
			}
		}


		selectWindow.SetCharaModels(charaModels, ups);
		SetCharacterWindowParameters(selectWindow, friendModel, selectStatuses, isPlayer, withAnimation);
	}

	/// <summary>
	/// The 3+3 split returns a new array on each call, but the UIPlayer objects are the same, so
	/// they stay valid as dictionary keys.
	/// </summary>
	private UIPlayer[] GetUIPlayers(bool isPlayer)
	{
		if (uiPlayers == null)
		{
			uiPlayers = new UIPlayer[6];
			for (int i = 0; i < 6; i++)
			{
				uiPlayers[i] = (UIPlayer)UnityEngine.Object.Instantiate(uiPlayer);
			}
		}

		if (isPlayer)
		{
			return uiPlayers.Take(3).ToArray();
		}
		else
		{
			return uiPlayers.Skip(3).ToArray();
		}
	}

	private void SetCharacterWindowParameters(LobbyRegularSelectWindow selectWindow, QuestFriendModel friendModel, List<LOBBY_CHARACTER_SELECT_STATUS> selectStatuses, bool isPlayer, bool withAnimation)
	{
		selectWindow.SetPlayerInfo(friendModel);
		selectWindow.SetIsPlayer(isPlayer);
		selectWindow.SetSelection(selectStatuses);
		selectWindow.Show(withAnimation);
	}

	public void SetSNSInvitationMode(bool enable)
	{
		m_SnsInvitationMode = enable;
	}

	//-------------

	/// APIリクエスト

	//-------------

	private void RequestCoopCharas(Action onRequestCompleted)
	{
		// A null callback is allowed. On success the lobby, owner characters and guest characters
		// are all cached before the callback runs.
		Singleton<HTTPRequest2>.I.RequestAPI
			<UserLobbyCharasModel>("/coop/charas", (UserLobbyCharasModel result) =>
			{
				ErrorCode errorCode = result.GetErrorCode();
				if (errorCode == ErrorCode.NO_ERROR)
				{
					// 協力部屋が存在する時
					UpdateUserLobbyModelCache(result.userLobby);
					UpdateHostCharaModelsCache(result.ownerCharas);
					UpdateGuestCharaModelsCache(result.guestCharas);
					(onRequestCompleted ?? (() => { }))();
				}
				else
				{
					OpenErrorDialogAndExitScene(result);
				}
			});
	}

	/// <summary>
	/// The response is not checked: the guest is told if one is connected, and the scene is left
	/// either way.
	/// </summary>
	private void RequestCoopCancelOwner()
	{
		Singleton<HTTPRequest2>.I.RequestAPI
			<UserLobbyModel>("/coop/cancelhost", (UserLobbyModel result) =>
			{
				if (!string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId))
				{
					// ゲスト側のホームへ
					RelayCancelData();
				}
				ExitScene();
			});
	}

	/// <summary>
	/// The host's removal of the guest. On success it refreshes the lobby, shows the partner-cancel
	/// dialog, then runs the callback.
	/// </summary>
	private void RequestCoopCancelGuest(Action onRequestCompleted)
	{
		Singleton<HTTPRequest2>.I.RequestAPI
			<UserLobbyGuestCancelModel>("/coop/cancelguest", (UserLobbyGuestCancelModel result) =>
			{
				var errorCode = result.GetErrorCode();
				if (errorCode == ErrorCode.NO_ERROR)
				{
					UpdateUserLobbyModelCache(result.userLobby);
					OpenPartnerCancelDialog();
					(onRequestCompleted ?? (() => { }))();
				}
				else
				{
					OpenErrorDialogAndExitScene(result);
				}
			});
	}

	/// <summary>
	/// Sent by PollingUpdateLobbyData; a success only refreshes the cached lobby.
	/// </summary>
	private void PostUpdateLobbyData()
	{
		Singleton<HTTPRequest2>.I.RequestAPI
			<UserLobbyModel>("/coop/update", (UserLobbyModel result) =>
			{
				var errorCode = result.GetErrorCode();
				if (errorCode == ErrorCode.NO_ERROR)
				{
					UpdateUserLobbyModelCache(result.userLobby);
				}
				else
				{
					OpenErrorDialogAndExitScene(result);
				}
			});
	}

	/// <summary>
	/// Reached from the ready confirm when the partner has already selected, or from
	/// OnPartnerSelectionCompleted when this side has. The token goes to DataTransferManager before
	/// the request. On success the dialog closes and the screen fades to black. The help is shown,
	/// the four characters are captured, quest info and the battle result are stored, and the
	/// parameter index load then switches the battle state. The achievement call runs at once and
	/// does not wait for the fade.
	/// </summary>
	public void RequestCoopBattle()
	{
		var token = GetMultiBattleToken();
		Singleton<DataTransferManager>.I.BattleToken = token;

		Singleton<HTTPRequest2>.I.RequestAPI
			<UserBattleModel>("/coop/battle",
			HTTP.MakePostParams2(
				"myIndexes", Singleton<CoopManager>.I.getMySelectedIndexesString(),
				"partnerIndexes", Singleton<CoopManager>.I.getPartnerSelectedIndexesString(),
				"token", token, "tid", Native.GetUUID()),
				(UserBattleModel result) =>
				{
					ErrorCode errorCode = result.GetErrorCode();
					if (errorCode == ErrorCode.NO_ERROR)
					{
						GUIManager.GetMenu<Menu_ActionDialog>().Close("None");
						FadeOut(() =>
						{
							Singleton<GUIManager>.I.DispBattleHelp(true, UICharaFace.FACE_TYPE.BORIS_NORMAL, 2, "help/battle_help_02_00", () =>
							{
								Debug.LogError("[Menu_Lobby] DispBattleHelp failed loading image!");
							} );
							CaptureCharacter(() =>
							{
								SetQuestInfo();
								
								Singleton<DataTransferManager>.I.BattleData = result;
								GetParameterIndex(result);
							});
						});
						NetworkNative.unlockAchievement(result.achievement);
					}
					else
					{
						OpenErrorDialogAndExitScene(result);
						return;
					}
				});
	}

	// -------------

	/// プリロード

	// -------------

	private void LoadAllAssetBundles(List<CharaModel> playerCharaModels, List<CharaModel> partnerCharaModels, Action onCompleted)
	{
		// Null lists are skipped; onCompleted runs once ResourceManager finishes, and the returned
		// holders are ignored.
		var loadCommandList = new List<LoadCommand>();

		if (playerCharaModels != null)
		{
			foreach (var charaModel in playerCharaModels) {
				loadCommandList.AddRange (charaModel.GetLoadCommandList ());
			}
		}
		if (partnerCharaModels != null)
		{
			foreach (var charaModel in partnerCharaModels) {
				loadCommandList.AddRange (charaModel.GetLoadCommandList ());
			}
		}

		Singleton<ResourceManager>.I.Load(loadCommandList, (Dictionary<string, ResourceHolder> holders) =>
		{
			onCompleted.Invoke();
		});
	}

	protected override void LoadAPIData()
	{
		// Initialize must run before the request so the selection lists and windows exist when the
		// response arrives.
		Initialize();

		Texture2D btm = Resources.Load("Bg/BG_Colosseum") as Texture2D;
		// A copy of the blank material gets the texture, leaving the shared asset unchanged.
		var mat = new Material(m_BlankMaterial);
		mat.mainTexture = btm;
		m_Background.renderer.sharedMaterial = mat;

		// The connect counter rises before the request and the success counter only in the success
		// callback, so a failed request leaves the two unequal.
		m_ConnectCount += 1;
		RequestCoopCharas(() =>
		{
			m_LoadSuccessCount += 1;
		});

		base.LoadAPIData();
	}

	//-------------

	/// フォーカスに関するイベント

	//-------------

	protected override void OnLoadedData()
	{
		BattleManager battleMgr = Singleton<BattleManager>.I;
		// Cross-fades from the black camera to the GUI camera over 0.5 seconds.
		battleMgr.DoCrossFadeCamera(battleMgr.GetCamera(BattleManager.CAMERA.BLACK), Singleton<GUIManager>.I.GUICamera, 0.5f);
		base.OnLoadedData();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		UpdateViews(withSlideInAnimation: true, withWindowPopupAnimation: true);

		if (m_IsHost)
		{
			// Only the host keeps the lobby alive with periodic updates.
			StartCoroutine(PollingUpdateLobbyData());
		}
	}

	protected override void OnUpdateSub ()
	{
		base.OnUpdateSub ();

		/// 現状の仕様では、ゲスト参加後はゲストが選択を確定するまで
		/// 部屋が解散しないため、ゲスト操作中はタイムアウトをリセットし続けます
		if (Singleton<CoopManager>.I.MySelected)
		{
			// Once this side has confirmed, the timer is held at zero from then on.
			elapsedSeconds = 0;
			return;
		}

		elapsedSeconds += Time.deltaTime;


		// Holding mouse button 0 or any touch restarts the count. With 180 seconds and no input,
		// the first frame where the total exceeds 180 calls OnTimeout, once.
		if (Input.GetMouseButton(0) || Input.touchCount > 0)
		{
			elapsedSeconds = 0;
		}
		
		if (!timeoutFlag && elapsedSeconds > timeoutSeconds )
		{
			timeoutFlag = true;
			OnTimeout();
		}
	}

	// -------------

	/// Event Receivers
	
	// -------------

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// Dispatches by GameObject name; any other name is ignored.
		if (iButton.name == "ButtonReady")
		{
			OnButtonReadyPressed();
		}
		else if (iButton.name == "ButtonCancel")
		{
			OnButtonCancelPressed();
		}
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		// Orientation events outside play mode are ignored.
		if (!Application.isPlaying) {
			return;
		}

		base.OnOrientationChanged(orientation);
		// Redraws into the windows for the new orientation without animation; already loaded
		// models are reused.
		UpdateViews(withSlideInAnimation: false, withWindowPopupAnimation: false);
	}

	/// <summary>
	/// Sends the MAIN index then the SUB index; FindIndex gives -1 for a missing one. Example:
	/// [SUB, NON_SELECT, MAIN] sends CharacterIds [2, 0]. Nothing is sent without a partner id.
	/// </summary>
	private void RelaySelectedData(List<LOBBY_CHARACTER_SELECT_STATUS> selectionStatuses, bool completed)
	{
		if (string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId))
		{
			return;
		}
		
		int firstCharaIndex = selectionStatuses.FindIndex(e => e == LOBBY_CHARACTER_SELECT_STATUS.MAIN);
		int secondCharaIndex = selectionStatuses.FindIndex(e => e == LOBBY_CHARACTER_SELECT_STATUS.SUB);

		var model = new Coop_Model_Select(Singleton<CoopManager>.I);
		model.CharacterIds = new List<int>();
		model.CharacterIds.Add(firstCharaIndex);
		model.CharacterIds.Add(secondCharaIndex);
		model.SelectComplete = completed;

		Singleton<ValnetixWebSocket>.I.Send(model);
	}

	private void RelayCancelData()
	{
		if(string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId))
		{
			return;
		}

		// A cancel is a message with PartnerCancelled true, SelectComplete false and an empty id
		// list.
		var model = new Coop_Model_Select(Singleton<CoopManager>.I);
		model.SelectComplete = false;
		model.PartnerCancelled = true;
		model.CharacterIds = new List<int>();

		Singleton<ValnetixWebSocket>.I.Send(model);
	}

	/// <summary>
	/// Every 60 seconds, and only while the cached lobby has status 0, posts an update. It loops
	/// until the coroutine stops with this object.
	/// </summary>
	private IEnumerator PollingUpdateLobbyData()
	{
		while(true)
		{
			yield return new WaitForSeconds(60);

			if(m_UserLobby != null && m_UserLobby.status == 0)
			{
				PostUpdateLobbyData();
			}
		}
	}

	/// <summary>
	/// Taps are ignored after confirming and on the partner window. The change depends on how many
	/// are already selected. With 0, the tap makes MAIN. With 1 (always MAIN here), an unselected
	/// tap makes SUB and tapping MAIN clears it. With 2, an unselected tap replaces the SUB,
	/// tapping MAIN promotes the SUB, and tapping SUB clears it. Example: [MAIN, SUB, NON_SELECT]
	/// tap 2 gives [MAIN, NON_SELECT, SUB]; tap 0 gives [NON_SELECT, MAIN, SUB].
	/// </summary>
	private void OnCharacterButtonPressed(LobbyRegularSelectWindow window, int index)
	{
		if(Singleton<CoopManager>.I.MySelected)
		{
			return;
		}

		if(window == partnerRegularSelectWindow)
		{
			return;
		}

		var status = m_PlayerCharacterSelectionStatuses[index];
		var aggre = m_PlayerCharacterSelectionStatuses.FindAll(e => e == LOBBY_CHARACTER_SELECT_STATUS.MAIN || e == LOBBY_CHARACTER_SELECT_STATUS.SUB).Count;
		switch(aggre)
		{
		case 0:
			m_PlayerCharacterSelectionStatuses[index] = LOBBY_CHARACTER_SELECT_STATUS.MAIN;
			break;
		case 1:
			if (status == LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT)
			{
				m_PlayerCharacterSelectionStatuses[index] = LOBBY_CHARACTER_SELECT_STATUS.SUB;
			}
			else if (status == LOBBY_CHARACTER_SELECT_STATUS.MAIN)
			{
				m_PlayerCharacterSelectionStatuses[index] = LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT;
			}
			break;
		case 2:
			// The slot holding SUB, used in both replacement cases below.
			var alreadySelectedIndex = m_PlayerCharacterSelectionStatuses.FindIndex(e => e == LOBBY_CHARACTER_SELECT_STATUS.SUB);
			
			if (status == LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT)
			{
				m_PlayerCharacterSelectionStatuses [index] = LOBBY_CHARACTER_SELECT_STATUS.SUB;
				m_PlayerCharacterSelectionStatuses [alreadySelectedIndex] = LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT;
			}
			else if (status == LOBBY_CHARACTER_SELECT_STATUS.MAIN)
			{
				m_PlayerCharacterSelectionStatuses [index] = LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT;
				m_PlayerCharacterSelectionStatuses[alreadySelectedIndex] = LOBBY_CHARACTER_SELECT_STATUS.MAIN;
			}
			else if (status == LOBBY_CHARACTER_SELECT_STATUS.SUB)
			{
				m_PlayerCharacterSelectionStatuses[index] = LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT;
			}
			break;
		default:
			break;
		}

		// Relayed on every tap, even if nothing changed.
		RelaySelectedData(m_PlayerCharacterSelectionStatuses, false);

		playerRegularSelectWindow.SetSelection(m_PlayerCharacterSelectionStatuses);

		// 決定ボタンの状態を更新する
		int selectedCount = m_PlayerCharacterSelectionStatuses.FindAll(e => e == LOBBY_CHARACTER_SELECT_STATUS.MAIN || e == LOBBY_CHARACTER_SELECT_STATUS.SUB).Count;
		bool ready = selectedCount >= 2;
		m_ButtonReady.Enable(ready);
		m_ButtonReady.SetGrayScale(!ready);
	}

	// -------------

	/// 通信コールバック
	
	// -------------

	public void OnPartnerJoined()
	{
		// Re-fetches the lobby to get the new partner's characters, resets the partner selection
		// and swaps the overlays for the partner window. If this side has not yet confirmed, it
		// sends its partial selection so the newcomer sees it.
		RequestCoopCharas(() =>
		{
			m_PartnerCharacterSelectionStatuses = NonSelectedStatusList();

			if (partnerCharaModels == null || partnerCharaModels.Count <= 0)
			{
				Debug.LogError("Recieved 'OnPartnerJoined' packet. But PartnerCharaModels are Empty!!");
				return;
			}
			UpdateCharacterWindow(partnerRegularSelectWindow, partnerFriendModel, partnerCharaModels, m_PartnerCharacterSelectionStatuses, false, true);
			waitingPartnerWindowTween.PlayTween("Initial");
			snsInvitationWindowTween.PlayTween("Initial");
			textSelectCharacters.SetActive(true);

			Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.LobbyMatching, 1.0f, 1.0f);

			// ゲスト 対 オーナー のsyncをとるため
			// 先に選択組合せをセットしたゲストがそのデータを送信する
			if(Singleton<CoopManager>.I.MySelected == false) {
				RelaySelectedData(m_PlayerCharacterSelectionStatuses, false);
			}
		});
	}

	/// <summary>
	/// The first id in the list becomes MAIN, other listed ids become SUB and the rest become
	/// NON_SELECT. Example: [2, 0] gives [SUB, NON_SELECT, MAIN]. An empty list clears all slots;
	/// ids such as -1 or 3 and above match no slot.
	/// </summary>
	public void OnPartnerSelectionStatusUpdated(List<int> selectedIndexList)
	{
		for (int i = 0; i < m_PartnerCharacterSelectionStatuses.Count; ++i)
		{
			if (selectedIndexList.Contains(i))
			{
				if(i == selectedIndexList[0])
				{
					m_PartnerCharacterSelectionStatuses [i] = LOBBY_CHARACTER_SELECT_STATUS.MAIN;
				}
				else
				{
					m_PartnerCharacterSelectionStatuses [i] = LOBBY_CHARACTER_SELECT_STATUS.SUB;
				}
			}
			else
			{
				m_PartnerCharacterSelectionStatuses [i] = LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT;
			}
		}
	
		partnerRegularSelectWindow.SetSelection(m_PartnerCharacterSelectionStatuses);
	}

	public void OnPartnerSelectionCompleted()
	{
		// If this side already confirmed, the partner's completion is what starts the battle;
		// otherwise OnButtonReadyYesPressed starts it.
		if (Singleton<CoopManager>.I.MySelected)
		{
			RequestCoopBattle();
		}
		PartnerReady = true;
	}

	public void OnPartnerSelectionCanceled()
	{
		m_PartnerCharacterSelectionStatuses = NonSelectedStatusList();
		partnerRegularSelectWindow.SetSelection(m_PartnerCharacterSelectionStatuses);
		
		PartnerReady = false;
	}

	/// <summary>
	/// As host, the server drops the guest, load flags are cleared so the next partner's models
	/// load fresh, the partner window hides, and both selection flags reset before complete runs.
	/// As guest, the host-cancel dialog runs complete and then exits.
	/// </summary>
	public void OnPartnerCanceled(Action complete = null)
	{
		if (m_IsHost)
		{
			RequestCoopCancelGuest(() => 
			{
				assetLoadCompletionDictionary = new Dictionary<UIPlayer, bool>();
				partnerRegularSelectWindow.Hide(true);
				Singleton<CoopManager>.I.PartnerSelected = false;
				Singleton<CoopManager>.I.MySelected = false;
				if (complete != null)
				{
					complete();
				}
			});
		}
		else
		{
			OpenHostCancelDialog(complete);
		}
	}

	// -------------

	/// Private Methods
	
	// -------------

	private void PostPlayerCancelLobby()
	{
		// Only a host has a lobby to cancel on the server; a guest just leaves.
		if (m_IsHost)
		{
			RequestCoopCancelOwner();
		}
		else
		{
			ExitScene();
		}
	}

	private void OnButtonReadyPressed()
	{
		// Without a partner connection only an informational dialog opens, and nothing is
		// confirmed.
		if (string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId)) {
			OpenDialog(
				onForward: () => {
					Debug.Log("patner not exists");
				},
				description: GameString.GetString(Common_msg.LOBBY_PLAESE_WAIT_PARTNER)
			);
			return;
		}
		OpenDialog(
			onForward: () => 
			{ 
				OnButtonReadyYesPressed();
			},
			onBack: () => {},
			description: GameString.GetString(Common_msg.LOBBY_CHARA_SELECTE_COMPLETE)
		);
	}

	/// <summary>
	/// Rechecks that both MAIN and SUB exist. The list stored in CoopManager is [main, sub], which
	/// CaptureCharacter reads as [0] and [1].
	/// </summary>
	private void OnButtonReadyYesPressed()
	{
		var selectedCharaIndexList = new List<int> ();
		var firstCharaIndex = m_PlayerCharacterSelectionStatuses.FindIndex(e => e == LOBBY_CHARACTER_SELECT_STATUS.MAIN);
		var secondCharaIndex = m_PlayerCharacterSelectionStatuses.FindIndex(e => e == LOBBY_CHARACTER_SELECT_STATUS.SUB);
		if (firstCharaIndex < 0 || secondCharaIndex < 0)
		{
			OpenNotSelectCompletedDialog();
			return;
		}
		selectedCharaIndexList.Add(firstCharaIndex);
		selectedCharaIndexList.Add(secondCharaIndex);
		
		Singleton<CoopManager>.I.MySelected = true;
		Singleton<CoopManager>.I.MySelectedIndexes = selectedCharaIndexList;
		PlayerReady = true;
		m_ButtonReady.Disable();
		goingToBattle = true;
		// Sends the final selection with completed set, so the partner can react through its
		// completion handler.
		RelaySelectedData(m_PlayerCharacterSelectionStatuses, true);
		
		if (Singleton<CoopManager>.I.PartnerSelected) 
		{
			RequestCoopBattle();
		}
	}

	private void OnButtonCancelPressed()
	{
		OpenDialog(
			onForward: () => 
			{
				CancelMenu();
			},
			onBack: () => {},
			description: GameString.GetString(Common_msg.LOBBY_RETIRE)
		);
	}

	/// <summary>
	/// A host cancels through the server; a guest tells the host directly and leaves.
	/// </summary>
	private void CancelMenu()
	{
		if (m_IsHost)
		{
			PostPlayerCancelLobby();
		}
		else
		{
			RelayCancelData();
			ExitScene();
		}
	}

	private void OnButtonInvitePressed<T>() where T : SNS.SNSPostBase, new()
	{
		// The format string receives the lobby invitation URL as {0} and the store URL as {1};
		// m_UserLobby must already be loaded.
		var inviteBody = GameString.GetString(Common_msg.COOP_INVITATION_BODY);
		var storeUrl = GameString.GetString(Common_msg.PUB_STORE_URL_ANDROID);
		var invitationBody = string.Format(inviteBody, m_UserLobby.invitationUrl, storeUrl);
		
		var sns = new T();
		sns.invitationMode = SNS.INVITATION_MODE.COOP;
		// A posting error is shown as the dialog text with an empty title.
		sns.Post(invitationBody, InvitationFinished, delegate (string errorMessage){
			OpenDialog(
				() => 
				{
					// NOP
				},
				title : string.Empty,
				description : errorMessage
			);
		});
	}

	private void InvitationFinished()
	{
		textSelectCharacters.SetActive(true);
	}

	/// <summary>
	/// A host cancels the lobby on the server and tells the partner only if that succeeds; a guest
	/// tells the partner directly. The timeout dialog opens at once without waiting for the
	/// response, and confirming it exits.
	/// </summary>
	private void OnTimeout()
	{
		if(Singleton<CoopManager>.I.IsHost())
		{
			Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyModel>(
				"/coop/cancelhost", (UserLobbyModel result) =>
				{
					ErrorCode errorCode = result.GetErrorCode();
					if (errorCode == ErrorCode.NO_ERROR)
					{
						if(!string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId)) {
							RelayCancelData();
						}
					}
					else
					{
						OpenErrorDialogAndExitScene(result);
					}
				});
		} 
		else
		{
			RelayCancelData();
		}
		OpenDialog(
			onForward: () => 
			{
				ExitScene();
			},
			description: GameString.GetString(Common_msg.LOBBY_TIMEOUT)
		);
	}
	
	private void OpenDialog(Action onForward = null, Action onBack = null, string title = null, string description = null)
	{
		var menu = GUIManager.GetMenu<Menu_ActionDialog>();
		menu.OnOpenWithAction(onForward, onBack, title, description);
	}

	private void OpenErrorDialog(IErrorResponseModel response, Action<ErrorCode> onButtonPressed = null)
	{
		// The server message passes through GameString.DecodeString; the callback receives the
		// response's error code.
		string description = GameString.DecodeString(response.GetErrorMessage());
		var menu = GUIManager.GetMenu<Menu_ActionDialog>();
		menu.OnOpenWithAction(() => 
		{
			if (onButtonPressed != null)
			{
				onButtonPressed(response.GetErrorCode());
			}
		}, title : string.Empty, description : description);
	}

	private void OpenPartnerCancelDialog(Action forwad = null)
	{
		OpenDialog(
			onForward: () =>
			{
				if (forwad != null)
				{
					forwad();
				}
			},
			description: GameString.GetString(Common_msg.LOBBY_PARTNER_CANCEL)
		);
	}

	private void OpenHostCancelDialog(Action complete)
	{
		OpenDialog(
			onForward: () =>
			{
				if (complete != null)
				{
					complete();
				}
				ExitScene();
			},
			description: GameString.GetString(Common_msg.LOBBY_OWNER_CANCLED)
		);
	}

	private void OpenNotSelectCompletedDialog()
	{
		OpenDialog(
			onForward: () => 
			{
				// NOP
			},
			onBack: () => 
			{
				// NOP
			},
			description: GameString.GetString(Common_msg.LOBBY_SELECT_ERR)
		);
	}

	private void OpenBeginBattleConfirmDialog()
	{
		OpenDialog(
			onForward: () => 
			{
				RequestCoopBattle();
			},
			description: GameString.GetString(Common_msg.LOBBY_BEGIN_BATTLE_CONFIRM)
		);
	}

	private void OpenErrorDialogAndExitScene(IErrorResponseModel response)
	{
		// Dismissing the error tells a connected partner and then leaves the scene.
		OpenErrorDialog(response, (ErrorCode errorCode) => 
		{
			if(!string.IsNullOrEmpty(Singleton<ValnetixWebSocket>.I.toId)) {
				RelayCancelData();
			}
			ExitScene();
		});
	}

	private void ExitScene()
	{
		// The socket is closed first. Disabling both buttons blocks further presses during the
		// fade, and the MaskedObject added in Initialize is removed.
		Singleton<ValnetixWebSocket>.I.Close();

		m_ButtonReady.ButtonEnable = false;
		m_ButtonCancel.ButtonEnable = false;
		var menu = GUIManager.GetMenu<Menu_ActionDialog>();
		Destroy(menu.gameObject.GetComponent<MaskedObject>());

		FadeOut(() =>
		{
			// クリーンアップ処理
			goingToBattle = false;
	        // After the fade the home cache is cleared and the UI scene opens on the co-op panel.
	        Singleton<LocalCacheManager>.I.UserHome.Clear();
			Singleton<SceneManager>.I.Load(SceneManager.Scene.UIScene, GetSceneSetting());
		});
	}

	private void FadeOut(Action onFadeComplete)
	{
		// Glの初期化後ブラックアウトするまでの間に一瞬シーンがうつるのでその対策
		if(blackBg==null){
			blackBg = Instantiate(Resources.Load("Prefabs/UI/BlackBg")) as GameObject;
		}
		blackBg.AddComponent<MaskedObject>();
		// Parenting it to the GUI camera places it 300 units back from the camera. It is then
		// moved under this transform, which keeps its world position.
		blackBg.transform.parent = Singleton<GUIManager>.I.GUICamera.transform;
		blackBg.transform.localPosition = Vector3.zero + Vector3.back * 300;
		blackBg.transform.parent = transform;
		
		// Tweens the sprite colour from clear to black over one second and calls onFadeComplete at
		// the end.
		iTween.ValueTo(blackBg, iTween.Hash("from", Color.clear, "to", Color.black, "time", 1.0f, "onupdate", (Action<Color>) ((Color color) => 
		{
			blackBg.GetComponent<exSprite>().color = color;
			blackBg.GetComponent<exSprite>().Commit();
		}), "oncomplete", onFadeComplete));

	}

	public void SetQuestInfo()
	{
		QuestInfo questInfo = new QuestInfo();
		questInfo.PartnerId = m_UserLobby.partnerUserId.ToString();
		questInfo.QuestId = m_UserLobby.questId.ToString();
		Singleton<DataTransferManager>.I.QuestInfo = questInfo;
	}

	/// <summary>
	/// In both branches the order is host main, guest main, host sub, guest sub, because on a guest
	/// the partner is the host.
	/// </summary>
	public void CaptureCharacter(Action oncomplete)
	{
		var charas = new List<GameObject>();

		UIPlayer[] playerCharaModels = GetUIPlayers(isPlayer: true);
		UIPlayer[] partnerCharaModels = GetUIPlayers(isPlayer: false);

		if (m_IsHost)
		{
			charas.Add(playerCharaModels[Singleton<CoopManager>.I.MySelectedIndexes[0]].gameObject);
			charas.Add(partnerCharaModels[Singleton<CoopManager>.I.PartnerSelectedIndexes[0]].gameObject);
			charas.Add(playerCharaModels[Singleton<CoopManager>.I.MySelectedIndexes[1]].gameObject);
			charas.Add(partnerCharaModels[Singleton<CoopManager>.I.PartnerSelectedIndexes[1]].gameObject);
		}
		else
		{
			charas.Add(partnerCharaModels[Singleton<CoopManager>.I.PartnerSelectedIndexes[0]].gameObject);
			charas.Add(playerCharaModels[Singleton<CoopManager>.I.MySelectedIndexes[0]].gameObject);
			charas.Add(partnerCharaModels[Singleton<CoopManager>.I.PartnerSelectedIndexes[1]].gameObject);
			charas.Add(playerCharaModels[Singleton<CoopManager>.I.MySelectedIndexes[1]].gameObject);
		}

		transform.localScale = Vector3.one;
		foreach(var chara in charas)
		{
			// Each model's local scale is set to the reciprocal of its world scale before it moves
			// under this transform; a world scale of 2 gives 0.5.
			chara.transform.localScale = new Vector3(1f / chara.transform.lossyScale.x, 1f / chara.transform.lossyScale.y, 1f / chara.transform.lossyScale.z);
			chara.transform.parent = transform;
		}

		thumbnailCreator.Capture(charas, oncomplete);
	}

	/// <summary>
	/// Loads the enemy models and the parameter index. The index is looked up by its path in the
	/// holders, then the panel closes and the battle setup begins.
	/// </summary>
	public void GetParameterIndex(UserBattleModel userBattle)
	{
		var loadCommands = new List<LoadCommand>();

		if(userBattle.battle.enemyModels != null)
		{
			foreach(var enemy in userBattle.battle.enemyModels) {
				loadCommands.Add(new LoadCommand(enemy.model, enemy.modelVersion));
			}
		}
		loadCommands.Add(new LoadCommand(userBattle.parameterIndexPath, userBattle.parameterIndexCK, userBattle.parameterIndexVersion));

		Singleton<ResourceManager>.I.Load(loadCommands, (Dictionary<string, ResourceHolder> holders) => {
			Singleton<DataTransferManager>.I.ParameterIndex = holders[userBattle.parameterIndexPath].Resource as ParameterIndex;
			ClosePanel("None");
			ChangeBattleStateToSetUp();
		});
	}

	private void ChangeBattleStateToSetUp()
	{
		// Moves co-op to BATTLE, makes player 0 active, then enters PARAM_SETUP.
		Singleton<CoopManager>.I.Change(COOP_STATE.BATTLE);
		Singleton<BattleManager>.I.ActivePlayerId = 0;
		Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.PARAM_SETUP);
	}

	//-------------
	
	/// Events
	
	//-------------
	
	private List<LOBBY_CHARACTER_SELECT_STATUS> NonSelectedStatusList()
	{
		// A new list on each call with three slots, one per UIPlayer on a side.
		return new List<LOBBY_CHARACTER_SELECT_STATUS>
		{
			LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT,
			LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT,
			LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT
		};
	}

	private void UpdateUserLobbyModelCache(UserLobby userLobby)
	{
		m_UserLobby = userLobby;
		// Also stored in DataTransferManager for use after this screen.
		Singleton<DataTransferManager>.I.LobbyModel = userLobby;
	}

	private void UpdateHostCharaModelsCache(List<CharaModel> hostCharas)
	{
		m_HostCharaModels = hostCharas;
	}

	private void UpdateGuestCharaModelsCache(List<CharaModel> guestCharas)
	{
		m_GuestCharaModels = guestCharas;
	}

	private void OnApplicationQuit()
	{
		// Tells a connected partner when the application quits.
		RelayCancelData();
	}

	// -------------

	/// Accessors

	// -------------

	private List<CharaModel> playerCharaModels
	{
		get
		{
			// The host's own list is the owner list; on a guest the two lists swap roles.
			return m_IsHost ? m_HostCharaModels : m_GuestCharaModels;
		}
	}

	private List<CharaModel> partnerCharaModels
	{
		get
		{
			return m_IsHost ? m_GuestCharaModels : m_HostCharaModels;
		}
	}

	private QuestFriendModel playerFriendModel
	{
		get
		{
			if(Singleton<CoopManager>.I.IsHost())
			{
				return m_UserLobby.ownerUser;
			}
			return m_UserLobby.guestUser;
		}
	}

	private QuestFriendModel partnerFriendModel
	{
		get
		{
			if(Singleton<CoopManager>.I.IsHost())
			{
				return m_UserLobby.guestUser;
			}
			return m_UserLobby.ownerUser;
		}
	}

	private bool m_IsHost
	{
		get
		{
			return Singleton<CoopManager>.I.IsHost();
		}
	}

	private bool PlayerReady
	{
		set
		{
			// Both orientation windows are updated; the second argument tells each whether it is
			// the active one.
			bool isPortrait = Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT;
			_playerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>().SetReady(value, isPortrait);
			_playerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>().SetReady(value, !isPortrait);
		}
	}

	private bool PartnerReady
	{
		set
		{
			bool isPortrait = Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT;
			_partnerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>().SetReady(value, isPortrait);
			_partnerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>().SetReady(value, !isPortrait);
		}
	}

	private LobbyRegularSelectWindow playerRegularSelectWindow
	{
		get
		{
			// Any mode other than portrait uses the landscape window.
			switch(Singleton<OrientationManager>.I.CurrentMode)
			{
				case OrientationManager.Orientation.PORTRAIT:
					return _playerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>();
				case OrientationManager.Orientation.LANDSCAPE:
				default:
					return _playerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>();
			}
		}
	}

	private LobbyRegularSelectWindow partnerRegularSelectWindow
	{
		get
		{
			switch(Singleton<OrientationManager>.I.CurrentMode)
			{
				case OrientationManager.Orientation.PORTRAIT:
					return _partnerRegularSelectWindowLocatorPortrait.GetInstance<LobbyRegularSelectWindow>();
				case OrientationManager.Orientation.LANDSCAPE:
				default:
					return _partnerRegularSelectWindowLocatorLandscape.GetInstance<LobbyRegularSelectWindow>();
			}
		}
	}

	private ThumbnailCreator thumbnailCreator
	{
		get
		{
			// Created on first use as a child of this lobby.
			if(_thumbnailCreatorInstance==null) {
				_thumbnailCreatorInstance = Instantiate(thumbnailCreatorPrefab) as ThumbnailCreator;
				_thumbnailCreatorInstance.transform.parent = this.transform;
			}
			return _thumbnailCreatorInstance;
		}
	}

	private string GetMultiBattleToken()
	{
		// The token is made once per lobby instance, so a repeated battle request sends the same
		// token.
		if (m_MultiBattleToken == string.Empty)
		{
			m_MultiBattleToken = Singleton<LoginManager>.I.GenerateToken();	
		}
		return m_MultiBattleToken;
	}

	private SceneSettingModel GetSceneSetting()
	{
		// Returns to the co-op panel when the UI scene loads.
		return new SceneSettingModel
		{
			NextPanel = SCENE_PANEL_NAME.COOP
		};
	}
}
