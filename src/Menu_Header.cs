/*
 * Drives the shared header bar. It delegates to a HeaderMenu instance, which it re-fetches from a
 * prefab locator on each access. OpenPanel sets the owning screen and stores the callbacks that
 * later button presses invoke. Presses are ignored unless there is an owner, it is active in the
 * hierarchy and its controller is enabled. Depending on the button, it opens or closes the menu,
 * transitions from the owner to another menu, opens the web view, or handles achievements.
 */
using UnityEngine;
using System;

public class Menu_Header : EX2D_GUIController {
	/// <summary>
	/// Passed as the fade-out callback to every Transition started from the header; it is replaced
	/// on each OpenPanel.
	/// </summary>
	public Action OnCompleteFadeOut = null;
	
    /// <summary>
    /// Invoked around the help and news web views and the achievement dialog; null means that
    /// notification is skipped.
    /// </summary>
    public Action OnOpenWebview = null;
    public Action OnCloseWebview = null;
    public Action OnOpenAchievement = null;
    public Action OnCloseAchievement = null;
	
	//ヘッダーのlocator
	[SerializeField]
	private PrefabLocator _notificationBadgeLocator;
	
	[SerializeField]
	private PrefabLocator _presentCountNotificationBadgeLocator;
	
	/// <summary>
	/// The _headermenu locator.
	/// </summary>
	[SerializeField]
	private PrefabLocator _headermenuLocator;
	
	/// <summary>
	/// With no owner set, button presses are ignored until OpenPanel supplies one.
	/// </summary>
	private void Awake() {
		headerMenu.Initialize();
		headerMenu.SetOwner(null);
		headerMenu.GetComponent<PositionOrientationHandler>().Root = this.transform;
	}
	
	/// <summary>
	/// ヘッダーパネルを開き、オーナーとコールバックを設定する
	/// </summary>
	public void OpenPanel(EX2D_GUIController owner, Action onCompleteFadeOut, Action onOpenWebview , Action onCloseWebview , Action onOpenAchievement , Action onCloseAchievement , float offsetZ=0.0f) {
		// Each call replaces all stored callbacks, including with null.
		this.OpenPanel ("None",true);
		headerMenu.SetOwner(owner);
		if(owner!=null)
		{
			// Places the header at the owner's z plus offsetZ, so it draws relative to that
			// screen.
			this.transform.SetZ(owner.transform.position.z + offsetZ);
		}
		
		this.OnCompleteFadeOut = onCompleteFadeOut;
		
        this.OnOpenWebview = onOpenWebview;
        this.OnCloseWebview = onCloseWebview;
        this.OnOpenAchievement = onOpenAchievement;
        this.OnCloseAchievement = onCloseAchievement;
    }

	public void SetPresentCount(int count) {
		this.headerMenu.SetNortificationCount(count);
	}
	
	/// <summary>
	/// ヘッダーメニューのボタンが押されたか
	/// </summary>
	/// <param name='iButton'>
	/// I button.
	/// </param>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// A header with no owner, or whose owner is inactive or has its controller disabled,
		// swallows every button press.
		if(headerMenu.Owner==null)
		{
			return;
		}
		if(!headerMenu.Owner.gameObject.activeInHierarchy || !headerMenu.Owner.ControllerEnabled)
		{
			return;
		}
		
		base.OnButtonPressed(iButton);
		
		switch(iButton.name) {
			// メニューが開くボタン
			case "MenuOpenButton":
				this.onMenuOpenButtonPressed();
				break;
			// メニューが閉じるボタン
			case "MenuCloseButton":
				this.onMenuCloseButtonPressed();
				break;
            // メール
			case "MailButton":
				// The Mail, Other and Pub buttons all transition from the current owner with
				// background "bg_02" and the stored fade-out callback.
				Singleton<GUIBgManager>.I.Transition(headerMenu.Owner,GUIManager.GetMenu<Menu_Present>(), this.OnCompleteFadeOut, null, "bg_02", true, true);
				break;
			// 設定
			case "OtherButton":
				Singleton<GUIBgManager>.I.Transition(headerMenu.Owner,GUIManager.GetMenu<Menu_Config>(), this.OnCompleteFadeOut, null,  "bg_02", true, true);
				break;
			// 酒場
			case "PubButton":
				Singleton<GUIBgManager>.I.Transition(headerMenu.Owner,GUIManager.GetMenu<Menu_Pub>(), this.OnCompleteFadeOut, null, "bg_02", true, true);
				break;
			// ヘルプ
			case "HelpButton":
				if (OnOpenWebview != null) OnOpenWebview();
				// The close callback is set before opening, so OnCloseWebview from the latest
				// OpenPanel fires when the web view closes.
				GUIManager.GetMenu<Menu_WebView>().OnCloseCallback = () => {
					if (OnCloseWebview != null) OnCloseWebview();
				};
				GUIManager.GetMenu<Menu_WebView>().OpenAsHelp();
				break;
			// インフォメーション
			case "InfoButton":
				if (OnOpenWebview != null) OnOpenWebview();
				GUIManager.GetMenu<Menu_WebView>().OnCloseCallback = () => {
					if (OnCloseWebview != null) OnCloseWebview();
				};
				GUIManager.GetMenu<Menu_WebView>().OpenAsNews();
				break;
			// 実績
			case "JissekiButton":
				// Achievements do anything only in release builds: if the service is connected, it
				// signs in; otherwise, it shows a dialog bracketed by the achievement callbacks.
				if(Property.release)
				{
					if(NetworkNative.isGooglePlayServicesConnected())
					{
						Native.goGooglePlayGamesSignIn();
					}else{
						if (OnOpenAchievement != null) OnOpenAchievement();
						Menu_GooglePlayGamesDialog _GoogleGameServiceDialog = GUIManager.GetMenu<Menu_GooglePlayGamesDialog>();
						_GoogleGameServiceDialog.OpenGoogleGameServiceDialog(()=>{
							if (OnCloseAchievement != null) OnCloseAchievement();
						});
					}
				}
				break;
			default:
				break;
				
		}
	}
	#region onButtonPressed
	/// <summary>
	/// メニュー開けた時
	/// </summary>
	private void onMenuOpenButtonPressed() {
		// Availability is checked each time the menu opens, so the achievement entry reflects the
		// current state.
		headerMenu.IsEnableAchievement = NetworkNative.isGooglePlayServicesAvailable();
		headerMenu.Open();
	}
	
	/// <summary>
	/// メニュー閉じた時
	/// </summary>
	private void onMenuCloseButtonPressed() {
		headerMenu.Close();
	}
	#endregion
	/// <summary>
	/// ヘッダーオーナーを返す
	/// </summary>
	/// <value>
	/// The owner.
	/// </value>
	public EX2D_GUIController Owner{
		get {
			return headerMenu.Owner;
		}
	}

	/// <summary>
	/// 通知バッジを返す
	/// </summary>
	/// <value>
	/// The notification badge.
	/// </value>
	public NotificationBadge notificationBadge{
		get {
			return headerMenu.NotificationBadge_Menu;
		}
	}

	/// <summary>
	/// プレゼントの通知件数
	/// </summary>
	/// <value>
	/// The notification badge.
	/// </value>
	public NotificationBadge presentCountNotificationBadge{
		get {
			return headerMenu.NotificationBadge_Present;
		}
	}

	/// <summary>
	/// ヘッダーメニューを返す
	/// </summary>
	/// <value>
	/// The header menu.
	/// </value>
	public HeaderMenu headerMenu {
		get {
			// Fetched from the locator on every access rather than cached.
			return _headermenuLocator.GetInstance<HeaderMenu>();
		}
	}
}
