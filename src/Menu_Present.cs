/*
 * Runs the present box screen: it fetches one page of presents from the server, lists them in a
 * scroll view with a pager, and accepts either one present or every present on the loaded page.
 * LoadAPIData wires the events and requests page 1, and OnOpened draws the views from the stored
 * model. The isConnecting flag is set for each request and cleared in its reply; while it is set,
 * page changes and receive presses are ignored. After an accept, it clears local caches for the
 * kinds received, shows a result or overflow dialog and reloads the current page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * プレゼント.
 */
public class Menu_Present : EX2D_GUIController
{	
	[SerializeField]
	private PrefabLocator _presentScrollViewLocator;
	[SerializeField]
	private PrefabLocator _pagingOperatorLocator;
	[SerializeField]
	private PrefabLocator _uIAdviceCharacterWindowLocator;
	
	[SerializeField]
	private EX2D_Button buttonReceiveAll;
	[SerializeField]
	private TextMesh noPresentMessage;

	/// <summary>
	/// Each access asks its locator for the instance.
	/// </summary>
	private PresentScrollView presentScrollView {get {return _presentScrollViewLocator.GetInstance<PresentScrollView>();}}
	private UIPagingOperator pagingOperator {get {return _pagingOperatorLocator.GetInstance<UIPagingOperator>();}}
	private UIAdviceCharacterWindow uIAdviceCharacterWindow {get {return _uIAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>();}}

	/// <summary>
	/// Set before each server request and cleared in the reply callback; the receive and
	/// page-change handlers return early while it is true.
	/// </summary>
	bool isConnecting = false;
	/// <summary>
	/// The last successfully loaded page; an error reply leaves the previous page in place.
	/// </summary>
	private PresentsModel m_PresentsModel;

	//////////////////////////////////////////////////////////////////////////
	#region initialize.
	//////////////////////////////////////////////////////////////////////////
	private void Initialize()
	{
		// Connects the per-row receive event and the pager's page event to this menu; OnClosed
		// removes the receive handler.
		presentScrollView.Init();
		presentScrollView.SetParentController(this);
		presentScrollView.ButtonReceivePressed += OnPresentReceived;

		pagingOperator.Init();
		pagingOperator.PageChanged += OnPageChanged;

		buttonReceiveAll.SetOnPressedDelegate(OnButtonReceiveAllPressed);
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region views.
	//////////////////////////////////////////////////////////////////////////
	/**
	 * 表示周りの切り替え.
	 */
	private void ShowViews(bool withAnimation, bool resetPosition = true)
	{
		OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);

		// Passing false keeps the scroll offset; the accept path does so after a single present,
		// so the list stays where the player was.
		if (resetPosition) presentScrollView.ResetPosition();
		presentScrollView.SetPresents(m_PresentsModel.presents, withAnimation);

		// An empty page shows the advice character with the not-found text, and the line below
		// also hides the receive-all button.
		if (m_PresentsModel.presents.Count <= 0)
		{
			uIAdviceCharacterWindow.SetText(GameString.GetString(Message.Common_msg.PRESENT_NOT_FOUND));
			uIAdviceCharacterWindow.Show();
		}
		else 
		{
			uIAdviceCharacterWindow.Hide();
		}

		buttonReceiveAll.gameObject.SetActive(m_PresentsModel.presents.Count > 0);
		
		// The pager takes the current page and the total page count from the loaded model.
		pagingOperator.SetPages(m_PresentsModel.page, m_PresentsModel.pages);

		// 右下のカセットを開く
		GUIManager.OpenFooter(
			this,
			() => GoHome(),
			null
		);

		// どの画面から飛んで来たのかを確認して処理を切り替える.
		GUIManager.SetFooterKey("Present");
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region GUIController.
	//////////////////////////////////////////////////////////////////////////
	protected override void LoadAPIData()
	{
		// Events are wired before the first request, which loads page 1 with no callback; drawing
		// happens in OnOpened.
		Initialize();
		
		RequestPresentsModel();
	}

	protected override bool OnLoadDataFailed()
	{
		// A failed initial load sends the player back home.
		GoHome();

		return true;
	}

	protected override void OnLoadedData()
	{
	}

	public override void OnOpened()
	{
		base.OnOpened();
		ShowViews(true);
	}

	public override void OnClosed()
	{
		Singleton<LocalCacheManager>.I.UserHome.Clear();
		presentScrollView.ButtonReceivePressed -= OnPresentReceived;
		
		base.OnClosed();
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			default:
				break;
		}

	}

