/*
 * Opens a terms page in the Menu_WebView menu for the pressed button: Terms1, Terms2 and Terms3
 * each map to a fixed relative URL path and a localized title from GameString. Any other button
 * name does nothing.
 */
using UnityEngine;

public class TermsContract : MonoBehaviour {

	public void PressedButton(string buttonName)
	{
		if (buttonName == "Terms1") 
		{
            GUIManager.GetMenu <Menu_WebView>().OpenURL("/tos/currency",GameString.GetString(Message.Common_msg.TERMS_GEM));
		}
		else if (buttonName == "Terms2")
		{
            GUIManager.GetMenu<Menu_WebView>().OpenURL("/tos/commercial", GameString.GetString(Message.Common_msg.TERMS_SHIPPING));
		}
		else if (buttonName == "Terms3")
		{
            GUIManager.GetMenu<Menu_WebView>().OpenURL("/tos/found", GameString.GetString(Message.Common_msg.TERMS_PURCHASE_A13));
		}
	}
}
