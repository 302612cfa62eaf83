/*
 * Shows a ban notice whose body fills a localized template with the support mail address, and
 * switches between portrait and landscape groups. The mail button opens a prefilled mail with an
 * escaped subject and body. The terms button opens the agreement page in a web view. Any other
 * button closes the panel the same way the back key does, running m_OnClose once.
 */
using System;
using UnityEngine;

public class Menu_BAN : EX2D_GUIController
{
	[SerializeField]
	private EX2D_Button m_ButtonOK;

	[SerializeField]
	private EX2D_Button m_ButtonMail;

	[SerializeField]
	private TextMesh m_TextCaption;

	[SerializeField]
	private TextMesh m_TextBody;

	[SerializeField]
	private TextMesh m_TextMail;

	[SerializeField]
	private GameObject m_PortlaitGroup;

	[SerializeField]
	private GameObject m_LandscapeGroup;

	/// <summary>
	/// Run by OnEscape after the panel closes, then cleared, so a second escape does not run it
	/// again.
	/// </summary>
	public Action m_OnClose = null;

	protected override void LoadAPIData()
	{
		string text = GameString.GetString(Message.Common_msg.SYS_BAN);
		string text2 = GameString.GetString(Message.Common_msg.SYS_BAN_MAIL_ADDRESS);
		m_TextBody.text = string.Format(text, text2);
	}

	protected override void OnLoadedData()
	{
		OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		m_PortlaitGroup.SetActive(orientation == OrientationManager.Orientation.PORTRAIT);
		// Every orientation other than PORTRAIT shows the landscape group.
		m_LandscapeGroup.SetActive(orientation != OrientationManager.Orientation.PORTRAIT);
	}

	public override void OnEscape()
	{
		base.OnEscape();
		ClosePanel();
		if (m_OnClose != null)
		{
			m_OnClose();
			m_OnClose = null;
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		case "ButtonMail":
		{
			string text = GameString.GetString(Message.Common_msg.SYS_BAN_MAIL_ADDRESS);
			string value = Uri.EscapeDataString(GameString.GetString(Message.Common_msg.SYS_BAN_MAIL_SUBJECT));
			string text2 = GameString.GetString(Message.Common_msg.SYS_BAN_MAIL_BODY);
			string text3 = string.Empty;
			string text4 = string.Empty;
			// The body template receives five values in order: two empty strings, the local time,
			// another empty string and the native version name.
			string value2 = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			string text5 = string.Empty;
			string value3 = NetworkNative.getNativeVersionName();
			string value4 = Uri.EscapeDataString(string.Format(text2, text3, text4, value2, text5, value3));
			Application.OpenURL("mailto:" + text + "?subject=" + value + "&body=" + value4);
			break;
		}
		case "ButtonTerms":
			GUIManager.GetMenu<Menu_WebView>().OpenURL("/tos/agreement", GameString.GetString(Message.Common_msg.REG_AGREEMENT_CHECK_1));
			break;
		default:
			OnEscape();
			break;
		}
	}
}