	/**
	 * タッチ開始.
	 */
	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		return(base.OnTouchBegan(inputPosition));
	}
	
	/**
	 * タッチ中.
	 */
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Touch moves go to the scroll view first, so dragging scrolls the list before base
		// handling.
		presentScrollView.OnTouchMoved(inputPosition, deltaPosition);

		return(base.OnTouchMoved(inputPosition, deltaPosition));
	}
	
	/**
	 * タッチ終了.
	 */
	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		return(base.OnTouchEnded(inputPosition));
	}

	public override void OnEscape()
	{
		OnBackButtonPressed();
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region callbacks.
	//////////////////////////////////////////////////////////////////////////
	private void OnBackButtonPressed()
	{
		GoHome();
	}
	
	private void GoHome()
	{
		// The menu closes with no animation, from inside ShowHome's callback.
		ShowHome(() => {
			Close("None");
		});
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}

	private void OnPresentReceived(PresentModel presentModel)
	{
		// Ignored during a request, so repeated presses can't send a second accept for the same
		// present.
		if (isConnecting) return;

		ReceivePresent(presentModel);
	}

	private void OnButtonReceiveAllPressed(EX2D_Button btn)
	{
		if (isConnecting) return;

		ReceiveAllPresents();
	}

	private void OnPageChanged(int page)
	{
		if (isConnecting) return;

		// Shows the connecting indicator, loads the chosen page, then resets the scroll and
		// redraws with animation.
		Singleton<GUIManager>.I.DispConnecting(true);

		RequestPresentsModel(page, () => {
			Singleton<GUIManager>.I.DispConnecting(false);
			
			presentScrollView.ResetPosition();
			ShowViews(true);
		});
	}
	#endregion

	//////////////////////////////////////////////////////////////////////////
	#region server connections,
	//////////////////////////////////////////////////////////////////////////
	/**
	 * プレゼント情報の取得.
	 */
	private void RequestPresentsModel(int page = 1, System.Action onReqestFinished = null)
	{
		isConnecting = true;
		// Every request is counted here; m_LoadSuccessCount grows only for non-error replies.
		m_ConnectCount++;

		Singleton<HTTPRequest2>.I.RequestAPI<PresentsModel>("/present/list?page=" + page.ToString(), (presentsModel) =>
		{
			Singleton<GUIManager>.I.DispConnecting(false);
			isConnecting = false;

			// On error the stored model and the callback are skipped, so the views keep showing
			// the previous page.
			if (presentsModel.IsError())
			{
				LoadingErrorOccured(presentsModel);
				return;
			}

			m_PresentsModel = presentsModel;

			m_LoadSuccessCount++;

			if (onReqestFinished != null) onReqestFinished();
		});
	}

	private void ReceivePresent(PresentModel presentModel)
	{
		ReceivePresents(new List<PresentModel>(){presentModel});
	}

	private void ReceiveAllPresents()
	{
		// Accepts only the presents on the currently loaded page.
		ReceivePresents(m_PresentsModel.presents);
	}

	private void ReceivePresents(List<PresentModel> presents)
	{
		// Ids 12 and 15 become "12,15", sent as "/present/accept?ids=12,15".
		string idsconcated = string.Join(",", presents.ConvertAll<string>(p => p.id).ToArray());

		isConnecting = true;
		Singleton<GUIManager>.I.DispConnecting(true);

		Singleton<HTTPRequest2>.I.RequestAPI<PresentAcceptResultModel>("/present/accept?ids=" + idsconcated, (resultModel) =>
		{
			Singleton<GUIManager>.I.DispConnecting(false);
			isConnecting = false;

			if (resultModel.GetErrorCode() != ErrorCode.NONE)
			{
				Dialog.ErrorDialog(resultModel, (errorCode) =>
				{
					// An unknown error returns to the title; any other error re-enables this
					// controller and reloads the pager's page.
					if (errorCode == ErrorCode.ERR_UNKNOWN)
					{
						ReturnTitle();
					}
					else 
					{
						ControllerEnabled = true;
						// The scroll resets only when several presents were sent; one keeps the
						// position.
						RequestPresentsModel(pagingOperator.currentPage, () => ShowViews(false, presents.Count > 1));
					}
				});

				return;
			}

			// Clears caches and shows the result before reloading the page the pager is on.
			ClearCachesIfNeeded(resultModel);
			CheckResultAndShowMessage(resultModel);

			// 受け取ったのでページをリロードしてしまう
			RequestPresentsModel(pagingOperator.currentPage, () => ShowViews(false, presents.Count > 1));

			Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.RewardGet, 1f, 1f);
		});

	}
	#endregion
	
	/**
	 * 受け取ったアイテムのキャッシュクリア
	 */
	private void ClearCachesIfNeeded(PresentAcceptResultModel resultModel)
	{
		// Each accepted kind clears the cache that holds it: gems clear MyExt, coins and mates
		// clear My, equipments clear Equipments, and any accepted present clears Items.
		if (resultModel.GetAcceptedGemsCount() > 0)
		{
			Singleton<LocalCacheManager>.I.MyExt.Clear();
		}

		if (resultModel.GetAcceptedCoinsCount() > 0)
		{
			Singleton<LocalCacheManager>.I.My.Clear();
		}
		
		if (resultModel.GetAcceptedMatesCount() > 0)
		{
			Singleton<LocalCacheManager>.I.My.Clear();
		}
		
		if (resultModel.GetAcceptedEquipmentsCount() > 0)
		{
			Singleton<LocalCacheManager>.I.Equipments.Clear();
		}

		if (resultModel.GetAllAcceptedCount() > 0)
		{
			Singleton<LocalCacheManager>.I.Items.Clear();
		}
	}
	
	private void CheckResultAndShowMessage(PresentAcceptResultModel resultModel)
	{
		int countOverflown = resultModel.GetAllOverflownCount();




		// Received is every returned item minus the overflown ones: 5 items with 2 overflown gives
		// 3.
		int countReceived = resultModel.items.Count - countOverflown;
		// Nothing was received: the gem overflow notice comes first, and when equipment also
		// overflowed, its yes/no dialog opens after OK; YES moves to the equipment menu over the
		// "bg_party" background.
		if (countReceived <= 0) {
			var hasGemsOverflown = resultModel.GetOverflownGemsCount() > 0;
			var hasEquipmentOverflown = resultModel.GetOverflownEquipmentsCount() > 0;
			
			Action<Action> ShowGemsOverflow = (onOk) =>
			{
				Dialog.Open("None", 
							GameString.GetString(Message.Common_msg.PRESENT_ERROR_CRYSTAL),
							EX2D_DialogType.OK,
							(btn)=> {
								if (onOk != null)onOk();	
							});
			};
			
			Action ShowEquipmentOverflow = () =>
				Dialog.Open(
					"None",
					GameString.GetString(Message.Common_msg.PRESENT_ERROR_CARD),
					EX2D_DialogType.YESNO,
					(btn) => {
						if (btn == EX2D_DialogButtonType.YES) {
							Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Equipment>(), () => {
								
							}, null, "bg_party", false, true);
						}
					});
			
			
			if (hasGemsOverflown) {
				if (hasEquipmentOverflown) {
					ShowGemsOverflow(ShowEquipmentOverflow);
				} else {
					ShowGemsOverflow(null);
				}
			} else if (hasEquipmentOverflown) {
				ShowEquipmentOverflow();
			}
			
		}
		else
		{
			// A single present received without overflow shows no dialog.
			if (countReceived == 1 && countOverflown <= 0) return;

			// 大丈夫な人とダメな奴がいる
			else if (countReceived >= 1 && countOverflown > 0)
			{
				// With 3 received and 2 overflown, the mixed-result message is formatted with 3.
				string message = string.Format(GameString.GetString(Message.Common_msg.PRESENT_ERROR_MULTI), countReceived);
				Dialog.Open("None",
					message,
					EX2D_DialogType.OK,
					null);
			}
			// 全員受け取った
			else if (countReceived >= 1 && countOverflown <= 0)
			{
				// With 4 received and none overflown, the received message is formatted with 4.
				string message = string.Format(GameString.GetString(Message.Common_msg.PRESENT_GET), countReceived);
				Dialog.Open("None",
					message,
					EX2D_DialogType.OK,
					null);
			}
		}
	}

	/// <summary>
	/// Maps the three present-specific error codes to their own messages; ERR_UNKNOWN and every
	/// other code show the unknown-error message, and onClosed is passed through.
	/// </summary>
	private void ShowErrorDialog(ErrorCode error, System.Action onClosed)
	{
		switch (error)
		{
		case ErrorCode.ERR_PRESENT_NOT_EXIST_PRESENT:
			Dialog.ErrorDialog(Message.error_msg.ERR_PRESENT_NOT_EXIST_PRESENT, onClosed);
			break;
		
		case ErrorCode.ERR_PRESENT_NOT_MY_PRESENT:
			Dialog.ErrorDialog(Message.error_msg.ERR_PRESENT_NOT_MY_PRESENT, onClosed);
			break;

		case ErrorCode.ERR_PRESENT_ALREADY_PRESENT:
			Dialog.ErrorDialog(Message.error_msg.ERR_PRESENT_ALREADY_PRESENT, onClosed);
			break;
		
		case ErrorCode.ERR_UNKNOWN:
		default:
			Dialog.ErrorDialog(Message.error_msg.ERR_UNKNOWN, onClosed);
			break;
		}
	}
}
