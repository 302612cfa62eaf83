/*
 * Asks for a password to turn safety on or off. Menu_Config sets BootMode and then opens the
 * panel. LoadAPIData clears the cached settings and reads them again. OnLoadedData lays out the
 * password groups by mode and by whether a password already exists. Save checks the input, posts
 * /usersetting/replacepassword, updates the cache, refreshes Menu_Config's switch and closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_ConfigPasswordDialog : EX2D_GUILayer
{
	/// <summary>
	/// The safety state being switched to.
	/// </summary>
	public enum BOOT_MODE
	{
		TO_OFF,
		TO_ON
	}
	
	/// <summary>
	/// The keyboard that is open now. Any button press closes it before doing anything else.
	/// </summary>
	private Keyboard m_CurrentKeyboard;
	
	GameObject m_CurrentPasswordGroup;
	GameObject m_NewPasswordGroup;
	
	Keyboard m_CurrentPasword;
	Keyboard m_NewPassword;
	Keyboard m_ConfirmPassword;

	private Transform CacheTrans;
	public TextMesh m_LabelNewConfirmPassword;
	public TextMesh m_LabelNewPassword;
	
	/// <summary>
	/// Layout positions used by OnLoadedData for the three-row, two-row and one-row forms.
	/// </summary>
	public Vector3 NewPasswordPosition3Column;
	public Vector3 NewPasswordPosition2Column;
	public Vector3 PasswordPosition1Column;
	
	private UserSettingModel m_UserSetting;
	
	private BOOT_MODE m_BootMode; 
	
	public BOOT_MODE BootMode
	{
		get { return m_BootMode; }
		set { m_BootMode = value; }
	}
	
	void Awake(){
		CacheTrans = transform;
		m_CurrentPasswordGroup = CacheTrans.FindChild("CurrentPassword").gameObject;
		m_NewPasswordGroup = CacheTrans.FindChild("NewPassword").gameObject;
		
		m_CurrentPasword = CacheTrans.FindChild("CurrentPassword/KeyboardCurrentPassword").GetComponent<Keyboard>();
		m_NewPassword = CacheTrans.FindChild("NewPassword/KeyboardNewPassword").GetComponent<Keyboard>();
		m_ConfirmPassword = CacheTrans.FindChild("NewPassword/KeyboardNewConfirmPassword").GetComponent<Keyboard>();

	}

	protected override void LoadAPIData()
	{
		// The cache is cleared before get is called, and the failure callback is empty, so a
		// failed read leaves only the connect count raised.
		Singleton<LocalCacheManager>.I.UserSettings.Clear();
		
		m_ConnectCount++;

		Singleton<LocalCacheManager>.I.UserSettings.get( 
			(setting) => {
				m_UserSetting = setting;
				m_LoadSuccessCount++;				
			}, 
			()=>{});
	}
	
	protected override void OnLoadedData(){
		
		m_CurrentPasword.Clear();
		m_NewPassword.Clear();
		m_ConfirmPassword.Clear();
		
		base.gameObject.SetActive(true);
		// These are defaults that the mode branches below override.
		m_CurrentPasswordGroup.gameObject.SetActive(false);
		m_NewPasswordGroup.SetActive(true);
		
		if( m_BootMode == BOOT_MODE.TO_OFF )
		{
			m_CurrentPasswordGroup.SetActive(true);
			m_NewPasswordGroup.SetActive(false);
			m_CurrentPasswordGroup.transform.localPosition = PasswordPosition1Column;
		}
		else
		{
			// With an existing password, the current, new and confirm rows are shown (three-row
			// layout); otherwise only new and confirm (two-row layout).
			if(m_UserSetting.password)
			{
				m_CurrentPasswordGroup.gameObject.SetActive(true);
				m_CurrentPasswordGroup.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
				
				m_NewPasswordGroup.gameObject.SetActive(true);
				m_NewPasswordGroup.transform.localPosition = NewPasswordPosition3Column;
			}
			else
			{
				m_CurrentPasswordGroup.gameObject.SetActive(false);
				m_NewPasswordGroup.gameObject.SetActive(true);
				
				m_NewPasswordGroup.transform.localPosition = NewPasswordPosition2Column;
			}	
		}
		CheckInputModal();
	}
		
	protected override void Save()
	{
		if(m_BootMode == BOOT_MODE.TO_OFF)
		{
			// TO_OFF checks only the current password. TO_ON checks new and confirm and then
			// requires them to match.
			if(m_CurrentPasword.IsEmpty() || m_CurrentPasword.CheckLength(4) || m_CurrentPasword.CheckAlpabet() == false)
			{
				// error
				Dialog.OKDialog(Message.Common_msg.SAFETY_ERROR_PASSWORD_0001);
				return;
			}
		}
		else
		{
			if( m_NewPassword.IsEmpty() || m_NewPassword.CheckLength(4) || m_NewPassword.CheckAlpabet() == false)
			{
				// error
				Dialog.OKDialog(Message.Common_msg.SAFETY_ERROR_PASSWORD_0003);
				return;
			}
			
			if( m_ConfirmPassword.IsEmpty() || m_ConfirmPassword.CheckLength(4) || m_ConfirmPassword.CheckAlpabet() == false)
			{
				// error
				Dialog.OKDialog(Message.Common_msg.SAFETY_ERROR_PASSWORD_0002);
				return;
			}
			
			if(m_ConfirmPassword.GetText() != m_NewPassword.GetText())
			{
				// error
				Dialog.OKDialog(Message.Common_msg.SAFETY_ERROR_PASSWORD_COMPARE);

				return;
			}
		}
		
		var parameters = new Dictionary<string, string> ();
		if(m_BootMode == BOOT_MODE.TO_OFF)
		{
			parameters.Add("status","off");
			parameters.Add("nowpassword", m_CurrentPasword.GetText());
		}
		else
		{
			parameters.Add("status","on");
			// nowpassword is sent in TO_ON too. When no password exists, its group is hidden and
			// its text was cleared on load.
			parameters.Add("nowpassword", m_CurrentPasword.GetText());
			parameters.Add("newpassword", m_NewPassword.GetText());
			parameters.Add("confirmpassword", m_ConfirmPassword.GetText());
		}

		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingModel>("/usersetting/replacepassword", parameters, (m) => {
			
			OperateSettingResponse(m, 
				() => {
				{
					// On success the cache and the local model take the server's result before the
					// confirmation dialog opens.
					Singleton<LocalCacheManager>.I.UserSettings.Update(m);
					m_UserSetting = m;
					
					if( m_BootMode == BOOT_MODE.TO_ON )
					{
						Dialog.OKDialog(Message.Common_msg.SAFETY_ON, () => {
							// Menu_Config's switches are refreshed only after OK, and then the
							// panel closes.
							GUIManager.GetMenu<Menu_Config>().UpdateButtonOnOff(m);
							_ClosePanel();
						});
					}
					else
					{
						Dialog.OKDialog(Message.Common_msg.SAFETY_OFF, () => {
							GUIManager.GetMenu<Menu_Config>().UpdateButtonOnOff(m);
							_ClosePanel();
						});
					}
				}}, () => {
					
				});
		});

	}
	
	protected override void OnPreClose ()
	{	
		ResetInputModal();
		// Turns the footer's input back on whenever this panel closes.
		GUIManager.GetMenu<Menu_Footer>().ControllerEnabled = true;
	}
	
	public override void OnButtonPressed (EX2D_Button iButton) {
		
		if(m_CurrentKeyboard != null)
		{
			// Closing with an empty string makes sure only one keyboard is open at a time.
			m_CurrentKeyboard.Close(string.Empty);
			Debug.Log("Close");
		}
		
		switch (iButton.name) {
		case "ButtonCancel":
			_ClosePanel();
			break;
		case "ButtonSend":
			Save();
			break;
		case "KeyboardCurrentPassword":
			m_CurrentKeyboard = iButton.GetComponent<Keyboard>();
			// Only a SUCCESS result writes the text, but the current-keyboard field is cleared
			// whatever the result.
			m_CurrentKeyboard.Open((result, text) => {
				if(result == Keyboard.RESULT.SUCCESS)
				{
					m_CurrentPasword.SetText(text);
				}
				m_CurrentKeyboard = null;
			});
			break;
		case "KeyboardNewPassword":
			m_CurrentKeyboard = iButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open((result, text) => {
				if(result == Keyboard.RESULT.SUCCESS)
				{
					m_NewPassword.SetText(text);
				}
				m_CurrentKeyboard = null;
			});
			break;
		case "KeyboardNewConfirmPassword":
			m_CurrentKeyboard = iButton.GetComponent<Keyboard>();
			m_CurrentKeyboard.Open((result, text) => {
				if(result == Keyboard.RESULT.SUCCESS)
				{
					m_ConfirmPassword.SetText(text);
				}
				m_CurrentKeyboard = null;
			});
			break;
		}
	}

    /// <summary>
    /// onFail runs straight away, not when the error dialog closes; ERR_UNKNOWN returns to the
    /// title screen once the dialog is dismissed.
    /// </summary>
    private void OperateSettingResponse(UserSettingModel result, System.Action onSuccess, System.Action onFail = null)
    {
        Debug.Log(result.GetErrorCode().ToString());
        switch (result.GetErrorCode())
        {
            case ErrorCode.NONE:
                if (onSuccess != null)
                {
                    onSuccess();
                }
                return;
            default:
                break;
        }

        Dialog.ErrorDialog(result, (errorCode) =>
        {
            if (errorCode == ErrorCode.ERR_UNKNOWN)
            {
                ReturnTitle();
            }
        });
        if (onFail != null)
        {
            onFail();
        }
    }
}
