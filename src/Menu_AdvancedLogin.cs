/*
 * Runs a panel that links the player to an existing account, either by picking a device Google
 * account or by typing a mail address and password. It also has a form that builds a support mail
 * for players who forgot their account. A STATE value, changed through SwitchGroup, decides which
 * group is visible and what the OK and Cancel buttons do. Awake wires the Google account selector
 * and both orientation variants of the forget window. Both variants write into one shared
 * ForgetSend record, so typed input survives a rotation. A successful register request shows a
 * confirmation dialog, then Login fades out, logs in and opens the home menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_AdvancedLogin : EX2D_GUIController
{
	/// <summary>
	/// Current step of the panel. SwitchGroup toggles a group only for SELECT_TYPE, MAIL, GOOGLE
	/// and FORGET; OnPressedButtonOK and OnPressedButtonCancel branch on the same value.
	/// </summary>
	public enum STATE
	{
		NONE,
		NOTICE,
		SELECT_TYPE,
		MAIL,
		GOOGLE,
		GOOGLE_PASSWORD,
		FORGET,
		MAX
	}

	/// <summary>
	/// Values entered in the forget form, shared by the portrait and landscape windows. The three
	/// index fields remember list choices so SwitchForgetWindow and cancel can reselect them, and
	/// -1 means nothing chosen yet.
	/// </summary>
	[Serializable]
	public class ForgetSend
	{
		public string kind;

		public string name;

		public string level;

		public string mail;

		public string domain;

		public string question;

		public string answer;

		public int kindIdx;

		public int domainIdx;

		public int questionIdx;

		/// <summary>
		/// Every text starts empty rather than null, so SubmitForgetForm can call ToUpper on kind
		/// before any input has been made.
		/// </summary>
		private ForgetSend()
		{
			kind = string.Empty;
			name = string.Empty;
			level = string.Empty;
			mail = string.Empty;
			domain = string.Empty;
			question = string.Empty;
			answer = string.Empty;
			kindIdx = -1;
			domainIdx = -1;
			questionIdx = -1;
		}
	}

	public static readonly int TEXT_MAX_LEN = 25;

	/// <summary>
	/// Index into m_GoogleAccounts.googleAccounts, set by the selector callback. While it is -1,
	/// the Google submit returns without sending anything.
	/// </summary>
	[SerializeField]
	private int m_GoogleAccountIndex = -1;

	[SerializeField]
	private Menu_AdvancedLogin.STATE m_state;

	private Transform m_CacheTrans;

	[SerializeField]
	private GameObject m_SelectGroup;

	[SerializeField]
	private GameObject m_MailAdvancedGroup;

	[SerializeField]
	private GameObject m_GoogleAccountGroup;

	[SerializeField]
	private GameObject m_ForgetGroup;

	private EX2D_Select m_SelectGoogleAccount;

	[SerializeField]
	private GoogleAccountsModel m_GoogleAccounts;

	private string m_DeviceIdHash;

	private string m_Password = string.Empty;

	private string m_Mail;

	[SerializeField]
	private Menu_AdvancedLogin.ForgetSend m_InputedSendData;

	/// <summary>
	/// Forget window for the current orientation, assigned by SwitchForgetWindow. The _F buttons
	/// and SelectItem buttons route their input to this window.
	/// </summary>
	private ForgetWindow m_FgWdCurrent;

	[SerializeField]
	private ForgetWindow m_FgWdPortrait;

	[SerializeField]
	private ForgetWindow m_FgWdLandscape;

	[SerializeField]
	private EX2D_ScrollView_Helper m_ForgetScrollHelperLandscape;

	[SerializeField]
	private GameObject m_ScrollItem;

	/// <summary>
	/// Builds the Google selector from the native account list, mapping each account to its name,
	/// so the chosen index lines up with googleAccounts. When the native call returns null, the
	/// Google group is hidden.
	/// </summary>
	public void Awake()
	{
		m_CacheTrans = base.transform;
		m_GoogleAccountGroup.SetActive(true);
		m_SelectGoogleAccount = m_GoogleAccountGroup.transform.FindChild("ButtonSelectGoogleAccount").GetComponent<EX2D_Select>();
		m_GoogleAccounts = NetworkNative.getGoogleAccounts();
		if (m_GoogleAccounts != null)
		{
			List<string> list = Enumerable.ToList(Enumerable.Select(m_GoogleAccounts.googleAccounts, (GoogleAccountModel c) => c.name));
			m_SelectGoogleAccount.Setup(GameString.GetString(Message.Common_msg.ADVANCED_REGISTER_GOOGLE), list, delegate(int index, string name)
			{
				m_GoogleAccountIndex = index;
			}, null, TEXT_MAX_LEN);
		}
		else
		{
			m_GoogleAccountGroup.SetActive(false);
		}
		// Shared by both forget windows. It stores the chosen kind and switches both windows' view
		// when the kind name contains GOOGLE in any letter case, so a later rotation shows the
		// same layout.
		Action<int, string> onInputName = delegate(int idx, string name)
		{
			if (name != null)
			{
				m_InputedSendData.kindIdx = idx;
				m_InputedSendData.kind = name;
				bool flag = name.ToUpper().IndexOf("GOOGLE") >= 0;
				m_FgWdPortrait.SwitchView(flag);
				m_FgWdLandscape.SwitchView(flag);
			}
		};
		// A null name or a negative index clears only the domain text; domainIdx keeps its last
		// value.
		Action<int, string> onDomain_Kind = delegate(int idx, string name)
		{
			if (name != null && idx >= 0)
			{
				m_InputedSendData.domainIdx = idx;
				m_InputedSendData.domain = name;
			}
			else
			{
				m_InputedSendData.domain = string.Empty;
			}
		};
		Action<int, string> onQ_Kind = delegate(int idx, string name)
		{
			if (name != null && idx >= 0)
			{
				m_InputedSendData.questionIdx = idx;
				m_InputedSendData.question = name;
			}
			else
			{
				m_InputedSendData.question = string.Empty;
			}
		};
		// Both windows start in the non-Google view and are made active so SetupSelecter runs on
		// each. SwitchForgetWindow then shows only the one that matches the current orientation.
		bool google = false;
		m_FgWdPortrait.SwitchView(google);
		m_FgWdLandscape.SwitchView(google);
		m_FgWdPortrait.gameObject.SetActive(true);
		m_FgWdPortrait.SetupSelecter(onInputName, onDomain_Kind, onQ_Kind);
		m_FgWdLandscape.gameObject.SetActive(true);
		m_FgWdLandscape.SetupSelecter(onInputName, onDomain_Kind, onQ_Kind);
		SwitchForgetWindow(Singleton<OrientationManager>.I.CurrentMode);
		// The scroll item is added once here; ToForgetForm sizes the view and repositions it each
		// time the form opens.
		m_ForgetScrollHelperLandscape.AddItem(m_ScrollItem, false, false);
	}

	/// <summary>
	/// Every data load resets the panel to the type selection step.
	/// </summary>
	protected override void OnLoadedData()
	{
		Debug.Log("ToSelect");
		ToSelect();
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		SwitchForgetWindow(orientation);
		base.OnOrientationChanged(orientation);
	}

	/// <summary>
	/// Picks the portrait window for PORTRAIT and the landscape one otherwise, then copies every
	/// stored index and text from m_InputedSendData into it. As a result, input made in one
	/// orientation reappears after rotating.
	/// </summary>
	private void SwitchForgetWindow(OrientationManager.Orientation orientation)
	{
		if (orientation == OrientationManager.Orientation.PORTRAIT)
		{
			m_FgWdCurrent = m_FgWdPortrait;
		}
		else
		{
			m_FgWdCurrent = m_FgWdLandscape;
		}
		m_FgWdPortrait.gameObject.SetActive(orientation == OrientationManager.Orientation.PORTRAIT);
		m_FgWdLandscape.gameObject.SetActive(orientation == OrientationManager.Orientation.LANDSCAPE);
		// A negative index means no choice was made, so that selector is left as it is.
		if (m_InputedSendData.kindIdx >= 0)
		{
			m_FgWdCurrent.SelectAcountKind.SelectItem(m_InputedSendData.kindIdx);
		}
		if (m_InputedSendData.domainIdx >= 0)
		{
			m_FgWdCurrent.SelectDomain.SelectItem(m_InputedSendData.domainIdx);
		}
		if (m_InputedSendData.questionIdx >= 0)
		{
			m_FgWdCurrent.SelectQuestion.SelectItem(m_InputedSendData.questionIdx);
		}
		m_FgWdCurrent.InputName.SetText(m_InputedSendData.name);
		m_FgWdCurrent.InputLevel.SetText(m_InputedSendData.level);
		m_FgWdCurrent.InputMail.SetText(m_InputedSendData.mail);
		m_FgWdCurrent.InputAnswer.SetText(m_InputedSendData.answer);
	}

	/// <summary>
	/// States without a case here, such as SELECT_TYPE, ignore OK. NOTICE only returns to type
	/// selection.
	/// </summary>
	private void OnPressedButtonOK()
	{
		switch (m_state)
		{
		case Menu_AdvancedLogin.STATE.NOTICE:
			ToSelect();
			break;
		case Menu_AdvancedLogin.STATE.GOOGLE:
			SubmitAdvancedUserLoginByGoogleAccount();
			break;
		case Menu_AdvancedLogin.STATE.MAIL:
			SubmitAdvancedUserLoginByMail();
			break;
		case Menu_AdvancedLogin.STATE.FORGET:
			SubmitForgetForm();
			break;
		}
	}

	/// <summary>
	/// From SELECT_TYPE, Cancel leaves for the opening menu. From a sub-step, it returns to type
	/// selection and resets the forget window's selectors.
	/// </summary>
	private void OnPressedButtonCancel()
	{
		switch (m_state)
		{
		case Menu_AdvancedLogin.STATE.SELECT_TYPE:
			base.OnEscape();
			ClosePanel();
			GUIManager.GetMenu<Menu_Opening>().OpenPanel();
			break;
		case Menu_AdvancedLogin.STATE.MAIL:
		case Menu_AdvancedLogin.STATE.GOOGLE:
		case Menu_AdvancedLogin.STATE.FORGET:
			ToSelect();
			// For each selector still open, SelectStart is called with no button, and then the
			// stored indices are reselected.
			if (!(m_FgWdCurrent != null))
			{
				break;
			}
			if (m_FgWdCurrent.SelectAcountKind.isOpened)
			{
				m_FgWdCurrent.SelectAcountKind.SelectStart(null);
			}
			if (m_FgWdCurrent.SelectDomain.isOpened)
			{
				m_FgWdCurrent.SelectDomain.SelectStart(null);
			}
			if (m_FgWdCurrent.SelectQuestion.isOpened)
			{
				m_FgWdCurrent.SelectQuestion.SelectStart(null);
			}
			if (m_InputedSendData.kindIdx >= 0)
			{
				m_FgWdCurrent.SelectAcountKind.SelectItem(m_InputedSendData.kindIdx);
			}
			if (m_InputedSendData.domainIdx >= 0)
			{
				m_FgWdCurrent.SelectDomain.SelectItem(m_InputedSendData.domainIdx);
			}
			if (m_InputedSendData.questionIdx >= 0)
			{
				m_FgWdCurrent.SelectQuestion.SelectItem(m_InputedSendData.questionIdx);
			}
			break;
		}
	}

	/// <summary>
	/// Sends the picked account's name and key plus the native unique device id, with the
	/// controller disabled during the request. On success the dialog receives the account name,
	/// which is saved as AdvancedUserMail after OK. On failure only the controller is re-enabled.
	/// </summary>
	private void SubmitAdvancedUserLoginByGoogleAccount()
	{
		if (m_GoogleAccountIndex == -1)
		{
			return;
		}
		string account = m_GoogleAccounts.googleAccounts[m_GoogleAccountIndex].name;
		string text = m_GoogleAccounts.googleAccounts[m_GoogleAccountIndex].key;
		string deviceId = m_GoogleAccounts.deviceId;
		ControllerEnabled = false;
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/register/authgoogle", HTTP.MakePostParams2("account", account, "accountKey", text, "uniqueId", NetworkNative.getUniqueDeviceId()), delegate(ResponseModel responce)
		{
			OperateRegisterResponse(responce, delegate
			{
				ShowAdvancedAuthSuccessDialog(account);
			}, delegate
			{
				ControllerEnabled = true;
			});
		});
	}

	/// <summary>
	/// Checks the mail first and then the password, showing one error dialog and stopping at the
	/// first empty value. On success no account is passed on, so AdvancedUserMail is left
	/// unchanged.
	/// </summary>
	private void SubmitAdvancedUserLoginByMail()
	{
		if (string.IsNullOrEmpty(m_Mail))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_EMAIL);
			return;
		}
		if (string.IsNullOrEmpty(m_Password))
		{
			Dialog.ErrorDialog(Message.error_msg.ERR_REGISTER_SLINGSHOT_ACCOUNT_NOT_INPUT_PASSWORD);
			return;
		}
		ControllerEnabled = false;
		Singleton<HTTPRequest2>.I.RequestAPI<ResponseModel>("/register/authslingshot", HTTP.MakePostParams2("email", m_Mail, "password", m_Password, "uniqueId", NetworkNative.getUniqueDeviceId()), delegate(ResponseModel responce)
		{
			OperateRegisterResponse(responce, delegate
			{
				ShowAdvancedAuthSuccessDialog();
			}, delegate
			{
				ControllerEnabled = true;
			});
		}, null, true);
	}

	/// <summary>
	/// Google kinds need name, level and mail; other kinds also need domain, question and answer.
	/// Returns true only if every listed value is non-null and non-empty, so a non-Google form with
	/// an empty answer returns false.
	/// </summary>
	private bool CheckInputCompletion(bool isGoogle)
	{
		List<string> source;
		if (isGoogle)
		{
			source = new List<string>
			{
				m_InputedSendData.name,
				m_InputedSendData.level,
				m_InputedSendData.mail
			};
		}
		else
		{
			source = new List<string>
			{
				m_InputedSendData.name,
				m_InputedSendData.level,
				m_InputedSendData.mail,
				m_InputedSendData.domain,
				m_InputedSendData.question,
				m_InputedSendData.answer
			};
		}
		bool result = source.All((string s) => !string.IsNullOrEmpty(s));
		return result;
	}

	/// <summary>
	/// Checks the form, then hands a prefilled mailto URL to Application.OpenURL; nothing is sent
	/// to the server.
	/// </summary>
	private void SubmitForgetForm()
	{
		bool flag = true;
		// An empty kind fails the check, while the GOOGLE test below still runs on the empty
		// string and finds no match.
		if (string.IsNullOrEmpty(m_InputedSendData.kind))
		{
			flag = false;
		}
		bool flag2 = m_InputedSendData.kind.ToUpper().IndexOf("GOOGLE") >= 0;
		flag &= CheckInputCompletion(flag2);
		// When input is missing, a notice dialog opens and the controller stays disabled until
		// that dialog closes.
		if (!flag)
		{
			ControllerEnabled = false;
			Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.FORGET_NOTICE_MSG), EX2D_DialogType.OK, delegate
			{
				ControllerEnabled = true;
			});
			return;
		}
		// Each block is a localized label, a line break, the value and another line break. The
		// mail line joins the local part and the chosen domain directly, so mail "abc" and domain
		// "def" give "abcdef".
		string text = GameString.GetString(Message.Common_msg.FORGET_ACOUNT_KIND) + "\n" + m_InputedSendData.kind + "\n";
		string text2 = GameString.GetString(Message.Common_msg.FORGET_NAME) + "\n" + m_InputedSendData.name + "\n";
		string text3 = GameString.GetString(Message.Common_msg.FORGET_LEVEL) + "\n" + m_InputedSendData.level + "\n";
		string text4 = GameString.GetString(Message.Common_msg.FORGET_MAIL) + "\n" + m_InputedSendData.mail + m_InputedSendData.domain + "\n";
		string text5 = GameString.GetString(Message.Common_msg.ADVANCED_SECRET_Q) + "\n" + m_InputedSendData.question + "\n";
		string text6 = GameString.GetString(Message.Common_msg.ADVANCED_SECRET_A) + "\n" + m_InputedSendData.answer + "\n";
		string empty = string.Empty;
		string empty2 = string.Empty;
		string empty3 = string.Empty;
		string empty4 = string.Empty;
		string text7 = NetworkNative.getDefaultUserAgent();
		string text8 = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
		// The GOOGLE test runs on the composed kind block, label included. The Google branch lists
		// four items and leaves out the question and answer.
		bool flag3 = text.ToUpper().IndexOf("GOOGLE") >= 0;
		if (flag3)
		{
			empty = empty + "\n" + " 1." + text;
			empty = empty + "\n" + " 2." + text2;
			empty = empty + "\n" + " 3." + text3;
			empty = empty + "\n" + " 4." + text4;
		}
		else
		{
			empty = empty + "\n" + " 1." + text;
			empty = empty + "\n" + " 2." + text2;
			empty = empty + "\n" + " 3." + text3;
			empty = empty + "\n" + " 4." + text4;
			empty = empty + "\n" + " 5." + text5;
			empty = empty + "\n" + " 6." + text6;
		}
		// The body is the numbered list, a separator, a localized notice and the user agent. The
		// app version string goes after the body in the URL.
		empty4 = empty4 + empty + "\n\n\n-----\n";
		empty4 = empty4 + GameString.GetString(Message.Common_msg.FORGET_MAIL_NOTICE) + "\n";
		empty4 += text7;
		empty2 += GameString.GetString(Message.Common_msg.FORGET_MAIL_SUBJECT);
		// Each %0D%0A pair adds a line break: two at the start of the body and one before the
		// version.
		Application.OpenURL(string.Concat("mailto:", "support@help-desk.example", "?subject=", empty2, "&body=%0D%0A%0D%0A", empty4, "%0D%0A", text8));
	}

	/// <summary>
	/// Only the OK button stores the account (when one is given), logs in and closes the panel. Any
	/// button re-enables the controller.
	/// </summary>
	private void ShowAdvancedAuthSuccessDialog(string account = null)
	{
		ControllerEnabled = false;
		Dialog.Open("ScaleIn", GameString.GetString(Message.Common_msg.ADVANCED_AUTH_SUCCESS), EX2D_DialogType.OK, delegate(EX2D_DialogButtonType button)
		{
			if (button == EX2D_DialogButtonType.OK)
			{
				if (!string.IsNullOrEmpty(account))
				{
					Singleton<UserSettings>.I.AdvancedUserMail = account;
				}
				Login();
				ClosePanel();
			}
			ControllerEnabled = true;
		});
	}

	/// <summary>
	/// For any state other than the four compared here, such as NOTICE, all four groups are hidden.
	/// </summary>
	private void SwitchGroup(Menu_AdvancedLogin.STATE state)
	{
		m_state = state;
		m_SelectGroup.SetActive(m_state == Menu_AdvancedLogin.STATE.SELECT_TYPE);
		m_MailAdvancedGroup.SetActive(m_state == Menu_AdvancedLogin.STATE.MAIL);
		m_GoogleAccountGroup.SetActive(m_state == Menu_AdvancedLogin.STATE.GOOGLE);
		m_ForgetGroup.SetActive(m_state == Menu_AdvancedLogin.STATE.FORGET);
	}

	private void ToSelect()
	{
		SwitchGroup(Menu_AdvancedLogin.STATE.SELECT_TYPE);
	}

	private void ToMailAccount()
	{
		SwitchGroup(Menu_AdvancedLogin.STATE.MAIL);
	}

	private void ToGoogleAccount()
	{
		SwitchGroup(Menu_AdvancedLogin.STATE.GOOGLE);
	}

	/// <summary>
	/// After the forget group is shown, the landscape scroll view is set to 400 by 250, then its
	/// start position, items, clipper, content size and collider are recalculated in that order.
	/// </summary>
	private void ToForgetForm()
	{
		SwitchGroup(Menu_AdvancedLogin.STATE.FORGET);
		m_ForgetScrollHelperLandscape.ScrollView.ScrollViewSize = new Vector2(400f, 250f);
		m_ForgetScrollHelperLandscape.UpdateStartPosition();
		m_ForgetScrollHelperLandscape.RepositionItems();
		m_ForgetScrollHelperLandscape.UpdateClipper(false);
		m_ForgetScrollHelperLandscape.UpdateScrollContentSize(0f, 0f);
		m_ForgetScrollHelperLandscape.UpdateColliderSize();
	}

	/// <summary>
	/// Has no effect unless the type selection step is showing.
	/// </summary>
	private void OnPressButtonForget()
	{
		Menu_AdvancedLogin.STATE sTATE = m_state;
		if (sTATE != Menu_AdvancedLogin.STATE.SELECT_TYPE)
		{
			return;
		}
		ToForgetForm();
	}

	/// <summary>
	/// The back key behaves exactly like the Cancel button.
	/// </summary>
	public override void OnEscape()
	{
		OnPressedButtonCancel();
	}

	/// <summary>
	/// Dispatches on the GameObject name. Names ending in _F belong to the forget windows, so
	/// InputMail_F edits the forget mail while plain InputMail edits the login mail. Names starting
	/// with SelectItem are dropdown entries and are routed by their parent's name.
	/// </summary>
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		Debug.Log(iButton.name);
		switch (iButton.name)
		{
		case "ButtonOK":
			OnPressedButtonOK();
			break;
		case "ButtonCancel":
			OnPressedButtonCancel();
			break;
		case "ButtonMailAccount":
			ToMailAccount();
			break;
		case "ButtonGoogleAccount":
			ToGoogleAccount();
			break;
		case "ButtonSelectGoogleAccount":
			m_SelectGoogleAccount.SelectStart(iButton);
			break;
		case "ButtonForget":
			OnPressButtonForget();
			break;
		case "InputMail":
		{
			Keyboard component = iButton.GetComponent<Keyboard>();
			// Any keyboard result other than SUCCESS leaves the stored mail unchanged; the
			// password input below works the same way.
			component.Open(delegate(Keyboard.RESULT result, string _text)
			{
				if (result == Keyboard.RESULT.SUCCESS)
				{
					m_Mail = _text;
				}
			});
			break;
		}
		case "InputPassword":
		{
			Keyboard component2 = iButton.GetComponent<Keyboard>();
			component2.Open(delegate(Keyboard.RESULT result, string _text)
			{
				if (result == Keyboard.RESULT.SUCCESS)
				{
					m_Password = _text;
				}
			});
			break;
		}
		default:
			if (iButton.name.EndsWith("_F"))
			{
				// Replace removes every occurrence of _F, not only the suffix, before the name is
				// matched.
				string name = iButton.name.Replace("_F", string.Empty);
				switch (name)
				{
				case "InputName":
				case "InputLevel":
				case "InputMail":
				case "InputA":
				{
					Keyboard component3 = iButton.GetComponent<Keyboard>();
					// The callback captures name, so one closure serves all four fields and writes
					// the matching ForgetSend field only on SUCCESS.
					component3.Open(delegate(Keyboard.RESULT result, string _text)
					{
						if (result == Keyboard.RESULT.SUCCESS)
						{
							if (name.Equals("InputName"))
							{
								m_InputedSendData.name = _text;
							}
							else if (name.Equals("InputLevel"))
							{
								m_InputedSendData.level = _text;
							}
							else if (name.Equals("InputMail"))
							{
								m_InputedSendData.mail = _text;
							}
							else if (name.Equals("InputA"))
							{
								m_InputedSendData.answer = _text;
							}
						}
					});
					break;
				}
				case "ButtonSelectAccount":
					m_FgWdCurrent.SelectAcountKind.SelectStart(iButton);
					break;
				case "ButtonSelectDomain":
					m_FgWdCurrent.SelectDomain.SelectStart(iButton);
					break;
				case "ButtonSelectQ":
					m_FgWdCurrent.SelectQuestion.SelectStart(iButton);
					break;
				}
			}
			else if (iButton.name.StartsWith("SelectItem"))
			{
				// The parent name has _F removed and is matched by substring, in this order:
				// account kind, domain, question, then Google account.
				string text = iButton.transform.parent.name.Replace("_F", string.Empty);
				if (text.IndexOf("ButtonSelectAccount") >= 0)
				{
					m_FgWdCurrent.SelectAcountKind.SelectItem(iButton);
				}
				else if (text.IndexOf("ButtonSelectDomain") >= 0)
				{
					m_FgWdCurrent.SelectDomain.SelectItem(iButton);
				}
				else if (text.IndexOf("ButtonSelectQ") >= 0)
				{
					m_FgWdCurrent.SelectQuestion.SelectItem(iButton);
				}
				else if (text.IndexOf("ButtonSelectGoogleAccount") >= 0)
				{
					m_SelectGoogleAccount.SelectItem(iButton);
				}
			}
			break;
		}
	}

	/// <summary>
	/// In portrait, drags do not scroll; in any other orientation they scroll the landscape forget
	/// view. Both paths return true.
	/// </summary>
	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT)
		{
			return true;
		}
		m_ForgetScrollHelperLandscape.ScrollView.Scroll(inputPosition, deltaPosition);
		return true;
	}

	/// <summary>
	/// Marks the user as advanced before fading out and logging in. On ERR_NONE it opens the face
	/// and home menus, changes the background, and starts menu music once home finishes opening;
	/// CompleteOpen is cleared after the fade-in, so that step runs only once. Any other error code
	/// transitions back to the opening menu.
	/// </summary>
	private void Login()
	{
		Singleton<UserSettings>.I.IsAdvanced = true;
		Singleton<GUIManager>.I.DispConnecting();
		Singleton<GUIBgManager>.I.FadeOut(delegate
		{
			Singleton<LoginManager>.I.Login(delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.ERR_NONE)
				{
					Menu_Face menu = GUIManager.GetMenu<Menu_Face>();
					if (menu != null)
					{
						menu.OpenPanel("None", true);
					}
					ClosePanel();
					Singleton<GUIBgManager>.I.ChangeBGWithNoFade("bg_02", delegate
					{
						Menu_Home home = GUIManager.GetMenu<Menu_Home>();
						home.OpenPanel("None", true);
						home.CompleteOpen = delegate
						{
							Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL);
							Singleton<GUIBgManager>.I.FadeIn(delegate
							{
								home.CompleteOpen = null;
							});
						};
					});
				}
				else
				{
					Singleton<GUIBgManager>.I.Transition(this, GUIManager.GetMenu<Menu_Opening>());
				}
			});
		});
	}

	/// <summary>
	/// A null response counts as failure without a dialog. A non-OK code shows the error dialog and
	/// calls onFailed after it closes, unless the dialog result is ERR_UNKNOWN, which
	/// goes back to the title.
	/// </summary>
	private void OperateRegisterResponse(ResponseModel response, Action onSuccess, Action onFailed)
	{
		if (response == null)
		{
			onFailed();
			return;
		}
		ErrorCode errorCode = response.GetErrorCode();
		if (errorCode == ErrorCode.ERR_NONE)
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			Dialog.ErrorDialog(response, delegate(ErrorCode resultCode)
			{
				if (resultCode == ErrorCode.ERR_UNKNOWN)
				{
					ReturnTitle();
				}
				else if (onFailed != null)
				{
					onFailed();
				}
			});
		}
	}

	/// <summary>
	/// Text longer than max is cut to max-1 characters plus an ellipsis, giving exactly max
	/// characters: max 5 turns "abcdefg" into "abcd…". Null or shorter text is returned unchanged.
	/// </summary>
	private string TrimmingText(string text, int max)
	{
		string result = string.Empty;
		if (text != null && text.Length > max)
		{
			result = text.Substring(0, max - 1);
			result += "…";
		}
		else
		{
			result = text;
		}
		return result;
	}
}
