/*
 * Shows the gold shop as a popup during play. LoadAPIData reads the session token and fetches the
 * item list. On success it scales the menu up from zero, stores the items and fills the pooled
 * rows. A missing token ends the battle, and a fetch error offers retry or close. Purchase presses
 * pass through age entry, the age limit, an optional safety password and a canpurchase check
 * before the native store request, and isConnecting blocks repeat presses. While the terms web
 * view is open, purchase presses, close presses and escape are ignored, and the close button stays
 * hidden until that view closes.
 */
using System;
using ex2D;
using ex2D.Detail;
using LitJson;
using UnityEngine;

using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

public class Menu_ShopInGame : EX2D_GUIController
{
	/// <summary>
	/// Passed unchanged to the native purchase request.
	/// </summary>
	private static readonly string PURCHASE_URL = "jp.brarovik.slingshot/purchase";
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
	/// <summary>
	/// Kept in a field so the dialog's callback can read the password typed into it.
	/// </summary>
	private Dialog m_PasswordInputDialog;

	/// <summary>
	/// ボタンのタッチイベントを共通で拾う関数
	/// 引数でイベントが発生したボタンの情報が取得できる
	/// </summary>
	/// <param name="iButton"></param>
	public override void OnButtonPressed(EX2D_Button iButton)
	{

		
		// Terms presses open the terms view and hide the close button; the web view's close
		// callback shows it again.
		if (iButton.name.StartsWith("Terms"))
		{
                    m_TermsContract.PressedButton(iButton.name);
                    m_CloseButton.SetActive(false);
                    GUIManager.GetMenu<Menu_WebView>().OnCloseCallback = () => {
                       m_CloseButton.SetActive(true);
                    };
			return;
		}

        // While the web view is in any state but Closed, no other button acts.
        if (GUIManager.GetMenu<Menu_WebView>().GetState() != State.Closed)
        {
            return;
        }
        switch (iButton.name)
        {
            case "BuyButton":

                //アイテム自体の詳細情報を渡す
                RequestMyExt((userMyExtModel) =>
                {
                    //トークン発行、年齢確認チェック
                    PurchaseItem(
                        iButton.transform.parent.GetComponent<ListItemShop>().Model,
                        userMyExtModel.myExt
                    );
                });
                break;

            // CloseButton goes through OnEscape, so it is blocked by the same web view check.
            case "CloseButton":
                OnEscape();
                break;

            default:
                break;
        }
	}

	public override void OnOpened()
	{
		// The menu starts at zero scale. It grows only after the item list loads, and
		// base.OnOpened runs at the end of that animation rather than here.
		transform.localScale = UnityEngine.Vector3.zero;
		bg.renderer.enabled = true;
	}

