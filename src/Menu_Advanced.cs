/*
 * Drives the settings screen for registering and managing an advanced account, either with a mail
 * address, password and secret question or with a Google account found on the device. A STATE
 * value records which panel group is showing. Each transition first hides every group through
 * PreStateChange, then sets the state and shows one group. OnButtonPressed routes presses by
 * GameObject name: it either switches panels or opens a Keyboard whose callback checks the text
 * and stores it in an m_ field. OK and the change buttons check those fields again and post them
 * to a server endpoint; every response passes through OperateRegisterResponse, whose success
 * dialog returns through OnEscape, which maps each state to its previous panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_Advanced : EX2D_GUIController
{
	// NOTE : State
	public enum STATE
	{
		/// <summary>
		/// Screen states. OnPressedButtonOK and OnEscape switch on these, and each panel transition
		/// sets exactly one of them.
		/// </summary>
		NONE,
		NOTICE,
		SELECT_TYPE,
		MAIL,
		SELECT_QUESTION,
		GOOGLE,
		GOOGLE_PASSWORD,
		ALREADY_ADVANCED_MAIL,
		ALREADY_ADVANCED_GOOGLE,
		CHANGE_PASSWORD,
		CHANGE_SECRET,
		DIALOG,
		MAX
	}

	/// <summary>
	/// The current panel state. It keeps its serialized value until the cache callback in
	/// OnLoadedData picks NOTICE or an already-advanced state.
	/// </summary>
	[SerializeField]
	private STATE m_state;

	/// <summary>
	/// Input limits. Mail text longer than 32 characters is rejected on entry. Passwords must be 6
	/// to 32 characters inclusive, so 5 is refused and 6 accepted. TEXT_MAX_LEN caps displayed mail
	/// or account text through TrimmingText and the Google selector.
	/// </summary>
	public static readonly int MAILADDRESS_MAX_LEN = 32;
	public static readonly int PASSWORD_MIN_LEN = 6;
	public static readonly int PASSWORD_MAX_LEN = 32;
	public static readonly int TEXT_MAX_LEN = 25;

	// NOTE : Member
	private Transform m_CacheTrans;
	/// <summary>
	/// Panel groups looked up by child name in Awake. PreStateChange hides them together with the
	/// serialized panels below.
	/// </summary>
	private GameObject m_NoticeGroup;
	private GameObject m_SelectGroup;
	private GameObject m_MailAdvancedGroup;
	private GameObject m_QuestionGroup;
	private GameObject m_GoogleAccountGroup;

	/// <summary>
	/// Panels assigned in the inspector. PreStateChange hides each of them, and the change-button
	/// cases in OnButtonPressed show one at a time.
	/// </summary>
	[SerializeField]
	private GameObject m_ChangePasword;
	[SerializeField]
	private GameObject m_ChangeSecret;
	[SerializeField]
	private GameObject m_GoogleAccountSetPassword;
	[SerializeField]
	private GameObject m_MailChangeSelect;
	[SerializeField]
	private GameObject m_GoogleAccount;
	[SerializeField]
	private GameObject m_GoogleChangePasword;

	/// <summary>
	/// The label of the chosen question on the registration panel. SubmitAdvancedUserRegister
	/// treats an empty label as "no question chosen".
	/// </summary>
	private TextMesh m_QuestionText;
	[SerializeField]
	private TextMesh m_QuestionChangeText;
	[SerializeField]
	private TextMesh m_MailMessage;
	[SerializeField]
	private TextMesh m_GoogleMessage;
	/// <summary>
	/// The dropdown listing device Google accounts. Awake sets it up only when the account list is
	/// not null.
	/// </summary>
	private EX2D_Select m_SelectGoogleAccount;

	/// <summary>
	/// The latest accepted keyboard entries. Each is written only when a Keyboard callback accepts
	/// the text, and is reset when its panel is opened.
	/// </summary>
	private string m_Mail;
	private string m_Password = String.Empty;
	private string m_Password2 = String.Empty;
	private string m_CurrentPassword = String.Empty;
	private string m_Answer;
	/// <summary>
	/// The secret question id sent to the server. It starts at 1, and the buttons ButtonQuestion1
	/// to ButtonQuestion4 overwrite it with 1 to 4.
	/// </summary>
	private int m_Question = 1;
	/// <summary>
	/// Sent as "type" to setgooglepassword. SubmitGoogleChangePassword sets it to "change" when a
	/// Google password already exists, otherwise to "first".
	/// </summary>
	private string m_Type = "first";
	[SerializeField]
	private int m_GoogleAccountIndex = -1;
	[SerializeField]
	private GoogleAccountsModel m_GoogleAccounts;

	// NOTE : Event
	public void Awake()
	{
		// Child lookups by path. If a named child is missing, FindChild yields null and the
		// .gameObject or GetComponent access throws.
		m_CacheTrans = transform;
		m_NoticeGroup = m_CacheTrans.FindChild("GroupNotice").gameObject;
		m_SelectGroup = m_CacheTrans.FindChild("GroupAdvancedSelect").gameObject;
		m_MailAdvancedGroup = m_CacheTrans.FindChild("GroupAdvancedMail").gameObject;
		m_QuestionGroup = m_CacheTrans.FindChild("GroupQuestionSelect").gameObject;
		m_GoogleAccountGroup = m_CacheTrans.FindChild("GroupGoogleAccountSelect").gameObject;

		m_SelectGoogleAccount = m_GoogleAccountGroup.transform.FindChild("ButtonSelectGoogleAccount").GetComponent<EX2D_Select>();
		m_QuestionText = m_CacheTrans.FindChild("GroupAdvancedMail/InputQuestion/Text").GetComponent<TextMesh>();

		// The account list can be null. In that case the selector is never set up,
		// m_GoogleAccountIndex stays -1 and Google registration cannot submit.
		m_GoogleAccounts = NetworkNative.getGoogleAccounts();
		if (m_GoogleAccounts != null)
		{
			// Items keep the order of googleAccounts, so the index the selector reports indexes
			// straight back into the same list when submitting.
			List<string> items = m_GoogleAccounts.googleAccounts.Select(c => c.name).ToList();
			m_SelectGoogleAccount.Setup(GameString.GetString(Message.Common_msg.ADVANCED_REGISTER_GOOGLE), items, (index, name) => {m_GoogleAccountIndex = index;}, null, TEXT_MAX_LEN);
		}
	}

	protected override void LoadAPIData()
	{
		base.LoadAPIData();

		HideTitle();
	}

	protected override void OnLoadedData()
	{
		// The footer's back action goes to OnEscape, and its home action leaves this menu.
		GUIManager.OpenFooter(this, this.OnEscape, () => { this.ShowHome(null,false); });

		bool isAdvancedUser = false;
		bool isAdvancedUserGoogle = false;
		// Controller input stays disabled while the cached extension data is fetched, and is
		// re-enabled inside the callback before the first panel is chosen.
		ControllerEnabled = false;
		Singleton<LocalCacheManager>.I.MyExt.get(ext => {
			isAdvancedUser = ext.myExt.isAdvancedUser;
			isAdvancedUserGoogle = ext.myExt.isAdvancedUserGoogle;
			ControllerEnabled = true;
			// Either registration flag counts as advanced. The setting is stored and the
			// already-registered screen is shown; otherwise the notice panel opens.
			if (isAdvancedUser || isAdvancedUserGoogle)
			{
				Singleton<UserSettings>.I.IsAdvanced = true;
				this.ToAlreadyAdvanced();
			}
			else
			{
				this.ToNotice();
			}
		});
	}

	// NOTE : EX2D_GUIController
	public override void Close(string animationName)
	{
		// NOTE : 閉じる
		base.Close (animationName);
	}

	/*
	アドバンスユーザ設定
	*/

	// NOTE : アンサー設定
	public void SetAnswer(int questionId)
	{
		// Stores the id and shows its localized text, whose key is built from the id: 3 gives
		// "ADVANCED_SECRET_Q3".
		m_Question = questionId;
		m_QuestionText.text = GameString.GetString("ADVANCED_SECRET_Q" + questionId);
	}
	/// <summary>
	/// Same as SetAnswer, but writes the label on the change-secret panel, so the registration
	/// panel's label is left alone.
	/// </summary>
	public void SetChangeAnswer(int questionId)
	{
		m_Question = questionId;
		m_QuestionChangeText.text = GameString.GetString("ADVANCED_SECRET_Q" + questionId);
	}

	// NOTE : OK取消処理
	private void OnPressedButtonOK()
	{
		// Only three states react to OK. NOTICE advances to type selection, and MAIL and GOOGLE
		// submit their forms; other states ignore it.
		switch(m_state)
		{
		case STATE.NOTICE:
			this.ToSelect();
			break;
		case STATE.MAIL:
			this.SubmitAdvancedUserRegister();
			break;
		case STATE.GOOGLE:
			this.SubmitGoogleAccountRegister();
			break;
		default:
			break;
		};
	}
	private void OnPressedButtonCancel()
	{
		// Cancel behaves exactly like the back action.
		this.OnEscape();
	}

	// NOTE : API
	private void SubmitGoogleAccountRegister()
	{
		// No account is picked yet, so the press is ignored without a dialog.
		if (m_GoogleAccountIndex == -1)
		{
			return;
		}

		// The name and key come from the same list entry, so they always describe one account.
		string account = m_GoogleAccounts.googleAccounts[m_GoogleAccountIndex].name;
		string accountKey = m_GoogleAccounts.googleAccounts[m_GoogleAccountIndex].key;
		Debug.Log("GoogleAccount:" + account);
		// On success the cached data is refreshed and the Google completion dialog opens.
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/register/creategoogleaccount",
		                                                   HTTP.MakePostParams2("account", account, "accountKey", accountKey),
		                                                   (ResponseModel responce) =>
		                                                   {
			this.OperateRegisterResponse(responce, () => { this.ShowCompleteGoogleAdvancedOKDialog(); });
		});
	}
	private void SubmitAdvancedUserRegister()
	{
		// Checks run in this order. The first failure shows its error and returns, so the user
		// sees one problem at a time.
		if (String.IsNullOrEmpty(m_Mail))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL);
			return;
		}
		if (String.IsNullOrEmpty(m_Password))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_GOOGLE_ACCOUNT_NON_PASSWORD);
			return;
		}
		if (String.IsNullOrEmpty(m_Password2))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM);
			return;
		}
		if (m_Password != m_Password2)
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT);
			return;
		}
		// A question counts as chosen only when its label has text. m_Question alone is not
		// enough, because it defaults to 1.
		if (String.IsNullOrEmpty(m_QuestionText.text) || m_Question == 0)
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_SELECTED);
			return;
		}
		if (String.IsNullOrEmpty(m_Answer))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER);
			return;
		}

		// The format check is repeated from the keyboard step. It needs an '@' that is not the
		// last character and no '¥'. For example "a@b" passes, while "ab@" fails because atPos 2
		// equals Length-1.
		int atPos = m_Mail.IndexOf('@');
		int yenPos = m_Mail.IndexOf('¥');
		if (atPos < 0 || atPos == m_Mail.Length - 1 || yenPos >= 0)
		{
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_ERROR_MAIL), EX2D_DialogType.OK, type =>
			{
				// NOTE : OKのみ
			});
			return;
		}

		// Posts the five form fields. The question id goes as a string such as "2"; on success the
		// mail completion dialog opens.
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/register/createslingshotaccount",
		                                                   HTTP.MakePostParams2("email", m_Mail,
		                                                                       "password", m_Password,
		                                                                       "confirmPassword", m_Password2,
		                                                                       "secretQuestionType", m_Question.ToString(),
		                                                                       "secretQuestionAnswer", m_Answer),
		                                                   (ResponseModel responce) =>
		                                                   {
			this.OperateRegisterResponse(responce, () => { this.ShowCompleteAdvancedOKDialog(); });
		});
	}

	// NOTE : 再設定関連
	private void SubmitMailChangePassword()
	{
		// Checks for changing the mail password. The current password is required, and the two new
		// entries must match.
		if (String.IsNullOrEmpty(m_Password))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM);
			return;
		}
		if (m_Password != m_Password2)
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT);
			return;
		}
		if (String.IsNullOrEmpty(m_CurrentPassword))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD);
			return;
		}
		
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/advanced/changepassword",
		                                                   HTTP.MakePostParams2("currentPassword", m_CurrentPassword,
		                                                                       "newPassword", m_Password,
		                                                                       "newPasswordConfirm", m_Password2),
		                                                   (ResponseModel responce) =>
		                                                   {
			OperateRegisterResponse(responce, () => { this.ShowCompleteChangeOKDialog(); });
		});
	}
	private void SubmitMailChangeSecret()
	{
		// The question id and answer are posted as they stand. Success shows the shared
		// change-complete dialog.
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/advanced/changesecretquestion",
		                                                   HTTP.MakePostParams2("secretQuestionType", m_Question.ToString(),
		                                                                       "secretQuestionAnswer", m_Answer),
		                                                   (ResponseModel responce) =>
		                                                   {
			OperateRegisterResponse(responce, () => { this.ShowCompleteChangeOKDialog(); });
		});
	}
	private void SubmitGoogleChangePassword()
	{
		if (String.IsNullOrEmpty(m_Password))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT_NON_PASSWORD_CONFIRM);
			return;
		}
		if (m_Password != m_Password2)
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT);
			return;
		}

		// The flag stays false unless the cache callback has run by the time of the checks below,
		// so it decides both the required fields and the request type.
		bool isSetGooglePassword = false;
		Singleton<LocalCacheManager>.I.MyExt.get(ext => {isSetGooglePassword = ext.myExt.isSetGooglePassword;});

		// A current password is demanded only when a Google password already exists. A first-time
		// set needs only the new pair.
		if (isSetGooglePassword && String.IsNullOrEmpty(m_CurrentPassword))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_CHANGE_PASSWORD_NON_CURRENT_PASSWORD);
			return;
		}

		if (isSetGooglePassword)
		{
			m_Type = "change";
		}
		else
		{
			m_Type = "first";
		}

		// For type "first", currentPassword is posted with whatever it holds; the panel-opening
		// case resets it to empty only when a Google password exists.
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/advanced/setgooglepassword",
		                                                    HTTP.MakePostParams2("type", m_Type,
		                                                                        "currentPassword", m_CurrentPassword,
		                                                                        "newPassword", m_Password,
		                                                                        "newPasswordConfirm", m_Password2),
		                                                    (ResponseModel responce) =>
		                                                    {
			this.OperateRegisterResponse(responce, () => { this.ShowCompleteGoogleChangeOKDialog(); });
		});
	}

	private void ShowCompleteAdvancedOKDialog()
	{
		// Setting DIALOG makes the OnEscape call after OK rebuild the already-registered screen
		// through ToAlreadyAdvanced. The registration dialogs also mark the user as advanced
		// first.
		m_state = STATE.DIALOG;
		
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_OK), EX2D_DialogType.OK, button =>
		{
			if (button == EX2D_DialogButtonType.OK)
			{
				Singleton<UserSettings>.I.IsAdvanced = true;
				this.OnEscape();
			}
		});
	}

	private void ShowCompleteGoogleAdvancedOKDialog()
	{
		m_state = STATE.DIALOG;
		
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_OK), EX2D_DialogType.OK, button =>
		{
			if (button == EX2D_DialogButtonType.OK)
			{
				Singleton<UserSettings>.I.IsAdvanced = true;
				this.OnEscape();
			}
		});
	}

	private void ShowCompleteChangeOKDialog()
	{
		// Password and secret change dialogs set DIALOG as well, but leave the IsAdvanced setting
		// as it is.
		m_state = STATE.DIALOG;
		
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SAFETY_SUB), EX2D_DialogType.OK, button =>
		{
			if (button == EX2D_DialogButtonType.OK)
			{
				this.OnEscape();
			}
		});
	}

	private void ShowCompleteGoogleChangeOKDialog()
	{
		m_state = STATE.DIALOG;
		
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.SAFETY_SUB), EX2D_DialogType.OK, button =>
		{
			if (button == EX2D_DialogButtonType.OK)
			{
				this.OnEscape();
			}
		});
	}

	/// <summary>
	/// Hides all eleven panel groups. Every transition calls this first, so at most the one group
	/// it then activates is visible.
	/// </summary>
	private void PreStateChange()
	{
		m_NoticeGroup.SetActive(false);
		m_SelectGroup.SetActive(false);
		m_MailAdvancedGroup.SetActive(false);
		m_QuestionGroup.SetActive(false);
		m_GoogleAccountGroup.SetActive(false);
		m_GoogleAccount.SetActive(false);
		m_GoogleAccountSetPassword.SetActive(false);
		m_GoogleChangePasword.SetActive(false);

		m_MailChangeSelect.SetActive(false);
		m_ChangePasword.SetActive(false);
		m_ChangeSecret.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the screen for an account that is already registered, reading the flags and address
	/// from the local cache.
	/// </summary>
	private void ToAlreadyAdvanced()
	{
		PreStateChange();

		// NOTE : フッターの変更
		GUIManager.SetFooterKey("AdvancedRegistered");

		// If neither flag ends up set, every group stays hidden and m_state keeps its previous
		// value.
		bool isAdvancedMail = false;
		bool isAdvancedGoogle = false;
		string advancedUserMail = String.Empty;
		Singleton<LocalCacheManager>.I.MyExt.get(ext => {
			isAdvancedMail = ext.myExt.isAdvancedUser;
			isAdvancedGoogle = ext.myExt.isAdvancedUserGoogle;
			advancedUserMail = ext.myExt.advancedUserMail;
		});

		if (isAdvancedMail)
		{
			// Long addresses are shortened to TEXT_MAX_LEN characters before they go into the
			// localized message.
			string mail = TrimmingText(advancedUserMail, TEXT_MAX_LEN);

			m_MailMessage.text = String.Format(GameString.GetString(Message.Common_msg.ADVANCED_ALREADY_SLINGSHOT), mail);
			m_state = STATE.ALREADY_ADVANCED_MAIL;
			m_MailChangeSelect.SetActive(true);
		}
		else if (isAdvancedGoogle)
		{
			// The Google branch also shows advancedUserMail from the cache, formatted with the
			// Google message.
			string account = TrimmingText(advancedUserMail, TEXT_MAX_LEN);
			m_GoogleMessage.text = String.Format(GameString.GetString(Message.Common_msg.ADVANCED_ALREADY_GOOGLE), account);
			m_state = STATE.ALREADY_ADVANCED_GOOGLE;
			m_GoogleAccount.SetActive(true);
		}
	}

	/// <summary>
	/// Entry panel for unregistered users. It also switches the footer to the unregistered key.
	/// </summary>
	private void ToNotice()
	{
		PreStateChange();
		
		// NOTE : フッターの変更
		GUIManager.SetFooterKey("AdvancedUnregistered");

		m_state = STATE.NOTICE;
		m_NoticeGroup.SetActive(true);
	}
	private void ToSelect()
	{
		PreStateChange();
		
		m_state = STATE.SELECT_TYPE;
		m_SelectGroup.SetActive(true);
	}
	/// <summary>
	/// The registration form. Opening it from here keeps the typed fields; only the
	/// ButtonMailAccount case clears them.
	/// </summary>
	private void ToMailAccount()
	{
		PreStateChange();
		
		m_state = STATE.MAIL;
		m_MailAdvancedGroup.SetActive(true);
	}
	/// <summary>
	/// Returns to the change-secret panel after a question is picked, keeping the entered answer.
	/// </summary>
	private void ToMailAccountChange()
	{
		PreStateChange();
		
		m_state = STATE.CHANGE_SECRET;
		m_ChangeSecret.SetActive(true);
	}
	/// <summary>
	/// The question list, shared by registration and secret change. The question buttons decide
	/// where to return.
	/// </summary>
	private void ToSelectQuestionAnswer()
	{
		PreStateChange();
		
		m_state = STATE.SELECT_QUESTION;
		m_QuestionGroup.SetActive(true);
	}
	private void ToGoogleAccount()
	{
		PreStateChange();
		
		m_state = STATE.GOOGLE;
		m_GoogleAccountGroup.SetActive(true);
	}

	// NOTE : EX2D_GUIController
	public override void OnEscape()
	{
		// The base class handles its part first; then the current state picks where back leads.
		base.OnEscape();
		
		Debug.Log("m_state : " + m_state);
		switch (m_state)
		{
		// Leaving from the notice or from an already-registered screen closes this panel and
		// reopens the config menu.
		case STATE.NOTICE:
			this.ClosePanel("None");

			GUIManager.GetMenu<Menu_Config>().OpenPanel("None");
			break;
			
		case STATE.MAIL:
			m_state = STATE.SELECT_TYPE;
			this.ToSelect();
			break;
			
		case STATE.GOOGLE:
			m_state = STATE.SELECT_TYPE;
			this.ToSelect();
			break;
			
		case STATE.SELECT_TYPE:
			m_state = STATE.NOTICE;
			this.ToNotice();
			break;
			
		case STATE.SELECT_QUESTION:
			m_state = STATE.MAIL;
			this.ToMailAccount();
			break;

		// Back from a Google password panel rebuilds the Google already-registered message from
		// the cached address, without rechecking the registration flags.
		case STATE.GOOGLE_PASSWORD:
			this.PreStateChange();
			string advancedUserMail = String.Empty;
			Singleton<LocalCacheManager>.I.MyExt.get(ext => {
				advancedUserMail = ext.myExt.advancedUserMail;
			});
			m_GoogleMessage.text = String.Format(GameString.GetString(Message.Common_msg.ADVANCED_ALREADY_GOOGLE), 
			                                     TrimmingText(advancedUserMail, TEXT_MAX_LEN));
			m_state = STATE.ALREADY_ADVANCED_GOOGLE;
			m_GoogleAccount.SetActive(true);
			break;

		case STATE.ALREADY_ADVANCED_MAIL:
			this.ClosePanel("None");
			
			GUIManager.GetMenu<Menu_Config>().OpenPanel("None");
			break;
			
		case STATE.ALREADY_ADVANCED_GOOGLE:
			this.ClosePanel("None");
			
			GUIManager.GetMenu<Menu_Config>().OpenPanel("None");
			break;
			
		// Back from either mail change panel returns to the mail already-registered screen with a
		// fresh message.
		case STATE.CHANGE_PASSWORD:
			PreStateChange();
			advancedUserMail = String.Empty;
			Singleton<LocalCacheManager>.I.MyExt.get(ext => {
				advancedUserMail = ext.myExt.advancedUserMail;
			});
			m_MailMessage.text =  String.Format(GameString.GetString(Message.Common_msg.ADVANCED_ALREADY_SLINGSHOT), TrimmingText(advancedUserMail, TEXT_MAX_LEN));
			m_state = STATE.ALREADY_ADVANCED_MAIL;
			m_MailChangeSelect.SetActive(true);
			break;
			
		case STATE.CHANGE_SECRET:
			this.PreStateChange();
			advancedUserMail = String.Empty;
			Singleton<LocalCacheManager>.I.MyExt.get(ext => {
				advancedUserMail = ext.myExt.advancedUserMail;
			});
			m_MailMessage.text =  String.Format(GameString.GetString(Message.Common_msg.ADVANCED_ALREADY_SLINGSHOT), TrimmingText(advancedUserMail, TEXT_MAX_LEN));
			m_state = STATE.ALREADY_ADVANCED_MAIL;
			m_MailChangeSelect.SetActive(true);
			break;
			
		// After a completion dialog, the screen is rebuilt from the cache, which
		// OperateRegisterResponse has just updated.
		case STATE.DIALOG:
			this.PreStateChange();
			this.ToAlreadyAdvanced();
			break;
			
		default:
			break;
		};
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		// Routing depends on GameObject names, so renaming a button in the scene silently detaches
		// it from its case.
		Debug.Log(iButton.name);
		switch(iButton.name)
		{
			// NOTE : ボタン押下
		case "ButtonOK":
			this.OnPressedButtonOK();
			break;
		case "ButtonCancel":
			this.OnPressedButtonCancel();
			break;
			
		// Starting mail registration resets all form fields, the question label and the keyboard
		// texts, so a previous attempt leaves nothing behind.
		case "ButtonMailAccount":
			this.ToMailAccount();

			m_Mail = String.Empty;
			m_Password = String.Empty;
			m_Password2 = String.Empty;
			m_Question = 1;
			m_Answer = String.Empty;
			m_QuestionText.text = String.Empty;
			ClearInputFieldInChildren(m_MailAdvancedGroup);
			break;
			
		case "ButtonGoogleAccount":
			this.ToGoogleAccount();
			break;

		case "ButtonSelectGoogleAccount":
			m_SelectGoogleAccount.SelectStart(iButton);
			break;
			
		case "InputQuestion":
			this.ToSelectQuestionAnswer();
			break;
			
		// The question number is parsed from the button name, so "ButtonQuestion3" gives 3. Users
		// already registered by mail return to the change-secret panel; others return to the
		// registration form.
		case "ButtonQuestion1":
		case "ButtonQuestion2":
		case "ButtonQuestion3":
		case "ButtonQuestion4":
			bool isAdvancedMail = false;
			Singleton<LocalCacheManager>.I.MyExt.get(ext => {
				isAdvancedMail = ext.myExt.isAdvancedUser;
			});

			int internalQuestion = Convert.ToInt32(iButton.name.Replace("ButtonQuestion", string.Empty));
			if (isAdvancedMail)
			{
				this.SetChangeAnswer(internalQuestion);
				this.ToMailAccountChange();
			}
			else
			{
				this.SetAnswer(internalQuestion);
				this.ToMailAccount();
			}
			break;
			
		// Mail entry is checked when typed: empty, over 32 characters, or bad format. A rejected
		// entry clears the keyboard and leaves m_Mail at its previous value.
		case "InputMail":
			Keyboard keyboard = iButton.GetComponent<Keyboard>();
			keyboard.Open((result,_text) =>
			              {
				if (result == Keyboard.RESULT.SUCCESS)
				{
					int length = _text.Length;
					int atPos = _text.IndexOf('@');
					int yenPos = _text.IndexOf('¥');
					if (length == 0)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL);
						keyboard.Clear();
					}
					else if (length > MAILADDRESS_MAX_LEN)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_LONG_EMAIL);
						keyboard.Clear();
					}
					else if (atPos < 0 || atPos == length - 1 || yenPos >= 0)
					{
						Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_ERROR_MAIL), EX2D_DialogType.OK, type =>
						{
							// NOTE : OKのみ
						});
						keyboard.Clear();
					}
					else
					{
						m_Mail = _text;
					}
				}
			});
			break;
			
		// Any length outside 6 to 32 gets the same error, even when the text is too long rather
		// than too short.
		case "InputPassword":
			keyboard = iButton.GetComponent<Keyboard>();
			keyboard.Open((result,_text) =>
			              {
				if (result == Keyboard.RESULT.SUCCESS)
				{
					int length = _text.Length;
					if (length < PASSWORD_MIN_LEN || length > PASSWORD_MAX_LEN)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD);
						keyboard.Clear();
					}
					else
					{
						m_Password = _text;
					}
				}
			});
			break;
			
		// The confirmation must also equal m_Password at the time it is entered. While m_Password
		// is still empty, every valid-length entry is rejected, so the first password has to be
		// entered first.
		case "InputPassword2":
			keyboard = iButton.GetComponent<Keyboard>();
			keyboard.Open((result,_text) =>
			              {
				if (result == Keyboard.RESULT.SUCCESS)
				{
					int length = _text.Length;
					if (length < PASSWORD_MIN_LEN || length > PASSWORD_MAX_LEN)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD);
						keyboard.Clear();
					}
					else if (_text != m_Password)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_ACCOUNT__PASSWORD_CONFIRM_DIFFERENT);
						keyboard.Clear();
					}
					else
					{
						m_Password2 = _text;
					}
				}
			});
			break;

		// The current password gets the same length rule as a new one.
		case "InputCurrentPassword":
			keyboard = iButton.GetComponent<Keyboard>();
			keyboard.Open((result,_text) =>
			              {
				if (result == Keyboard.RESULT.SUCCESS)
				{
					int length = _text.Length;
					if (length < PASSWORD_MIN_LEN || length > PASSWORD_MAX_LEN)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_TOO_SHORT_PASSWORD);
						keyboard.Clear();
					}
					else
					{
						m_CurrentPassword = _text;
					}
				}
			});
			break;
			
		// Only an empty answer is rejected; there is no length limit here.
		case "InputQuestionAnswer":
			keyboard = iButton.GetComponent<Keyboard>();
			keyboard.Open((result,_text) =>
			              {
				if (result == Keyboard.RESULT.SUCCESS)
				{
					int length = _text.Length;
					if (length == 0)
					{
						Dialog.ErrorDialog(Message.error_msg.ERR_ADVANCED_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER);
						keyboard.Clear();
					}
					else
					{
						m_Answer = _text;
					}
				}
			});
			break;
			
		// Opens the mail password change panel with empty fields. Back returns to the mail
		// already-registered screen.
		case "ChangePasswordButton":
			this.PreStateChange();
			m_state = STATE.CHANGE_PASSWORD;
			m_ChangePasword.SetActive(true);
			m_CurrentPassword = String.Empty;
			m_Password = String.Empty;
			m_Password2 = String.Empty;
			ClearInputFieldInChildren(m_ChangePasword);
			break;
			
		// Opens the secret change panel with question 1 preset and an empty label and answer.
		case "ChangeSecretButton":
			this.PreStateChange();
			m_state = STATE.CHANGE_SECRET;
			m_ChangeSecret.SetActive(true);
			m_Question = 1;
			m_Answer = String.Empty;
			m_QuestionChangeText.text = String.Empty;
			ClearInputFieldInChildren(m_ChangeSecret);
			break;
			
		case "MailChangePasswordButton":
			this.SubmitMailChangePassword();
			break;
			
		case "MailChangeSecretButton":
			this.SubmitMailChangeSecret();
			break;

		// Both Google panels use state GOOGLE_PASSWORD, so back returns to the Google screen. The
		// change panel, which asks for the current password, opens only when one exists; otherwise
		// the set-password panel opens.
		case "GoogleChangePasswordButton":
			this.PreStateChange();
			m_state = STATE.GOOGLE_PASSWORD;
			bool isSetGooglePassword = false;
			Singleton<LocalCacheManager>.I.MyExt.get(ext => {isSetGooglePassword = ext.myExt.isSetGooglePassword;});
			if (isSetGooglePassword)
			{
				m_GoogleChangePasword.SetActive(true);
				m_CurrentPassword = String.Empty;
				m_Password = String.Empty;
				m_Password2 = String.Empty;
				ClearInputFieldInChildren(m_GoogleChangePasword);
			}
			else
			{
				m_GoogleAccountSetPassword.SetActive(true);
				m_Password = String.Empty;
				m_Password2 = String.Empty;
				ClearInputFieldInChildren(m_GoogleAccountSetPassword);
			}
			break;

		case "GoogleChangePasswordExecButton":
			this.SubmitGoogleChangePassword();
			break;

		default:
			// The selector's item buttons are named with a "SelectItem" prefix; any other unknown
			// name is ignored.
			if (iButton.name.StartsWith("SelectItem"))
			{
				m_SelectGoogleAccount.SelectItem(iButton);
			}
			break;
		}
	}

	/// <summary>
	/// A null response is ignored. On ERR_OK with a non-null callback, myExt, when present,
	/// replaces the cached data before the callback runs, so later cache reads see the new flags.
	/// Any other code shows an error dialog, and ERR_UNKNOWN then returns to the title.
	/// </summary>
	private void OperateRegisterResponse(ResponseModel response, Action onSuccess)
	{
		if (response == null)
			return;

		ErrorCode errorCode = response.GetErrorCode();
		if (errorCode == ErrorCode.ERR_OK)
		{
			if (onSuccess != null)
			{
				if (response.myExt != null)
				{
					Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(response.myExt));
				}
				onSuccess();
			}
		}
		else
		{
			Dialog.ErrorDialog(response, (ret) =>
			                   {
				if (ret == ErrorCode.ERR_UNKNOWN) ReturnTitle();
			});
		}
	}

	/// <summary>
	/// Text longer than max keeps max-1 characters plus an ellipsis, so the result is exactly max
	/// long: a 30-character address with max 25 becomes 24 characters plus "…". Null or shorter
	/// text is returned unchanged.
	/// </summary>
	private string TrimmingText(string text, int max)
	{
		string trimming = String.Empty;
		if (text != null && text.Length > max)
		{
			trimming = text.Substring(0, max - 1);
			trimming += "…";
		}
		else
		{
			trimming = text;
		}

		return trimming;
	}

	private void ClearInputFieldInChildren(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		// Without arguments, GetComponentsInChildren skips inactive objects, which is why callers
		// activate the panel before clearing it.
		foreach (var keyboard in obj.GetComponentsInChildren<Keyboard>())
		{
			keyboard.Clear();
		}
	}
}
