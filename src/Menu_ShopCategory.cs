/*
 * Drives the shop category menu, which offers buying gems, refilling stamina, extending the box
 * and changing character. Awake wires three buttons to handlers and hands the box-extend button to
 * its BoxExtend component. LoadAPIData fetches the player model into m_MyModel; the stamina check
 * later reads it, and a successful refill replaces it. GoShop passes control to Menu_Shop and
 * gives it an escape action that transitions back here.
 */
using System;
using ex2D;
using ex2D.Detail;
using LitJson;
using UnityEngine;

public class Menu_ShopCategory : EX2D_GUIController
{
	#region Serialized Fields
	[SerializeField]
	private EX2D_Button buttonBuyGem;
	[SerializeField]
	private EX2D_Button buttonRecoveryStamina;
	[SerializeField]
	private EX2D_Button buttonBoxExtend;
	[SerializeField]
	private EX2D_Button buttonCharacterChange;
	[SerializeField]
	private PrefabLocator _uiAdviceCharacterWindowLocator;
	/// <summary>
	/// Resolved through the locator on every access rather than cached.
	/// </summary>
	private UIAdviceCharacterWindow uiAdviceCharacterWindow
	{
		get { return _uiAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>(); }
	}
	#endregion
	#region Private Fields
	private MyModel m_MyModel;
	#endregion

	#region UnityMethods
	void Awake()
	{
		buttonBuyGem.SetOnPressedDelegate(OnButtonBuyGemPressed);
		buttonRecoveryStamina.SetOnPressedDelegate(OnButtonRecoveryStaminaPressed);
		buttonCharacterChange.SetOnPressedDelegate(OnButtonCharacterChangePressed);
		// The box-extend button gets no press delegate here. Instead, its BoxExtend component
		// receives this controller and the GUI collider layer.
		buttonBoxExtend.GetComponent<BoxExtend>().SetGUIControler(this);
		buttonBoxExtend.GetComponent<BoxExtend>().bgMaskColliderLayer = LayerMaskDef.GUI;
	}
	#endregion

