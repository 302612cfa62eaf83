/*
 * Runs the gold purchase screen. LoadAPIData requests the purchasable item list, and OnLoadedData
 * passes the session token to the native layer and fills pooled list rows with the items. A press
 * on a row's BuyButton reads the player's current state. PurchaseItem then checks age entry, the
 * age limit and the optional safety-lock password. RequestPurchase asks the server whether the buy
 * is allowed and, if so, starts the native store purchase. The shared isConnecting flag makes
 * repeat presses do nothing while a check is running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using ex2D;
using ex2D.Detail;

public class Menu_Shop : EX2D_GUIController
{
	private bool isGameModeShop;

	public bool IsGameModeShop
	{
		get
		{
			return isGameModeShop;
		}
		set
		{
			isGameModeShop = value;
		}
	}

	#region EscapeEvent
	/// <summary>
	/// OnEscape runs this action after closing the title menu. LoadAPIData fills in a return to
	/// home only when no caller has set one, and OnClosed clears it so the next opener starts from
	/// null.
	/// </summary>
	private System.Action escape_event = null;
	public System.Action EscapeEvent
	{
		get
		{
			return escape_event;
		}
		set
		{
			escape_event = value;
		}
	}
	#endregion

	/// <summary>
	/// Passed unchanged to every native purchase request made in RequestPurchase.
	/// </summary>
	private static readonly string PURCHASE_URL = "jp.brarovik.slingshot/purchase";
	/// <summary>
	/// Kept in a field so the dialog's own callback can read the password typed into it.
	/// </summary>
	private Dialog m_PasswordInputDialog;

	#region API Data

	/// <summary>
	/// API接続関数
	/// </summary>
	protected override void LoadAPIData()
	{
		// Each load starts the counters at zero, then counts the single list request below and, in
		// its success callback, one success.
		m_ConnectCount = 0;
		m_LoadSuccessCount = 0;
		m_LoadFailedCount = 0;

		// Only a missing handler is defaulted, so an escape action set by the opener before
		// loading survives.
		if (EscapeEvent == null)
		{
			EscapeEvent = () => ShowHome(null, false);
		}

		// アイテム一覧データ取得
		m_ConnectCount++;
		FetchPurchaseItemData((items) =>
		{
			m_LoadSuccessCount++;
			m_Items = items;
		}
		, (items) =>
		{
			// A failed list response goes to the shared error handling and is never stored in
			// m_Items.
			LoadingErrorOccured(items);
		});
	}
	protected override bool OnLoadDataFailed()
	{
		OnEscape();
		return true;
	}
	protected override void OnLoadedData()
	{
		GUIManager.SetFooterKey("Shop");

		// Without the cookie token the native side cannot be given a session, so a network error
		// is shown and the rows are left unfilled.
		string token = Singleton<CookieManager>.I.GetPtCookieValue();
		if (string.IsNullOrEmpty(token))
		{
			Dialog.OpenNetworkError(null);
			return;
		}
		// Host and token reach the native layer before the restore of earlier purchases starts.
		NetworkNative.setHost();
		NetworkNative.setSidToken(token);
		Native.RestorePurchasedItem(false);


		// Row i of ListItemShopList shows goldItems[i], so the list needs at least as many
		// locators as there are items or the indexing throws. With 3 items, rows 0 to 2 get
		// indexes 0 to 2 and are activated, and later rows keep their previous state.
		int goldItemIndex = 0;
		foreach (PurchaseItemModel item in m_Items.goldItems)
		{
			PrefabLocator listLocator = ListItemShopList[goldItemIndex];//全部使いまわし
			ListItemShop itemShop = listLocator.GetInstance<ListItemShop>();
			itemShop.SetData(item, goldItemIndex);
			itemShop.SetButtonCallback(gameObject);
			listLocator.gameObject.SetActive(true);//つけっぱなしでいい感じがする
			goldItemIndex++;
		}

	}
	#endregion

	/// <summary>
	/// ダイアログチェック処理
	/// 背景表示切り替え
	/// </summary>
	/// <param name="enable"></param>
	public void EnableBackground(bool enable)
	{
		background.SetActive(enable);
	}

	#region Display
	public List<PrefabLocator> ListItemShopList; //全部使いまわし


	[SerializeField]
	private PurchaseItemListModel m_Items;

	[SerializeField]
	private TermsContract m_TermsContract;
	[SerializeField]
	private GameObject background;

	#endregion

	#region GUI Event

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// Names starting with Terms go to the terms view before the switch, so they never reach
		// the purchase handling.
		if (iButton.name.StartsWith("Terms"))
		{
			m_TermsContract.PressedButton(iButton.name);
			return;
		}

		switch (iButton.name)
		{
			// The model comes from the pressed button's parent, so a BuyButton must sit directly
			// under a ListItemShop row. The player state is requested fresh on every press.
			case "BuyButton":
				
				//アイテム自体の詳細情報を渡す
				RequestMyExt((userMyExtModel) =>
				{
					//トークン発行、年齢確認チェック
					PurchaseItem(
					iButton.transform.parent.GetComponent < ListItemShop >().Model,
						userMyExtModel.myExt
					);
				});

				break;

			default:
				break;
		}
	}

	public override void OnEscape()
	{
		// The title menu is closed first. EscapeEvent must be non-null here or the call throws.
		GUIManager.GetMenu<Menu_Title>().Close();
		EscapeEvent();
	}

	public override void OnClosed()
	{
		EscapeEvent = null;
		base.OnClosed();
	}
	#endregion

	/// <summary>
	/// Set at the start of PurchaseItem and cleared where each check ends: in the dialog callbacks,
	/// at the age-limit stop and in the canpurchase response.
	/// </summary>
	private bool isConnecting = false;

	// 課金前チェック用
	private void PurchaseItem(PurchaseItemModel model, MyExtModel myExtModel)
	{
		if (isConnecting)
		{
			return;
		}
		isConnecting = true;

		// With no confirmed age the purchase stops here. The dialog's second callback only
		// releases the flag, while the first one retries below.
		if (myExtModel.isAgeAuthenticated == false)
		{
			// 年齢確認ダイアログ表示．
			Dialog.AgeInputDialog(
				GameString.GetString(Message.Common_msg.REG_AGE_TITLE),
				(buttonType) =>
				{
					Debug.Log("EX2D_DialogButtonType");

					isConnecting = false;
					// Retries with the player's state read again, which the age entry changed.
					RequestMyExt((updatedUserMyExtModel) =>
					{
						if (updatedUserMyExtModel.myExt.isAgeAuthenticated == true)
						{
							PurchaseItem(model, updatedUserMyExtModel.myExt);
						}
					});
				},
				(buttonType) =>
				{
					isConnecting = false;
				}
			);
			return;
		}
		// Players under the limit get a notice, and the flag is cleared at once because no request
		// follows.
		if (myExtModel.is13thOver == false)
		{
			Dialog.OKDialog(GameString.GetString(Message.Common_msg.AGELIMIT_SHOP_BODY));
			isConnecting = false;
			return;
		}

		// セーフティロックチェック
		Singleton<LocalCacheManager>.I.UserSettings.get(
		(setting) =>
		{
			// The lock counts as active only for the exact string "on"; any other value buys
			// without a password.
			if (setting.setting.safety == "on")
			{
				// safetypasswordをいれて購入．
				m_PasswordInputDialog = Dialog.Open(
					"FadeIn",
					GameString.GetString(Message.Common_msg.SAFETY_TITLE),
					EX2D_DialogType.INPUT_YESNO,
					(type) =>
					{
						if (type == EX2D_DialogButtonType.YES)
						{
							RequestPurchase(model.productId, m_PasswordInputDialog.InputText);
						}
						// Cleared whether YES or NO was chosen; after YES the canpurchase response
						// clears it again.
						isConnecting = false;

					}
				);
			}
			else
			{
				// 何の文字もいれないで購入．
				RequestPurchase(model.productId);
			}
		});
	}

	private void RequestPurchase(string productId, string safetyLockPassword = "")
	{
		Singleton<GUIManager>.I.DispConnecting(true, true,LayerMaskDef.GUI);
		Singleton<HTTPRequest2>.I.RequestAPI<CanPurchaseModel>("/gold/canpurchase",
			HTTP.MakePostParams2("productionId", productId, "safetyLockPassword", safetyLockPassword),
			(canPurchase) =>
			{
				// コネクティング削除 [14/07/25]
				Singleton<GUIManager>.I.DispConnecting(false,false);
				isConnecting = false;

				// Removes every occurrence of the bundle identifier plus a dot. With identifier
				// a.b, the product a.b.gold100 becomes gold100.
				string productName = productId.Replace(Property.BundleIdentifier + ".", string.Empty);
				switch (canPurchase.GetErrorCode())
				{
					// purchaseについてのコンファーム処理
					case ErrorCode.ERR_GOLD_OVER_LIMITTER_OVERUSE:
						Dialog.Open(
							"FadeIn",
							canPurchase.GetErrorMessage(),
							EX2D_DialogType.YESNO,
								(type) =>
								{
									if (type == EX2D_DialogButtonType.YES)
										Native.RequestPurchase(productName, productId, PURCHASE_URL);
								}
							);
						break;
					case ErrorCode.NON_ERROR:
						Native.RequestPurchase(productName, productId, PURCHASE_URL);
						break;
					default:
						Dialog.ErrorDialog(canPurchase);
						break;
				}
			});
	}

	private void FetchPurchaseItemData(System.Action<PurchaseItemListModel> callback, System.Action<PurchaseItemListModel> errorCallback)
	{
		// Success refreshes the cached player state from the list's myExt before handing the list
		// on. An error code goes to errorCallback and leaves the cache untouched.
		Singleton<HTTPRequest2>.I.RequestAPI<PurchaseItemListModel>("/gold/purchaseitemlist",
			(items) =>
			{
				switch (items.GetErrorCode())
				{
					case ErrorCode.NON_ERROR:
						Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(items.myExt));
						callback(items);
						break;
					default:
						errorCallback(items);
						break;
				}
			}
		);
	}
}
