/*
 * Runs first-time user registration in two steps: a form where a name and an invite code are
 * entered, then an agreement step with a checkbox, followed by a POST to "/user/create".
 * OpenPanelRegist picks a label group from m_RegistList by registration type and leaves only that
 * group active. Button handlers switch between the form group and the agreement group, and the
 * back key works only in the agreement step. The request also gathers the weapon, face and eye
 * choices from other menus, plus install-referrer values. On success the panel closes and
 * OnComplete runs; an unknown error runs OnFailed and returns to the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu_Registration : EX2D_GUIController
{
    // 初回ログイン作成時のラベルまとまり情報
    [Serializable]
    public class RegistLabels
    {
        public GameObject GrpParent;
        public Keyboard KeyboardUserName;
        public Keyboard KeyboardInviteCode;
        public Keyboard KeyboardPreRegistCode;
    }

    // 登録種別
    public enum REGIST_TYPE : int
    {
        NAME_ONLY,
        NAME_INVITE,
        NAME_PREREGIST,
        NAME_INVITE_PREREGIST,
    }

    // 登録種別
    [SerializeField]
    private REGIST_TYPE m_RegistType = REGIST_TYPE.NAME_INVITE_PREREGIST;

    // 登録種別対応表
    [SerializeField]
    private List<RegistLabels> m_RegistList = new List<RegistLabels>();


    public GameObject RegistGrp;
    public GameObject AgreeGrp;
    public TextMesh TextDescription;
    public TextMesh TextUserName;
    public TextMesh TextInviteCode;
    public TextMesh TextTermCheck;
    /// <summary>
    /// These keyboard fields are replaced in OpenPanelRegist by the chosen RegistLabels entry, so
    /// inspector values matter only until the panel first opens.
    /// </summary>
    public Keyboard KeyboardUserName;
    public Keyboard KeyboardInviteCode;
    public Keyboard KeyboardPreRegistCode;
    public GameObject CheckMark;

    //ユーザーデータ作成完了時に呼ばれます。
    private Action m_OnComplete;
    /// <summary>
    /// Invoked after Close when the server reports no error.
    /// </summary>
    public Action OnComplete { get { return m_OnComplete; } set { m_OnComplete = value; } }

	//ユーザーデータ作成失敗時に呼ばれます。
	private Action m_OnFailed;
	/// <summary>
	/// Invoked only on ERR_UNKNOWN, just before ReturnTitle.
	/// </summary>
	public Action OnFailed { get { return m_OnFailed; } set { m_OnFailed = value; } }

    // Use this for initialization
    public void Start()
    {
    }

    public void OpenPanelRegist(string animationName, bool request_my = true)
    {
        // Because the type is forced to NAME_INVITE (value 1), the second list entry is used, so
        // m_RegistList needs at least two entries or the index throws.
        m_RegistType = REGIST_TYPE.NAME_INVITE;
        // ラベル周り
        RegistLabels setting = m_RegistList[(int)m_RegistType];
        RegistGrp = setting.GrpParent;
        KeyboardUserName = setting.KeyboardUserName;
        KeyboardInviteCode = setting.KeyboardInviteCode;
        KeyboardPreRegistCode = setting.KeyboardPreRegistCode;
        // Each group stays active only if it equals the chosen group, so groups of the other types
        // are hidden.
        m_RegistList.ForEach(l => l.GrpParent.SetActive(l.GrpParent.Equals(RegistGrp)));

        // 表示リセット
        TextTermCheck.text = string.Format(GameString.GetString(Message.Common_msg.REG_AGREEMENT_CHECK_2), "<color=yellow>" + GameString.GetString(Message.Common_msg.REG_AGREEMENT_CHECK_1) + "</color>");
        // Every open starts at the form step with the checkbox cleared.
        RegistGrp.SetActive(true);
        AgreeGrp.SetActive(false);
        CheckMark.SetActive(false);

        base.OpenPanel(animationName, request_my);
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
    }

    protected override void PlayCloseAnimation(string animationName)
    {
        base.PlayCloseAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(this.gameObject, animationName);
    }

	/// <summary>
	/// Acts only while the agreement step is showing: it returns to the form, clears the check and
	/// turns the back key off again, the same as ButtonCancel.
	/// </summary>
	public override void OnEscape()
	{
        if(AgreeGrp.activeSelf)
        {
            RegistGrp.SetActive(true);
            AgreeGrp.SetActive(false);
            CheckMark.SetActive(false);
            BackKeyEnabled = false;
        }
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
		switch(iButton.name)
        {
            case "ButtonTerms":
                GUIManager.GetMenu<Menu_WebView>().OpenURL("/tos/agreement", GameString.GetString(Message.Common_msg.REG_AGREEMENT_CHECK_1));
                break;
            case "Checkbox":
                CheckMark.SetActive(!CheckMark.activeSelf);
                break;
            case "ButtonRegistration":
                // 必須判定
                if(KeyboardUserName.InputText.Trim().Length == 0)
                {
                    Dialog.Open("None", GameString.GetString(Message.Common_msg.REG_NAME_ERROR), EX2D_DialogType.OK);
                }
                else
                {
                    RegistGrp.SetActive(false);
                    AgreeGrp.SetActive(true);
                    // Enables the back key so OnEscape can return from the agreement step.
                    BackKeyEnabled = true;
                }
                break;
            case "ButtonCancel":
                RegistGrp.SetActive(true);
                AgreeGrp.SetActive(false);
                CheckMark.SetActive(false);
                BackKeyEnabled = false;
                break;
            case "ButtonOk":
                // 必須判定
                if (KeyboardUserName.InputText.Trim().Length == 0)
                {
                    Dialog.Open("None", GameString.GetString(Message.Common_msg.REG_NAME_ERROR), EX2D_DialogType.OK);
                    break;
                }
                if(!CheckMark.activeSelf)
                {
                    Dialog.Open("None", GameString.GetString(Message.Common_msg.REG_AGREEMENT_ERROR), EX2D_DialogType.OK);
                    break;
                }

                // Disabled so a second press can't send another request while this one is pending;
                // the response callback enables it again.
                iButton.ButtonEnable = false;

                int initialWeaponID = 0;
                Menu_InitialWeaponSelect wpMenu = GUIManager.GetMenu<Menu_InitialWeaponSelect>();
                if (wpMenu != null)
                {
                    // SelectedWeaponNo is offset by one, e.g. 2 is sent as "3"; if the menu is
                    // missing, 0 is sent.
                    initialWeaponID = wpMenu.SelectedWeaponNo + 1;
                }

                // Defaults used when the character menu is not found.
                string strFaceType = "m1";
                string strEyeType  = "1";
                Menu_InitializeCharaSelect charaMenu = GUIManager.GetMenu<Menu_InitializeCharaSelect>();
                if (charaMenu != null)
                {
                    strFaceType = charaMenu.GetFaceType();
                    strEyeType  = charaMenu.GetEyeType();
                }

                // Input stays blocked and the connecting indicator stays shown until the response
                // callback restores them.
                ControllerEnabled = false;
                GUIManager.I.DispConnecting(true);

                string inviteStr = string.Empty;
                // The invite code stays empty when the keyboard is null or has no text; it is
                // upper-cased when posted.
                if (KeyboardInviteCode != null
                    && !string.IsNullOrEmpty(KeyboardInviteCode.InputText) ) 
                {
                    inviteStr = KeyboardInviteCode.InputText;
                }
                
                // Stores the referrer parts on UserSettings, with empty strings for any missing
                // part; when attr is null, whatever UserSettings already holds is sent.
                var attr = Native.GetInstallReferrer();
                if (attr != null)
                {
                    Singleton<UserSettings>.I.PromC = (!string.IsNullOrEmpty(attr.fromCode)) ? attr.fromCode : string.Empty;
                    Singleton<UserSettings>.I.PromA = (!string.IsNullOrEmpty(attr.fromAffiliate)) ? attr.fromAffiliate : string.Empty;
                    Singleton<UserSettings>.I.PromP = (!string.IsNullOrEmpty(attr.fromParam)) ? attr.fromParam : string.Empty;
                }
                // Parameters are alternating key/value pairs; agreement and above18 are always
                // sent as "1".
                Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>("/user/create", HTTP.MakePostParams2(new string[] {
                    "name", KeyboardUserName.InputText,
                    "inviteCode", inviteStr.ToUpper(),
                    "leaderFace", strFaceType,
                    "leaderEye", strEyeType,
                    "initWeapon", initialWeaponID.ToString(),
                    "agreement", 1.ToString(),
                    "above18", 1.ToString(),
                    "d", NetworkNative.getUniqueDeviceId(),
                    "c", Singleton<UserSettings>.I.PromC,
                    "a", Singleton<UserSettings>.I.PromA,
                    "p", Singleton<UserSettings>.I.PromP,
                }),
                new APISuccess<UserMyModel>((response) =>
                {
                    // Input and the indicator are restored before the error code is inspected.
                    ControllerEnabled = true;
                    GUIManager.I.DispConnecting(false);

                    // 戻る処理、失敗扱い
                    System.Action backToTitle = () =>
                    {
                        if (OnFailed != null)
                            OnFailed();

                        ReturnTitle(null);
                    };


                    // Re-enabled for every response, so the user can press again after an error
                    // dialog.
                    iButton.ButtonEnable = true;

                    switch ((ErrorCode)response.GetErrorCode())
                    {
                        case ErrorCode.NONE:    // none
                            Native.PublishInstallToFacebook();

                            Close();

                            if (OnComplete != null)
                                OnComplete();
                            break;
                        default:
                            // エラー共通ダイアログ
                            Dialog.ErrorDialog(response, (errorCode) =>
                            {
                                switch (errorCode)
                                {
                                    case ErrorCode.ERR_UNKNOWN:
                                        backToTitle();
                                        break;
                                    default:
                                        // nothing to do.
                                        break;
                                }
                            });
                            break;
                    }

                }), null, false);
                break;
            case "KeyboardUserName":
            case "KeyboardInviteCode":
            case "KeyboardPreregistCode":
                // The pressed button's own Keyboard is opened, and its child TextMesh is updated
                // only when input ends with SUCCESS.
                iButton.GetComponent<Keyboard>().Open((result, text) =>
                {
                     if (result == Keyboard.RESULT.SUCCESS)
                     {
                         iButton.GetComponentInChildren<TextMesh>().text = text;
                     }
                });
                break;
        }
    }

}