	/// <summary>
	/// Hides bg at once, then shrinks the menu to zero over 0.2 seconds. On completion the scale is
	/// reset to one for the next open, base.OnClosed runs, and onForward fires if set.
	/// </summary>
	public override void Close(string animationName = "None")
	{
		// The Unity object test skips a destroyed or unassigned sprite.
		if (bg)
			bg.renderer.enabled = false;
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", UnityEngine.Vector3.zero, 
			"easetype", iTween.EaseType.easeOutBack, 
			"time", 0.2f,
			"oncomplete", (System.Action)(() =>
			{
				transform.localScale = UnityEngine.Vector3.one;
				base.OnClosed();
				
				if (onForward != null)
				{
					onForward();
				}
			})
		));
	}

	public override void OnEscape()
	{
        if (GUIManager.GetMenu<Menu_WebView>().GetState() != State.Closed)
        {
            return;
        }
                Close();
	}

    #region API Data

	/// <summary>
	/// Cookie token read at load time and passed to the native side in OnLoadedData.
	/// </summary>
	private string m_MainToken;
	[SerializeField]
	private PurchaseItemListModel m_Items;

	/// <summary>
	/// API接続関数
	/// </summary>
	protected override void LoadAPIData()
	{
		// 直接トークンを取得する
		m_MainToken = Singleton<CookieManager>.I.GetPtCookieValue();
		// The shop cannot work without a token, so the dialog's forward action marks the stage not
		// cleared and moves the battle to its end state.
		if (string.IsNullOrEmpty(m_MainToken))
		{
			ShowInGameDialog(
				onForward: () =>
				{
					Singleton<SceneManager>.I.m_IsCleared = false;
					Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.BATTLE_END);						
				},
				description: GameString.GetString(Message.Common_msg.FATAL_ERROR) + "\n(MainTokenが無い)"
			);
			return;
		}

		// アイテム一覧データ取得
		FetchPurchaseItemData(
			(items) =>
			{
				// A fetch error offers a retry, which runs the whole load again, or closing the
				// menu.
				if (items.IsError())
				{
					ShowInGameDialog(
						onForward: () =>
						{
							LoadAPIData();
						}, 
						onBack: ()=>
						{
							Close();
						},
						description: GameString.GetString(Message.Common_msg.NETWORK_ERROR_YESNO)  + "\n(FetchPurchaseItemDataでエラー)"
					);
				}
				else
				{
					// The scale-up animation starts before the rows are filled; both happen in the
					// same callback.
					iTween.ScaleTo(gameObject, iTween.Hash(
						"scale", UnityEngine.Vector3.one, 
						"easetype", iTween.EaseType.easeOutBack, 
						"time", 0.2f,
						"oncomplete",(Action)(()=>
						{
							base.OnOpened();

						})
					));
					m_Items = items;
					CreatePurchaseItemScrollView();
				}
			}
		);
	}

    protected override void OnLoadedData()
    {
		// PurchaseItemのallowBuyが正しく取れなくなった + API叩くとめんどくさいがあるので、Native側にAPIのHOSTとTOKENを送る [15/02/12]
		NetworkNative.setHost();
		NetworkNative.setSidToken(m_MainToken);
    	Native.RestorePurchasedItem(false);
		Debug.Log("Native.RestorePurchasedItem");

    	CreatePurchaseItemScrollView();
    }
    #endregion

	#region Display
	public List< PrefabLocator > ListItemShopList;		//全部使いまわし

	[SerializeField]
	private TermsContract m_TermsContract;

	[SerializeField]
	private exSprite bg;

	[SerializeField]
	private GameObject m_CloseButton;

	#endregion

	/// <summary>
	/// Set at the start of PurchaseItem and cleared in the dialog callbacks, at the age-limit stop
	/// and in the canpurchase response.
	/// </summary>
	private bool isConnecting = false;

	/// <summary>
	/// 課金前チェック用
	/// </summary>
	/// <param name="model"></param>
	private void PurchaseItem(PurchaseItemModel model, MyExtModel myExtModel)
    {
        if (isConnecting)
        {
            return;
        }
        isConnecting = true;

        // With no confirmed age the age dialog opens and the purchase stops here; its second
        // callback only clears the flag.
        if (myExtModel.isAgeAuthenticated == false)
        {
            // 年齢確認ダイアログ表示．
            Dialog.AgeInputDialog(
                GameString.GetString(Message.Common_msg.REG_AGE_TITLE),
                (buttonType) =>
                {
                    Debug.Log("EX2D_DialogButtonType");

                    isConnecting = false;
                    if (myExtModel.isAgeAuthenticated == true)
                    {
                        PurchaseItem(model, myExtModel);
                    }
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
            // The lock counts as active only for the exact string "on"; any other value sends an
            // empty password.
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

    /// <summary>
    /// Asks the server whether productId may be bought. Every path through the response hides the
    /// connecting indicator and clears isConnecting.
    /// </summary>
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

	/// <summary>
	/// Row i shows goldItems[i], so ListItemShopList needs at least as many entries as items. With
	/// 3 items, rows 0 to 2 get indexes 0 to 2 and are activated, and later rows keep their
	/// previous state.
	/// </summary>
	private void CreatePurchaseItemScrollView()
	{
		int goldItemIndex = 0;
		foreach (PurchaseItemModel item in m_Items.goldItems)
		{
			Debug.Log(item.productId);
			PrefabLocator listLocator = ListItemShopList[goldItemIndex];//全部使いまわし
			ListItemShop itemShop = listLocator.GetInstance<ListItemShop>();
			itemShop.SetData(item, goldItemIndex);
			itemShop.SetButtonCallback(gameObject);
			listLocator.gameObject.SetActive(true);//つけっぱなしでいい感じがする
			goldItemIndex++;
		}
	}

	/// <summary>
	/// The cached player state is updated from items.myExt before any error check. The callback
	/// receives every response, leaving error handling to the caller.
	/// </summary>
	private void FetchPurchaseItemData(System.Action<PurchaseItemListModel> callback)
	{
		Singleton<HTTPRequest2>.I.RequestAPI<PurchaseItemListModel>("/gold/purchaseitemlist",
			(items) =>
			{
                Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(items.myExt));
				callback(items);
			}
		);
	}


	/// <summary>
	/// Runs at the end of the close animation, after base.OnClosed.
	/// </summary>
	public System.Action onForward = null;
    // ダイアログ表示
    private void ShowInGameDialog(System.Action onForward = null, System.Action onBack = null, string title = null, string description = null)
    {
        // The forward and back actions become the shared action dialog's two choices, with
        // description as its text.
        Menu_ActionDialog menu = GUIManager.GetMenu<Menu_ActionDialog>();
        menu.OnOpenWithAction(onForward, onBack, null, description);
    }
}
