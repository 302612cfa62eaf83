/*
 * Shows a captioned in-app web page for news, help or any given URL, and reacts to messages the
 * page sends back. Each Open method sets the caption and URL and then opens the panel. OnOpened
 * builds a fresh WebViewObject, sets version and cookie values, loads m_Url and applies margins
 * for the current orientation. Page messages reach OnWebViewEvent, which opens mail or the
 * browser, restores purchases, or moves to another menu and tears the view down. OnEscape and the
 * Close button destroy the view and close the panel.
 */
using System;
using UnityEngine;

/// <summary>
/// Each side is a fraction of the screen, multiplied by Screen.width or Screen.height in
/// OnOrientationChanged.
/// </summary>
[System.Serializable]
public class MarginSet
{
    /// <summary>
    /// 左
    /// </summary>
    public float left;

    /// <summary>
    /// 上
    /// </summary>
    public float top;

    /// <summary>
    /// 右
    /// </summary>
    public float right;

    /// <summary>
    /// 下
    /// </summary>
    public float bottom;
}

public class Menu_WebView : EX2D_GUIController
{
    public MarginSet WebViewViewportPortrait;

    public MarginSet WebViewViewportLandscape;

    public WebViewObject webViewObject;

    public TextMesh TextCaption;

    /// <summary>
    /// Must be set before OnOpened, which loads it. A path like "/news/show" is expanded by
    /// HTTP.CreateNonAjaxURL, while OpenURL passes its argument through the same call.
    /// </summary>
    private string m_Url;

    public void OpenAsNews()
    {
        TextCaption.text = GameString.GetString(Message.Common_msg.NEWS);
        m_Url = "/news/show";
        this.OpenPanel("None", false);
    }

    public void OpenAsHelp()
    {
        TextCaption.text = GameString.GetString(Message.Common_msg.HELP);
        m_Url = "/help/list";
        this.OpenPanel("None", false);
    }

    public void OpenURL(string url, string title)
    {
        TextCaption.text = title;
        m_Url = url;
        this.OpenPanel("None", false);
    }

    private const string COOKIE_KEY_VERSION = "apv";

    public override void OnOpened()
    {
        base.OnOpened();

        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        webViewObject.Init(
            (msg) =>
            {
                OnWebViewEvent(msg);
            });

        // The native version goes to the page both as a global appVersion and as the apv cookie.
        webViewObject.EvaluateJS("var appVersion='" + NetworkNative.getNativeVersionName() + "';");
        webViewObject.SetCookie(HTTP.GetHost(), COOKIE_KEY_VERSION, NetworkNative.getNativeVersionName());
        // The CookieManager cookie is only sent when HasCookie reports one.
        if (CookieManager.HasCookie())
        {
            webViewObject.SetCookie(HTTP.GetHost(), CookieManager.I.getPtCookieName(), CookieManager.I.GetPtCookieValue());
        }
        webViewObject.LoadURL(HTTP.CreateNonAjaxURL(false, m_Url));
        webViewObject.SetVisibility(true);
        // Applies the margins right away; before this the view has none set here.
        OnOrientationChanged(OrientationManager.I.CurrentMode);
    }

    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
        base.OnOrientationChanged(orientation);
        MarginSet set;

        if (orientation == OrientationManager.Orientation.PORTRAIT)
        {
            set = WebViewViewportPortrait;
        }
        else
        {
            set = WebViewViewportLandscape;
        }

        // Before a view exists, orientation changes only pick the set and return.
        if(webViewObject == null)
            return;

        webViewObject.SetMargins(
            (int)(set.left * Screen.width),
            (int)(set.top * Screen.height),
            (int)(set.right * Screen.width),
            (int)(set.bottom * Screen.height)
        );
        // Every orientation change also reloads the current page through a javascript URL.
        webViewObject.LoadURL("javascript:window.location.reload(false)");
    }

    protected override void OnUpdateSub()
    {
        base.OnUpdateSub();
    }

    public void UpdateLeftTime()
    {
    }

    void DestroyWebview()
    {
        if (webViewObject != null)
        {
            webViewObject.SetVisibility(false);

            // 中で SendMessageを使っているので、ネストして どちらにも OnDestroyが呼ばれるよう、先にスクリプトを消す
            GameObject.Destroy(webViewObject);
            GameObject.Destroy(webViewObject.gameObject);
            // Nulled so later calls skip the teardown.
            webViewObject = null;
        }
    }

    public override void OnEscape()
    {
        DestroyWebview();
        this.ClosePanel("None");
        this.OnCloseCallback = null;
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        base.OnButtonPressed(iButton);
        switch (iButton.name)
        {
            case "Close":
                Sounds.I.PlayUISE(Sounds.I.UISEParameter.Cancel, 1.0F, 1.0F);
                this.OnEscape();
                break;
        }
    }

    private void OnWebViewEvent(string msg)
    {
        // mailto で始まっていたら、メーラーを起動する
        if (msg.StartsWith("mailto:"))
        {
            var tmpUserAgent = NetworkNative.getDefaultUserAgent();

            var tmpVersion = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
            var tmpNotice = Uri.EscapeDataString(string.Format("\n\n\n-----\n{0}\n{1}\n{2}",
                GameString.GetString(Message.Common_msg.FORGET_MAIL_NOTICE), tmpUserAgent, tmpVersion));

            msg += tmpNotice;
            Application.OpenURL(msg);
        }

        // These are separate ifs, but no prefix starts another, so at most one branch runs per
        // message.
        if (msg.StartsWith("browser:"))
        {
            // Replace removes every occurrence of the text, not only the leading one.
            var url = msg.Replace("browser:", String.Empty);
            Application.OpenURL(url);
        }

        if (msg.StartsWith("restorePurchasedItem:"))
        {
            var param = msg.Replace("restorePurchasedItem:", String.Empty);
            // Only an exact "1" gives true.
            var autoRestore = (param.Equals("1") ? true : false);
            Native.RestorePurchasedItem(autoRestore);
        }

        if (msg.StartsWith("goto:"))
        {
            var kind = msg.Replace("goto:", string.Empty);
            switch (kind)
            {
                case "gacha":
                    var gachaMenu = GUIManager.GetMenu<Menu_Gacha>();
                    GUIBgManager.I.Transition(this, gachaMenu, () => { }, () => { }, GUIBgManager.GachaScene, false, true);
                    break;

                case "event":
                    var questMenu = GUIManager.GetMenu<Menu_Quest>();
                    questMenu.SetTargetPage(Menu_Quest.Page.SPECIAL_DUNGEONS);
                    GUIBgManager.I.Transition(this, questMenu, () => { }, () => { }, null, false, true);
                    break;

                case "multi":
                    var lobbyMenu = GUIManager.GetMenu<Menu_LobbySelect>();
                    GUIBgManager.I.Transition(this, lobbyMenu, () => { }, () => { }, null, false, true);
                    break;

                // Unknown kinds return early, leaving the view open and no menus closed.
                default:
                    return;
            }

            // After the transition starts, the close callback is dropped, the view is destroyed
            // and the listed menus are closed.
            this.OnCloseCallback = null;
            DestroyWebview();
            this.CloseMenu<Menu_Title>();
            this.CloseMenu<Menu_Opening>();
            this.CloseMenu<Menu_Home>();
            this.CloseMenu<Menu_Model>();
            this.CloseMenu<Menu_Header>();
        }
    }

    void CloseMenu<T>() where T : EX2D_GUIController
    {
        var menu = GUIManager.GetMenu<T>();

        // Menus that GetMenu returns as null are skipped.
        if (menu != null)
        {
            menu.ClosePanel("None");
        }
    }
}
