/*
 * Opens a web view on the server's debug API list page when the panel opens, and removes it on
 * escape or the Close button. Most overrides only forward to the base controller. Each OnOpened
 * creates a new WebViewObject and passes it the cookie name and value from CookieManager before
 * loading the page.
 */
using UnityEngine;

public class Menu_WebDebug : EX2D_GUIController
{
    public Rect WebViewViewport;

    public WebViewObject webViewObject;

    public override void Open(string animationName)
    {
        base.Open(animationName);
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
    }

    public override void Close(string animationName)
    {
        base.Close(animationName);
    }

    protected override void PlayCloseAnimation(string animationName)
    {
        base.PlayCloseAnimation(animationName);
    }

    public override void OnClosed()
    {
        base.OnClosed();
    }

    public override void OnOpened()
    {
        base.OnOpened();

        // A new GameObject is made on every open; only OnEscape destroys it.
        webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
        webViewObject.Init(
            (msg) =>
            {
                // Messages from the page's JavaScript are only logged.
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
            });
        webViewObject.SetCookie(HTTP.GetHost(), CookieManager.I.getPtCookieName(), CookieManager.I.GetPtCookieValue());
        webViewObject.LoadURL("http://" + HTTP.GetHost() + "/debug/apilist");
        webViewObject.SetVisibility(true);
        // WebViewViewport holds screen fractions: x and y set the left and top margins, and right
        // and bottom get what is left after x + width and y + height. Example: x 0.1 and width 0.8
        // on a 1000-px-wide screen give 100 px on each side.
        webViewObject.SetMargins(
            (int)(WebViewViewport.x * Screen.width),
            (int)(WebViewViewport.y * Screen.height),
            (int)((1 - WebViewViewport.width - WebViewViewport.x) * Screen.width),
            (int)((1 - WebViewViewport.height - WebViewViewport.y) * Screen.height)
        );
    }

    protected override void OnUpdateSub()
    {
        base.OnUpdateSub();
    }

    public void UpdateLeftTime()
    {
    }

    public override void OnEscape()
    {
        // The null check makes a second call skip straight to Close.
        if (webViewObject != null)
        {
            webViewObject.SetVisibility(false);
            Object.Destroy(webViewObject.gameObject);
            webViewObject = null;
        }
        this.Close("None");
    }

    public override void OnButtonTouched(EX2D_Button iButton)
    {
        base.OnButtonTouched(iButton);
        // Only a button named "Close" is handled; any other name does nothing beyond the base
        // call.
        switch (iButton.name)
        {
            case "Close":
                this.OnEscape();
                break;
        }
    }
}
