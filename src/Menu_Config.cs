/*
 * Shows the user's settings as on/off switch pairs, sends each change to the server, and runs the
 * serial-code redemption flow. LoadAPIData fetches the settings model into m_UserSettings, and
 * OnLoadedData opens the footer and draws every switch from it. A switch press changes
 * m_UserSettings locally and sends it through UpdateSetting; the success callback redraws the
 * switch and applies the setting, and the failure callback puts back the old value. The safety
 * switch hands over to Menu_ConfigPasswordDialog, which later calls back through
 * UpdateButtonOnOff. The serial flow runs list request, selection dialog, code input dialog, then
 * submit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Message;

public class Menu_Config : EX2D_GUIController
{
	/// <summary>
	/// Settings values are compared against these exact strings: anything other than "on" draws as
	/// off in SwitchChange.
	/// </summary>
	private const string ON = "on";
	private const string OFF = "off";
	
	/// <summary>
	/// Shared model: LoadAPIData fills it, UpdateButtonOnOff replaces it, PressSwitchButton changes
	/// it before sending, and UpdateSetting reads it to build the request.
	/// </summary>
	private UserSettingModel m_UserSettings;
	
	/// <summary>
	/// The footer lambdas call through these fields at press time, so setting them to null turns
	/// the footer buttons off and SetFooterCallback turns them back on.
	/// </summary>
	private Action OnEscapeFooter;
	private Action ShowHomeFooter;
	
	private bool m_errorOccured = false;
	
	private Dialog safetyoffDialog;
	private Dialog m_CurrentDialog;
	private int m_SelectedSerialCodeId;
	/// <summary>
	/// Enabled only while the stopper notice dialog is open, and hidden on every load.
	/// </summary>
	[SerializeField] private GameObject m_Collider;

	protected override void LoadAPIData()
	{
		// The connect count goes up before the request, and the callback raises either the success
		// count or the failure count.
		m_ConnectCount++;
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingModel>("/usersetting/my", (result) => {
			
			OperateSettingResponse(result, () => {
				m_UserSettings = result;
				m_LoadSuccessCount++;
			},()
			 => {
				m_LoadFailedCount++;
			});
		});
	}

	protected override void OnLoadedData()
	{
		gameObject.SetActive(true);
		m_Collider.SetActive(false);
		OpenFooter();
		GUIManager.SetFooterKey("Config");
		// Redraws all five switches from the model that LoadAPIData just stored.
		UpdateButtonOnOff (m_UserSettings);
	}

	private void OpenFooter()
	{
		// The footer gets wrappers rather than the methods themselves, so each press sees whatever
		// the fields hold at that moment.
		GUIManager.OpenFooter(this, 
		() => {
			if( OnEscapeFooter != null )
			{
				OnEscapeFooter();
			}
		}, 
		() => {
			if( ShowHomeFooter != null )
			{
				ShowHomeFooter();
			}
		} );
		
		// This runs after OpenFooter, which is fine because the wrappers read the fields only when
		// a footer button is pressed.
		SetFooterCallback();
	}
	
	private void SetFooterCallback()
	{
		OnEscapeFooter = () => OnEscape();
		ShowHomeFooter = () => ShowHome();
	}

	/// <summary>
	/// Public so the password dialog can hand over the server's new model after a safety change;
	/// this replaces m_UserSettings as well as redrawing.
	/// </summary>
	public void UpdateButtonOnOff(UserSettingModel settingModel)
	{
		m_UserSettings = settingModel;
		SwitchChange ("ButtonBgm", settingModel.setting.bgm);
		SwitchChange ("ButtonSound", settingModel.setting.sound);
		SwitchChange ("ButtonStopper", settingModel.setting.stopper);
		SwitchChange ("ButtonSafety", settingModel.setting.safety);
		SwitchChange ("ButtonRotation", settingModel.setting.autorotation);
	}
	
	protected override void OnPreClose()
	{
		GUIManager.CloseFooter();
	}

	public override void OnEscape()
	{
		Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Home>(), 
		()	=> {},
		null, "bg_02", false, true);
	}

	/// <summary>
	/// サーバにコンフィグデータを送る
	/// </summary>
	private void UpdateSetting(Action onSucceeded = null, Action onFailed = null) {
		
		// Only bgm, sound, stopper and autorotation are sent; safety goes through the password
		// dialog's own request instead.
		m_ConnectCount++;
		// Input stays off until the request completes, on success or on failure.
		ControllerEnabled = false;

		var parameters = new Dictionary<string, string> ();
		parameters.Add ("bgm", m_UserSettings.setting.bgm);
		parameters.Add ("sound", m_UserSettings.setting.sound);
		parameters.Add ("stopper", m_UserSettings.setting.stopper);
		parameters.Add ("autorotation", m_UserSettings.setting.autorotation);
		
		Singleton<HTTPRequest2>.I.RequestAPI<UserSettingModel>("/usersetting/replace", parameters, (result) => {
			OperateSettingResponse(result, () => {
				if( onSucceeded != null )
				{
					onSucceeded();
				}
								
				m_LoadSuccessCount++;
				ControllerEnabled = true;
				// The cached copy keeps the password value from the local model rather than the
				// one in the response.
				result.password = m_UserSettings.password;
				Singleton<LocalCacheManager>.I.UserSettings.Update(result);
				
				// The same cache update is registered again as Progress's close action.
				Progress.CloseAction = () => Singleton<LocalCacheManager>.I.UserSettings.Update(result);
				
			}, () => {
				
				ControllerEnabled = true;
				if( onFailed != null )
				{
					onFailed();
				}
				
				m_LoadFailedCount++;
				
			});
		});
	}

	/// <summary>
	/// Switch buttons sit under a parent named after the setting, for example
	/// ButtonBgm/DeactiveOff, so the parent name picks the setting and the button name picks the
	/// new value.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton) {
		switch (iButton.name) {
		case "DeactiveOn":
			PressSwitchButton(iButton.transform.parent.name, ON);
			break;
		case "DeactiveOff":
			PressSwitchButton(iButton.transform.parent.name, OFF);
			break;
		case "ButtonAdvance":
			ClosePanel();
			GUIManager.GetMenu<Menu_Advanced>().OpenPanel();
			break;
		case "ButtonSerial":
			GetSerialList();
			break;
		default:
			PressButton(iButton.transform.parent.name);
			break;
		}
	}
	/// <summary>
	/// Shows the lit half for the current state and leaves the opposite greyed button as the one to
	/// tap. For "on": ActiveOn and DeactiveOff are shown, DeactiveOn and ActiveOff are hidden, and
	/// tapping DeactiveOff sends "off".
	/// </summary>
	private void SwitchChange(string name, string onOff) {
		bool onIsActive = (onOff == ON) ? true : false;
		GameObject activeOnOff = base.gameObject.transform.FindChild("ConfigSwitches/" + name).gameObject;
		Transform activeOnOfftransform = activeOnOff.transform;
		activeOnOfftransform.FindChild("DeactiveOn").gameObject.GetComponent<EX2D_Button>().SetGrayScale(true);
		activeOnOfftransform.FindChild("DeactiveOff").gameObject.GetComponent<EX2D_Button>().SetGrayScale(true);

		activeOnOfftransform.FindChild("ActiveOn").gameObject.SetActive(onIsActive);
		activeOnOfftransform.FindChild("DeactiveOn").gameObject.SetActive(!onIsActive);
		activeOnOfftransform.FindChild("ActiveOff").gameObject.SetActive(!onIsActive);
		activeOnOfftransform.FindChild("DeactiveOff").gameObject.SetActive(onIsActive);
	}
	/// <summary>
	/// The local value changes before the request, so UpdateSetting sends the new value. onFailed
	/// flips it back through OppositeString, and the switch is only redrawn on success.
	/// </summary>
	private void PressSwitchButton(string name, string onOff) {
		Action onSucceeded = () => { };
		Action onFailed = null;
		switch (name) {
		case "ButtonBgm": // 音楽設定
			m_UserSettings.setting.bgm = onOff;
			onSucceeded = () => {
					SwitchChange(name, onOff);
					Singleton<Sounds>.I.BGMEnabled = (onOff == ON) ? true : false;
			};
			onFailed = () => {
					m_UserSettings.setting.bgm = OppositeString(onOff);
			};
			break;
		case "ButtonSound": // 効果音設定
			m_UserSettings.setting.sound = onOff;
			onSucceeded = () => {
					Singleton<Sounds>.I.SEEnabled = (onOff == ON) ? true : false;
					SwitchChange(name, onOff);
					// The click is played after sound effects are enabled, so turning sound on is
					// audible.
					Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click, 1.0f, 1.0f);
			};
			onFailed = () => {
					m_UserSettings.setting.sound = OppositeString(onOff);
			};
			break;
		case "ButtonStopper": // ストッパー設定
			m_UserSettings.setting.stopper = onOff;
			onSucceeded = () => {
				SwitchChange (name, onOff);
				string info = GameString.GetString(((onOff == ON)? "STOPPER_ON" : "STOPPER_OFF"));
				// Until the notice is dismissed, input, the footer buttons and the screen behind
				// are all blocked; the OK callback restores all three.
				ControllerEnabled = false;
				m_Collider.SetActive(true);
				OnEscapeFooter = null;
				ShowHomeFooter = null;
				Dialog.OKDialog(info, () => { SetFooterCallback(); m_Collider.SetActive(false); ControllerEnabled = true;});
			};
			onFailed = () => {
				m_UserSettings.setting.stopper = OppositeString(onOff);
			};
			break;
		case "ButtonSafety": // セーフティ設定
			// Safety is not changed here: the current settings are sent, and then the password
			// dialog opens set to the opposite of the current state. There is no onFailed, so
			// nothing is reverted.
			onSucceeded = () =>
			{
				Menu_ConfigPasswordDialog ConfigPasswordDialog = GUIManager.GetMenu<Menu_ConfigPasswordDialog>();
				if( m_UserSettings.setting.safety == OFF )
				{
					ConfigPasswordDialog.BootMode = Menu_ConfigPasswordDialog.BOOT_MODE.TO_ON;
				}
				else
				{	
					ConfigPasswordDialog.BootMode = Menu_ConfigPasswordDialog.BOOT_MODE.TO_OFF;
				}
				ConfigPasswordDialog.OpenPanel();
			};
			break;
		case "ButtonRotation": // 画面回転設定
			m_UserSettings.setting.autorotation = onOff;
			onSucceeded = () =>
			{
				SwitchChange(name, onOff);
				Singleton<OrientationManager>.I.EnableScreenAutoRotation(m_UserSettings.setting.autorotation.Equals(ON));
			};
			onFailed = () =>
			{
				m_UserSettings.setting.autorotation = OppositeString(onOff);
			};
			break;
		// Unknown names return before any request is sent.
		default:
			return;
		}
		UpdateSetting(onSucceeded, onFailed);
	}
	public void PressButton(string name) {
		switch (name) {
		case "ButtonCache":		// 削除選択
                // Input stays off across both dialogs and comes back on after NO or after the
                // completion OK.
                ControllerEnabled = false;
				Dialog.Open("None", GameString.GetString(Message.Common_msg.CONFIG_CACHE_YN), EX2D_DialogType.YESNO,
					(type) => {
						if (type == EX2D_DialogButtonType.YES) {
							Cache.DeleteCache();
                            Singleton<ResourceManager>.I.DiskError = false;
							Dialog.Open("None", GameString.GetString(Message.Common_msg.CONFIG_CACHE_COMPLETE), 
								EX2D_DialogType.OK, (type_ok) => {
                                    ControllerEnabled = true;
                                }, null);
						}
						else {
							ControllerEnabled = true;
						}
					}, null);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Changes only the local model and the switch; no request is sent.
	/// </summary>
	public void ChangeSafety(bool on)
	{
		if( on )
		{
			m_UserSettings.setting.safety = ON;
			SwitchChange("ButtonSafety", ON);
		}
		else
		{
			m_UserSettings.setting.safety = OFF;
			SwitchChange("ButtonSafety", OFF);
		}
	}

	private void DialogCallback(EX2D_DialogButtonType btn)
	{
		if( btn == EX2D_DialogButtonType.YES )
		{
			
		}
	}

	/// <summary>
	/// On NONE only onSuccess runs. On any other code the error dialog opens and onFail runs at
	/// once, not when the dialog closes. ERR_UNKNOWN returns to the title screen once the dialog is
	/// dismissed.
	/// </summary>
	private void OperateSettingResponse(UserSettingModel result, Action onSuccess, Action onFail = null)
	{
		Debug.Log(result.GetErrorCode().ToString());
		switch(result.GetErrorCode())
		{
		case ErrorCode.NONE:
			if( onSuccess != null )
			{
				onSuccess();
			}
			return;
		default:
			break;
		}
		
		Dialog.ErrorDialog(result, (errorCode) => {
			if( errorCode == ErrorCode.ERR_UNKNOWN )
			{
				ReturnTitle();
			}
		} );
		if(onFail != null )
		{
			onFail();
		}
	}

	/// <summary>
	/// Serial
	/// </summary>
	
	public void GetSerialList()
	{
		// Unlike the settings requests, this does not touch the connect or load counters.
		Singleton<HTTPRequest2>.I.RequestAPI<SerialsModel>("/serial/list", (response) =>
            {
				OperateSerialResponse(response, ()=>{
			          ShowSerialIDList(response.serials);
			        });});
	}

	private void ShowSerialIDList(List<SerialModel> serials)
	{
		// A null or empty list shows the not-found dialog and stops.
		if(serials == null || serials.Count <= 0)
		{
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SERIAL_CODE_NOT_FOUND
				), EX2D_DialogType.OK, null, null);
			return;
		}
		
		// endDate is read as Unix seconds. For example, 86400 becomes 1970-01-02 00:00 UTC and is
		// then shown in local time.
		DateTime d_base = new DateTime(1970, 1, 1, 0, 0, 0,DateTimeKind.Utc);
		Dictionary<int, string> choices = new Dictionary<int, string>();
		foreach(var input in serials)
		{
			DateTime endDate = d_base.AddSeconds(input.endDate).ToLocalTime();
			string endDateString = endDate.ToString(GameString.GetString(Message.Common_msg.FORMAT_DATETIME));
			
			string itemString = "<color=cyan>"+ input.name +"</color>";
			itemString += "\n" + string.Format(GameString.GetString(Message.Common_msg.UNTIL), endDateString);
			
			// Each choice is keyed by the serial's id and shows its name plus an "until" line.
			choices.Add((int)input.id, itemString);
		}
		
		Dialog.SelectionDialog(GameString.GetString(Message.Common_msg.SERIAL), GameString.GetString(Message.Common_msg.SERIAL_SELECTION
				), GameString.GetString(Message.Common_msg.SERIAL_DESCRIPTION), choices, 
			(buttonType, message, selectedIndex) => 
			{ 
				// selectedIndex is used as a position in serials; -1 means nothing was chosen.
				if(selectedIndex > -1)
				{
					m_SelectedSerialCodeId = serials[selectedIndex].id;
					// The dialog is kept so OnSerialCodeInput can read its InputText.
					m_CurrentDialog = Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SERIAL)+"\n"+message, 
						EX2D_DialogType.INPUT_YESNO, OnSerialCodeInput,	GameString.GetString(Message.Common_msg.SERIAL_ONLY_ONCE_WARNING));
				}
			} );
	}

	private void OnSerialCodeInput(EX2D_DialogButtonType buttonType)
	{
		// OK and YES both submit; any other button does nothing.
		if(buttonType == EX2D_DialogButtonType.OK || buttonType == EX2D_DialogButtonType.YES)
		{
			var serialInputString = m_CurrentDialog.InputText;
			// Empty input shows an error and sends no request.
			if(string.IsNullOrEmpty(serialInputString))
			{
				Dialog.ErrorDialog(Message.error_msg.ERR_SERIAL_EMPTY_CODE);
				return;
			}
			var parameters = HTTP.MakePostParams2(
					 "id", m_SelectedSerialCodeId.ToString(),
					 "code", serialInputString);
			Singleton<HTTPRequest2>.I.RequestAPI<SerialsModel>("/serial/input", parameters, (response) =>
			        {
						OperateSerialResponse(response, ()=>{
			          	ShowSuccessInputSerialDialog();
				        });
			});
		}
	}

	private void ShowSuccessInputSerialDialog()
	{
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SERIAL_CODE_SUCCESS
			) + "\n" + GameString.GetString(Message.Common_msg.NOTICE_PRESENT), 
			EX2D_DialogType.OK, null, null);
	}
	
	/// <summary>
	/// Unlike OperateSettingResponse, onFail runs inside the error dialog callback, so only after
	/// the dialog is dismissed.
	/// </summary>
	private void OperateSerialResponse(SerialsModel response, Action onSuccess, Action onFail = null)
	{
		switch(response.GetErrorCode())
		{
		case ErrorCode.NONE:
			if( onSuccess != null )
			{
				onSuccess();
			}
			return;
		default:
			break;
		}
		
		Dialog.ErrorDialog(response, (errorCode) => {
			
			if(onFail != null )
			{
				onFail();
			}
			
			if( errorCode == ErrorCode.ERR_UNKNOWN )
			{
				ReturnTitle();
			}
		} );
	}
	
	
	/// <summary>
	/// Flips "on" and "off"; any other value logs an error and returns null.
	/// </summary>
	private string OppositeString(string onOff) {
		if (onOff == ON) {
			return OFF;
		}
		if (onOff == OFF) {
			return ON;
		}
		Debug.LogError("Need 'on' or 'off'!");
		return null;
	}
}