	#region API
	protected override void LoadAPIData()
	{
		uiAdviceCharacterWindow.Init();

		++m_ConnectCount;
		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/my", (mymodel) =>
		{
			// When the error check returns true, the handler stops before storing the model or
			// counting a success.
			if (ReturnTitleWhenErrorOccured(mymodel)) { return; }
			m_MyModel = mymodel.my;
			++m_LoadSuccessCount;
		});
	}
	#endregion

	#region Display
	public override void OnOpened()
	{
		base.OnOpened();
		uiAdviceCharacterWindow.SetText(GameString.GetString(Message.Common_msg.SHOP_DESCRIPTION));
		uiAdviceCharacterWindow.Show();
	}
	protected override void OnLoadedData()
	{
		GUIManager.SetFooterKey("Shop");
		GUIManager.OpenFooter(this, OnEscape);
		GUIManager.SetFooterKey("ShopCategory");
	}
	#endregion
	#region GUIEvent
	/// <summary>
	/// Any request to show the shop from this menu ignores the fade-out callback and goes through
	/// GoShop.
	/// </summary>
	public override void ShowShop(System.Action complete_fade_out)
	{
		GoShop();
	}
	public override void OnEscape()
	{
		// Home is shown with closing this menu as its callback.
		ShowHome(() => Close(), false);
	}
	private void OnButtonBuyGemPressed(EX2D_Button btn)
	{
		GoShop();
	}
	private void OnButtonRecoveryStaminaPressed(EX2D_Button btn)
	{
		// Player state is fetched fresh so the gold check below uses current values.
		RequestMyExt((userMyExtModel) =>
		{
			RecoveryStaminaOrGuideToPurchaseGoldIfNeeded(userMyExtModel.myExt);
		});
	}
	private void OnButtonCharacterChangePressed(EX2D_Button btn)
	{
		Singleton<GUIBgManager>.I.Transition(
			this,
			GUIManager.GetMenu<Menu_SelectCharacterList>(),
			()=>{},//遷移開始時
			null, //遷移後
			"bg_02",
			true,
			true
			);
	}
	#endregion

	#region Event
	private void GoShop()
	{
		Menu_Shop menu_shop= GUIManager.GetMenu<Menu_Shop>();
		// The shop's background is hidden, and its footer opens on the GUIOverClip layer with
		// Menu_Shop.OnEscape as the back action.
		menu_shop.EnableBackground(false);
		GUIManager.CloseFooter();
		GUIManager.OpenFooter(menu_shop,LayerMaskDef.GUIOverClip,menu_shop.OnEscape);
		// Set before the transition so that Menu_Shop.LoadAPIData, which fills in a default only
		// when this is null, keeps it. Escaping from the shop then transitions back to this menu.
		menu_shop.EscapeEvent = () =>
			Singleton<GUIBgManager>.I.Transition(
				menu_shop,
				this,
				()=>{},//遷移開始時
				null, //遷移後
				"bg_02",
				true,
				true
				);
		Singleton<GUIBgManager>.I.Transition(
			this,
			menu_shop,
			()=>{},//遷移開始時
			null, //遷移後
			"bg_02",
			true,
			true
			);
	}

	private void RecoveryStaminaOrGuideToPurchaseGoldIfNeeded(MyExtModel myExtModel)
	{
		// With stamina already full only a notice is shown. Otherwise gold decides: with a cost of
		// 5, gold 5 offers a refill and gold 4 offers a trip to the shop.
		if (m_MyModel.CurrentAction == m_MyModel.maxAction)
		{
			Dialog.Open("None", GameString.GetString(Message.Common_msg.SHOP_STAMINA_MAX), EX2D_DialogType.OK, null);
		}
		else
		{
			if (myExtModel.gold >= MyExtModel.RECOVER_GOLD_NUM)
			{
				Dialog.CrystalDialog(
					string.Format(GameString.GetString(Message.Common_msg.CONFIRM_COSMO_REFRESH_SHOP), MyExtModel.RECOVER_GOLD_NUM.ToString()),
					myExtModel.gold,
					MyExtModel.RECOVER_GOLD_NUM,
					(buttonType) =>
					{
						if (buttonType == EX2D_DialogButtonType.YES)
							UseCristalForStamina();
					});
			}
			else
			{
				string dialogText = GameString.GetString(Message.Common_msg.QUEST_RECOVER_ACTION);
				Dialog.Open("FadeIn",
					dialogText,
					EX2D_DialogType.YESNO,
					(button) =>
					{
						if (button == EX2D_DialogButtonType.YES)
						{
							GoShop();
						}
					});
			}
		}
	}

	public void UseCristalForStamina()
	{
		Singleton<GUIManager>.I.DispConnecting(true, true,LayerMaskDef.GUI);
		// The token is generated for /gold/useaction and cleared after the response, whatever the
		// outcome.
		Singleton<HTTPRequest2>.I.RequestAPI<GoldUseModel>("/gold/use",
			HTTP.MakePostParams2(
				"type", "action",
				"token", Singleton<LoginManager>.I.GenerateCachedToken("/gold/useaction")
			),
			(result) =>
			{
				Singleton<GUIManager>.I.DispConnecting(false, false,LayerMaskDef.Default);
				Singleton<LoginManager>.I.ClearCachedToken("/gold/useaction");
				switch (result.GetErrorCode())
				{
					case ErrorCode.NON_ERROR:
						// On success both cached player models are replaced from the response.
						// m_MyModel is updated as well, so the next stamina check sees the refill.
						m_MyModel = result.my;
						Singleton<LocalCacheManager>.I.My.Update(new UserMyModel(m_MyModel));
						Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(result.myext));
						Dialog.Open("None", GameString.GetString(Message.Common_msg.RESULT_LVUP_CHARGE), EX2D_DialogType.OK, null);
						break;
					default:
						Dialog.ErrorDialog(result, (errorCode) =>
						{
							// Only ERR_UNKNOWN sends the player back to the title; other errors
							// just show the dialog.
							if (errorCode == ErrorCode.ERR_UNKNOWN)
							{
								ReturnTitle();
							}
						});
						break;
				}
			}
		);
	}
	#endregion
}
