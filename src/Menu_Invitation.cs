/*
 * Shows the player's invite code, remaining invite count and reward text, and lets the player
 * share the code or register a custom one. LoadAPIData chains /user/my, /user/myext and
 * /friend/info, starting each request only after the previous answer passes the error check. It
 * stores the extended user model and invite figures before counting the load as done. OnLoadedData
 * fills the labels, opens the footer and fades in a black backdrop, which OnEscape fades out
 * before closing. A custom code typed into the input dialog is upper-cased and posted to
 * /user/createcode; on success the cache and labels are updated and further changes are blocked.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Invitation : EX2D_GUIController
{
	[SerializeField] private TextMesh m_LabelInviteCode;
	[SerializeField] private TextMesh m_LabelInviteLeft;
	[SerializeField] private TextMesh m_LabelDescription;
	[SerializeField] private GameObject m_CodeCustomItemRoot;
	[SerializeField] private exSpriteBorder m_BlackFadeBoarder;
	
	private MyExtModel m_MyExtModel;
	private int inviteNextGem;
	[SerializeField]
	private int m_LeftInviteCount = 30;
	public int LeftInviteCount {set{ m_LeftInviteCount = value; }}
	private bool m_CanChangeCustomCode;

	private Dialog m_CustomCodeInputDialog;

	public void CreateFooter()
	{
		// One footer handler runs OnEscape; the other calls ShowHome and, once that completes,
		// closes any open Menu_Pub panel.
		GUIManager.OpenFooter(this,
			()=> { OnEscape(); },
			()=> {
				ShowHome(()=>
				{
					var menu = GUIManager.GetMenu<Menu_Pub>();
					if(menu != null)
					{
						menu.ClosePanel("None");
					}
				});
			});
	}
	
	protected override void LoadAPIData()
	{
		// Counted once for the whole chain; m_LoadSuccessCount rises only in the innermost
		// callback, so a failing step stops the chain before the load is counted.
		m_ConnectCount++;

		Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>
		(
			"/user/my",
			delegate(UserMyModel mymodel)
			{
				if(ReturnTitleWhenErrorOccured<UserMyModel>(mymodel))
				{
					return;
				}

				Singleton<HTTPRequest2>.I.RequestAPI<UserMyExtModel>
				(
					"/user/myext",
					delegate(UserMyExtModel myext)
					{
						if(ReturnTitleWhenErrorOccured<UserMyExtModel>(myext))
						{
							return;
						}
						
						// Stored before /friend/info is requested, so IsCustomInviteCode and
						// GetInviteCode can read it once loading ends.
						m_MyExtModel = myext.myExt;

						Singleton<HTTPRequest2>.I.RequestAPI<FriendInfoModel>
						(
							"/friend/info",
							delegate(FriendInfoModel info)
							{
								if(ReturnTitleWhenErrorOccured<FriendInfoModel>(info))
								{
									return;
								}

								LeftInviteCount = info.canInviteCount;
								inviteNextGem = info.inviteNextGem;

								m_LoadSuccessCount ++;
							}
						);
					}
				);
			}
		);
		
		// Runs right after the first request is issued, before any of the chained callbacks.
		base.LoadAPIData();
	}
	
	protected override void OnLoadedData ()
	{
		displayInviteCode();
		CreateFooter();
		// Hides the custom-code controls once a custom code exists.
		if(this.IsCustomInviteCode())
		{
			m_CodeCustomItemRoot.SetActive(false);
		}
		// The backdrop starts fully transparent and tweens to alpha 0.6 over 0.3 seconds,
		// committing each updated value.
		m_BlackFadeBoarder.color = new Color(0, 0, 0, 0);
		m_BlackFadeBoarder.Commit();
		iTween.ValueTo(m_BlackFadeBoarder.gameObject, iTween.Hash(
															  "from", 0f,
															  "to", 0.6f,
															  "time", 0.3f,
															  "onupdate", (System.Action<float>)(f =>
		{
			m_BlackFadeBoarder.color = new Color(0, 0, 0, f);
			m_BlackFadeBoarder.Commit();
		})));		
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation (animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}
	
	public override void OnEscape ()
	{
		// Input is disabled before the backdrop fade-out and the DownOut close start together.
		ControllerEnabled = false;
		iTween.ValueTo(m_BlackFadeBoarder.gameObject, iTween.Hash(
															  "from", 0.6f,
															  "to", 0f,
															  "time", 0.3f,
															  "onupdate", (System.Action<float>)(f =>
		{
			m_BlackFadeBoarder.color = new Color(0, 0, 0, f);
			m_BlackFadeBoarder.Commit();
		})));
		ClosePanel("DownOut");
	}
	
	public override void OnClosed ()
	{
		// The footer is handed back to Menu_Pub if that menu is still open.
		GUIManager.CloseFooter();
		
		var menu = GUIManager.GetMenu<Menu_Pub>();
		if(menu != null)
		{
			menu.CreateFooter();
		}
		
		base.OnClosed();
	}
	
	public override void OnOrientationChanged (OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged (orientation);
		// The description format differs by orientation, so the text is rebuilt on every change.
		SetDescriptionText();
	}

	private void displayInviteCode()
	{
		m_LabelInviteCode.text = this.GetInviteCode();
		// Editing is allowed only while no custom code is set.
		m_CanChangeCustomCode = this.IsCustomInviteCode() == false;

		m_LabelInviteLeft.text = string.Format(GameString.GetString(Message.Common_msg.INVITATION_REMAIN_GEMS), m_LeftInviteCount.ToString());
		
		SetDescriptionText();
	}

	private bool IsCustomInviteCode()
	{
		// A null or empty customInviteCode counts as having none; m_MyExtModel must already be
		// loaded.
		return !string.IsNullOrEmpty(m_MyExtModel.customInviteCode);
	}

	private string GetInviteCode()
	{
		return this.IsCustomInviteCode() ? m_MyExtModel.customInviteCode : m_MyExtModel.inviteCode;
	}
	
	private void SetDescriptionText()
	{
		// Orientations other than the two listed leave the text unchanged.
		switch(OrientationManager.I.CurrentMode)
		{
			case OrientationManager.Orientation.PORTRAIT:
				m_LabelDescription.text = string.Format(GameString.GetString(Message.Common_msg.INVITATION_GIVEN_GEMS_FOR_EACH_PORTRAIT), inviteNextGem.ToString());
				break;
			case OrientationManager.Orientation.LANDSCAPE:
				m_LabelDescription.text = string.Format(GameString.GetString(Message.Common_msg.INVITATION_GIVEN_GEMS_FOR_EACH_LANDSCAPE), inviteNextGem.ToString());
				break;
		}
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		this.OnButtonTouched(iButton);

		switch(iButton.name)
		{
			case "ButtonSettingCode":
				if(this.m_CanChangeCustomCode)
				{
					this.m_CustomCodeInputDialog = Dialog.Open("FadeIn", GameString.GetString(Message.Common_msg.CUSTOM_INVITE_CODE_INPUT_MESSAGE), EX2D_DialogType.INPUT_YESNO, SettingCallback, null);
				}
				else
				{
					var errorMessage = GameString.GetString(Message.error_msg.ERR_USER_ALREADY_EXIST_INVITE_CODE);
					// Only the first string of the returned error message is shown.
					Dialog.Open("FadeIn", errorMessage[0], EX2D_DialogType.OK, type => {});
				}
				break;
			case "ButtonInvite":
				OnButtonInvitePressed<SNS.Mail>();
				break;
			case "ButtonGooglePlus":
				OnButtonInvitePressed<SNS.GooglePlus>();
				break;
			case "ButtonFacebook":
				OnButtonInvitePressed<SNS.Facebook>();
				break;
			case "ButtonLine":
				OnButtonInvitePressed<SNS.Line>();
				break;
			case "ButtonTwitter":
				OnButtonInvitePressed<SNS.Twitter>();
				break;
			default:
				break;
		}
	}

	private void OnButtonInvitePressed<T>() where T : SNS.SNSPostBase, new()
	{
		var bodyMessage = GameString.GetString(Message.Common_msg.SNS_INVITE_BODY);
		var inviteCode = this.GetInviteCode();
		var downloadURL = GameString.GetString(Message.Common_msg.PUB_STORE_URL_ANDROID);
		var hashTag = GameString.GetString(Message.Common_msg.SNS_INVITE_HASHTAG);
		var t = new T();
		// The body format takes the invite code and store URL as its first two placeholders; the
		// SNS type supplies the appended hashtag.
		var message = string.Format(bodyMessage, inviteCode, downloadURL) + t.GetHashTag();

		// Success does nothing, while a failure shows its message in an OK dialog.
		t.Post(message, () => {}, errorMessage => {
			Dialog.Open("ScaleIn", errorMessage, EX2D_DialogType.OK);
		});
	}

	private void SettingCallback(EX2D_DialogButtonType btn)
	{
		if(btn == EX2D_DialogButtonType.YES)
		{
			// Unity's object test fails once the dialog is destroyed or the field has been cleared
			// after an earlier use.
			if(this.m_CustomCodeInputDialog)
			{
				// Codes are upper-cased before posting, so "abc1" is sent as "ABC1".
				string resultCode = m_CustomCodeInputDialog.InputText.ToUpper();
				m_CustomCodeInputDialog = null;
				PostCustomCode(resultCode, () => {});
			}
		}
	}

	private void PostCustomCode(string customCode, System.Action callback)
	{
		// The connecting overlay stays up until the response arrives.
		Singleton<GUIManager>.I.DispConnecting(true, true, LayerMaskDef.GUIOverClip);
		
		var parameters = new Dictionary<string, string>();
		parameters.Add("code", customCode);

		Singleton<HTTPRequest2>.I.RequestAPI<InviteCodeModel>
		(
			"/user/createcode",
			parameters,
			delegate(InviteCodeModel model)
			{
				Singleton<GUIManager>.I.DispConnecting(false, false, LayerMaskDef.Default);

				EX2D_DialogCallback ok = delegate(EX2D_DialogButtonType buttonType)
				{
					callback();
				};

				switch (model.GetErrorCode())
				{
					case ErrorCode.SUCCESS:
						// The code returned by the server is stored and cached locally;
						// displayInviteCode then finds a custom code and blocks further changes.
						m_MyExtModel.customInviteCode = model.code;
						Singleton<LocalCacheManager>.I.MyExt.Update(new UserMyExtModel(m_MyExtModel));
						this.displayInviteCode();
						m_CodeCustomItemRoot.SetActive(false);
						Dialog.Open("FadeIn", GameString.GetString(Message.Common_msg.CUSTOM_INVITE_CHANGE), EX2D_DialogType.OK, ok);
						break;
					default:
						Dialog.ErrorDialog(model, (ErrorCode errorCode) => 
						{
							// Only ERR_UNKNOWN returns to the title; other errors just show the
							// error dialog.
							if (errorCode == ErrorCode.ERR_UNKNOWN) {
								ReturnTitle(null);
							}
						});
						break;
				}
			}
		);
	}
}
