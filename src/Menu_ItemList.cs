/*
 * Lists the player's items in a scroll view and handles selling them through Menu_ItemDetail.
 * LoadAPIData fetches the user data and the item list through RequestAndCacheModels, and
 * OnLoadedData sets up the footer, the title position and the scroll view. Selecting an item
 * passes that item, the current money and OnItemSold to the detail menu. OnItemSold locks the
 * detail's sell button and posts /item/sell; on success it patches the local cache, reloads both
 * models, refreshes the list and shows a result dialog. m_Token is produced after each full load
 * and sent with the sale, so selling depends on an earlier successful load.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_ItemList : EX2D_GUIController
{
	[SerializeField]
	private PrefabLocator _equipmentScrollViewLocator;

	private string m_Token;
	private MyModel m_MyModel;
	private ItemModels m_Items;
	
	private Equip_ScrollView equipmentScrollView { get { return _equipmentScrollViewLocator.GetInstance<Equip_ScrollView>(); } }

	// API
	private void RequestAndCacheModels(System.Action onReqestAPIFinished = null, System.Action<ErrorCode> onReqestAPIFailed = null)
	{
		// my
		var ro = Singleton<HTTPRequest2>.I;
		// Requests are chained: the item list is fetched only after the user data succeeds, and
		// the finished callback runs only when both succeed. On error LoadingErrorOccured and the
		// failed callback are called and the finished callback is skipped.
		ro.RequestAPI<UserMyModel>("/user/my",
		                           (UserMyModel mymodel) =>
		                           {
										if (mymodel.IsError())
										{
											LoadingErrorOccured(mymodel);
											if (onReqestAPIFailed != null) onReqestAPIFailed(mymodel.GetErrorCode());
											return;
										}

										m_MyModel = mymodel.my;
										// The local item cache is cleared as soon as the user data
										// arrives, before the item list request is even sent.
										Singleton<LocalCacheManager>.I.Items.Clear();

										// items
										ro.RequestAPI<ItemModels>("/item/list",
										                          (ItemModels items) =>
										                          {
																	if (items.IsError())
																	{
																		LoadingErrorOccured(items);
																		if (onReqestAPIFailed != null) onReqestAPIFailed(items.GetErrorCode());
																		return;
																	}

																	m_Items = items;

										                            // A fresh token is made after every full load; the
										                            // next /item/sell request sends this value.
										                            m_Token = Singleton<LoginManager>.I.GenerateToken();

										                            if (onReqestAPIFinished != null)
										                            {
										                                onReqestAPIFinished();
										                            }
										                          }
										);
		                           }
		
		);
	}
	
	private void RequestItemSell(ItemModel itemModel, int soldCount, System.Action onRequestAPIFinished = null)
	{
		// Shows the connecting indicator; the response callback hides it first, whether the sale
		// succeeded or not.
		Singleton<GUIManager>.I.DispConnecting(true, false, LayerMaskDef.Default);

		var ro = Singleton<HTTPRequest2>.I;
		ro.RequestAPI<ItemSellModel>
		(
			"/item/sell",
			HTTP.MakePostParams2(	new string[]
                                 {
									"items",	(itemModel.id).ToString() + ":" + soldCount.ToString(),
									"token",	m_Token,
				                 }),
			(ItemSellModel result) =>
			{
				Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);

				var errorCode = result.GetErrorCode();
				switch (errorCode)
				{
				case ErrorCode.OK:
					// ローカルキャッシュを直接編集(リクエストレスポンスを待たずに編集するので、更新の時に不整合が発生しないかもしれない。
					var item = m_Items.items.Find(i => i.id == itemModel.id);
					// For example, an owned count of 5 with 3 sold leaves 2, and the entry is
					// kept; selling all 5 gives 0, and the entry is removed from the list.
					var newCount = item.count - soldCount;

					if (newCount <= 0)
					{
						m_Items.items.Remove(item);
					}
					else
					{
						item.count = newCount;
					}
					
					// update my model
					m_MyModel.money = result.money;

					Singleton<LocalCacheManager>.I.Items.Update(m_Items);
					Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(m_MyModel));

					if (onRequestAPIFinished != null)
					{
						onRequestAPIFinished();
					}
					break;
				default:
					// リクエスト失敗
					// キャッシュを更新しない。
					Dialog.ErrorDialog(result,
					                   errorCode =>
					                   {
						// When the sale fails, the detail's sell lock is released only after the
						// error dialog is dismissed.
						GUIManager.GetMenu<Menu_ItemDetail>().SoldButtonLock = false;
						// UNKNOWNエラーの時は最初に戻る
						if (errorCode == ErrorCode.ERR_UNKNOWN)
						{
							ReturnTitle();
						}
					});
					break;
				}
			});
	}

	// Scroll
	private void UpdateScrollView()
	{
		// Refills the scroll view from m_Items and routes item taps to OnItemSelected; it runs on
		// load and again after each reload that follows a sale.
		equipmentScrollView.LoadItem(m_Items, this, null, OnItemSelected);
		equipmentScrollView.Open(this);
	}

	// Override
	protected override void LoadAPIData()
	{
		++m_ConnectCount;
		// A failure is shown and handled by the load itself (LoadingErrorOccured, OnLoadDataFailed).
		RequestAndCacheModels(() =>
		{
			++m_LoadSuccessCount;
		});
	}

	protected override bool OnLoadDataFailed()
	{
		// closeできないので。
		GoEquipment(true);
		return true;
	}

	protected override void OnLoadedData()
	{
		GUIManager.OpenFooter(this, OnEscape, GoHome);
		GUIManager.SetFooterKey("ItemList");
		GUIManager.GetMenu<Menu_Face>().Close("None");
		// Moves the title up while this menu is open; OnPreClose moves it back down.
		GUIManager.GetMenu<Menu_Title>().SetPositionUpper();

		equipmentScrollView.ResetSorter();
		equipmentScrollView.EnableSorter(false, false);

		UpdateScrollView();
	}
	
	public override void OnOpened()
	{
		base.OnOpened();

		equipmentScrollView.ResizeViews();
		equipmentScrollView.UpdateClipper(true);
	}

	protected override void OnPreClose()
	{
		GUIManager.GetMenu<Menu_Title>().SetPositionLower();
		base.OnPreClose();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		default:
			break;
		}
	}

	/// <summary>
	/// Touch began and ended always report the touch as handled, while moves are filtered below.
	/// </summary>
	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		return true;
	}
	
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		// Small moves are not scrolled and are reported as unhandled. A delta of (2,1) has
		// sqrMagnitude 5 and scrolls; (2,0) gives 4 and is ignored.
		if (deltaPosition.sqrMagnitude < 5f)
		{
			return false;
		}

		equipmentScrollView.scrollView.Scroll(inputPosition, deltaPosition);
		return base.OnTouchMoved(inputPosition, deltaPosition);
	}
	
	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		return true;
	}
	
	public override void OnEscape()
	{
		OnBackButtonPressed();
	}


	private void OnBackButtonPressed()
	{
		GoEquipment(false);
	}

	// 背景を「装備した画面」へ切り替え／装備画面へ遷移
	private void GoEquipment(bool startFadeFromBlack)
	{
		// Starts the background fade at 1.0 when fading from black and at 0.0 otherwise, using the
		// "bg_party" background. Both callbacks are empty.
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Equipment>(), startFadeFromBlack ? 1.0f : 0.0f, () =>
		                                     {
		},
		() =>
		{
		},
			"bg_party",
		false, true);
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		equipmentScrollView.ResizeViews();
		base.OnOrientationChanged(orientation);
	}

	private void OnItemSelected(EX2D_Button btn)
	{
		// Taps that land while the list is still scrolling are ignored, so flicking the list does
		// not open the detail menu.
		if (equipmentScrollView.IsScroll())
		{
			return;
		}

		var itemModel = btn.GetComponent<ListItemEquipment>().item;

		var itemDetail = GUIManager.GetMenu<Menu_ItemDetail>();
		// Passes a snapshot of the current money; the detail menu gets a new value after each sale
		// through SetItemInfo.
		itemDetail.SetItemInfo(itemModel, m_MyModel.money, OnItemSold);
		itemDetail.OpenPanel("None", true);
	}

	private void OnItemSold(ItemModel soldItemModel, int soldCount)
	{
		var itemDetail = GUIManager.GetMenu<Menu_ItemDetail>();

		// Locked before the request; it is unlocked when the result dialog is dismissed, when the
		// reload fails, or when the sale's error dialog is dismissed.
		itemDetail.SoldButtonLock = true;

		RequestItemSell(soldItemModel, soldCount, () =>	// API datas reloads.
		                {
			RequestAndCacheModels (() =>
			{
				// UpdateViews
				UpdateScrollView();

				// Looked up in the reloaded list; the result is null when the sale used up the
				// item and it is no longer listed.
				var targetItem = m_Items.items.Find(i => i.id == soldItemModel.id);
				
				Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.SellItem);

				// sold item name
				var materialCountStr = soldCount.ToString() + GameString.GetString(Message.Common_msg.SYS_MATERIAL_UNIT);
				// Uses the price from the model selected before the sale: a price of 100 with 3
				// sold shows "300" followed by the money unit.
				var totalMoneyStr = (soldItemModel.price * soldCount).ToString() + GameString.GetString(Message.Common_msg.SYS_MONEY_UNIT);
				var itemSoldMessageFormat = GameString.GetString(Message.Common_msg.MESSAGE_ITEM_SELL_RESULT);
				var itemSoldMessage = string.Format(itemSoldMessageFormat, soldItemModel.name, materialCountStr, totalMoneyStr);
				Dialog.Open("None", itemSoldMessage, EX2D_DialogType.OK,
				            (btnType) =>
				            {
					// The detail menu is fetched again inside the dialog callback, and the sell
					// lock is released only after the player dismisses the result.
					itemDetail = GUIManager.GetMenu<Menu_ItemDetail>();
					itemDetail.SoldButtonLock = false;

					// Closes the detail when the item is gone or at zero; otherwise refreshes it
					// with the reloaded item and the updated money.
					if (targetItem == null || targetItem.count == 0)
					{
						itemDetail.ClosePanel("None");
					}
					else
					{
						itemDetail.SetItemInfo(targetItem, m_MyModel.money, OnItemSold);
						itemDetail.UpdateViews();
					}
				});
			},
			(ErrorCode errorCode) =>
			{
				// If the reload fails, the lock is released and navigation follows the error code.
				itemDetail.SoldButtonLock = false;
				OnAPIErrorOccured(errorCode, false);
			});
		});
	}

	private void OnAPIErrorOccured(ErrorCode errorCode, bool startFadeFromBlack)
	{
		// ERR_UNKNOWN returns to the title screen; any other code goes back to the equipment
		// screen without fading from black.
		if (errorCode == ErrorCode.ERR_UNKNOWN)
		{
			ReturnTitle();
		}
		else
		{
			GoEquipment(startFadeFromBlack);
		}
	}
	
	private void GoHome()
	{
		// Passed to the footer in OnLoadedData as its home action.
		ShowHome(()=>{}, false);
	}
}
