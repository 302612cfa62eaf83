// The start's prefabs of the account jobs: the first launch's talk and its weapon, character and registration
// steps, the download progress, the ban notice and the account transfer menus.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterAccountPrefabs()
	{
		Menu<Menu_Talk>((g, m) => {
			var window = Obj("MessageWindow", g);
			Add<SpeechText>(Add<TextMesh>(Obj("Speech", window)).gameObject);
			var skip = Button(g, "ButtonSkip", true);
			Set(m, "m_MessageWindow", window, "m_SpeechText", window.GetComponentInChildren<SpeechText>(), "m_SourceMaterial", new Material(Shader.Find("Diffuse")),
				"m_EventCharacterPrefabs", Prefab("(prefab)/TalkCharacter"), "m_ButtonSkipTween", Add<exSpriteColorTween>(skip.gameObject, "sprite", skip.GetComponent<exSprite>()));
			Refs(m, "m_CharacterName", "m_Mask", "m_BlackMask");
			Add<MeshRenderer>(Get<GameObject>(m, "m_Mask"));
			Add<MeshRenderer>(Get<GameObject>(m, "m_BlackMask"));
			Get<Menu_Talk.EventModel>(m, "m_CharacterPosition").m_Locator = Obj("CharacterLocator", g).transform;
		});
		Asset("(prefab)/TalkCharacter", () => Add<MeshRenderer>(Obj("TalkCharacter")).gameObject);

		Menu<Menu_InitialWeaponSelect>((g, m) => {
			foreach (var name in new[] { "ButtonOK", "ButtonNext", "ButtonPrev" })
				Button(g, name);
			Refs(m, "m_ScrollRing", "m_WeaponNametext", "m_WeaponTypeNametext", "m_WeaponDesctext", "m_MaskControll");
			Add<exSpriteBorder>(Get<Component>(m, "m_MaskControll").gameObject);
			Set(m, "_iconWeaponTypeLocator", Locator(g, "(prefab)/IconWeaponType"));
		});
		Asset("(prefab)/IconWeaponType", () => Add<IconWeaponType>(Add<exSprite>(Obj("IconWeaponType")).gameObject, "ToggleClip",
			Clip(Enum.GetValues(typeof(WeaponParameter.TYPE)).Length)).gameObject);
		foreach (var info in Menu_InitialWeaponSelect.weaponInfoDefinitions) {
			string name = info.model_name;
			Asset("Model/Weapon/" + name, () => Obj(name));
		}

		Menu<Menu_InitializeCharaSelect>((g, m) => {
			foreach (var name in new[] { "GenderNext", "GenderPrev", "FaceNext", "FacePrev", "EyeNext", "EyePrev", "ButtonCharaOK" })
				Button(g, name);
			Refs(m, "m_Locator", "m_GenderText", "m_EyeText", "m_FaceText");
			Set(m, "m_UIMotionController", new RuntimeAnimatorController[2]);
		});
		foreach (var path in Menu_InitializeCharaSelect.HEAD_PATH)
			Asset(path, () => Part(path.Substring(path.LastIndexOf('/') + 1)));
		foreach (var path in Menu_InitializeCharaSelect.BODY_PATH)
			Asset(path, () => Part(path.Substring(path.LastIndexOf('/') + 1)));

		Menu<Menu_Registration>((g, m) => {
			// One group of fields per kind of registration; the menu uses the name and invite code one.
			var kinds = new List<Menu_Registration.RegistLabels>();
			foreach (Menu_Registration.REGIST_TYPE t in Enum.GetValues(typeof(Menu_Registration.REGIST_TYPE))) {
				var group = Obj(t.ToString(), g);
				var labels = new Menu_Registration.RegistLabels { GrpParent = group };
				if (t == Menu_Registration.REGIST_TYPE.NAME_INVITE) {
					labels.KeyboardUserName = Keys(Button(group, "KeyboardUserName"), 10).GetComponent<Keyboard>();
					labels.KeyboardInviteCode = Keys(Button(group, "KeyboardInviteCode"), 10).GetComponent<Keyboard>();
					Button(group, "ButtonRegistration");
				}
				kinds.Add(labels);
			}
			var agree = Obj("AgreeGrp", g);
			foreach (var name in new[] { "ButtonOk", "ButtonCancel", "ButtonTerms" })
				Button(agree, name);
			Set(m, "m_RegistList", kinds, "AgreeGrp", agree, "CheckMark", Obj("CheckMark", Button(agree, "Checkbox").gameObject));
			Refs(m, "TextTermCheck");
		});
		Menu<Menu_GooglePlayGamesDialog>((g, m) => Set(m, "buttonLogin", Button(g, "ButtonLogin"), "buttonClose", Button(g, "ButtonClose")));
		Menu<Progress>((g, m) => {
			Refs(m, "GaugeBar", "Background", "m_PercentText", "m_CompletedText", "m_TargetTotalCountText");
			Add<MeshRenderer>(m.GaugeBar.gameObject);
			Add<PunchScaleTween>(Get<Component>(m, "m_CompletedText").gameObject);
			foreach (var name in new[] { "Slime1", "Slime2", "Slime3", "Slime4", "Slime5" }) {
				var slime = Obj(name, g);
				Add<MeshRenderer>(slime);
				Add<iTweenEvent>(slime);
				Set(m, name, slime);
			}
		});
		Menu<Menu_BAN>((g, m) => {
			Button(g, "ButtonTerms");
			Set(m, "m_ButtonOK", Button(g, "ButtonOK"), "m_ButtonMail", Button(g, "ButtonMail"));
			Refs(m, "m_TextCaption", "m_TextBody", "m_TextMail", "m_PortlaitGroup", "m_LandscapeGroup");
		});

		// Account transfer set-up: its screens are found by name; the inputs are keyboards.
		Menu<Menu_Advanced>((g, m) => {
			Button(g, "ButtonOK");
			Button(g, "ButtonCancel");
			Obj("GroupNotice", g);
			var select = Obj("GroupAdvancedSelect", g);
			Button(select, "ButtonMailAccount");
			Button(select, "ButtonGoogleAccount");
			var mail = Obj("GroupAdvancedMail", g);
			Keys(Button(mail, "InputMail"), 64);
			Keys(Button(mail, "InputPassword"), 64);
			Keys(Button(mail, "InputPassword2"), 64);
			Keys(Button(mail, "InputQuestionAnswer"), 64);
			Add<TextMesh>(Obj("Text", Button(mail, "InputQuestion").gameObject));
			var questions = Obj("GroupQuestionSelect", g);
			for (int i = 1; i <= 4; i++)
				Button(questions, "ButtonQuestion" + i);
			Picker(Obj("GroupGoogleAccountSelect", g), "ButtonSelectGoogleAccount");
			Refs(m, "m_ChangePasword", "m_ChangeSecret", "m_GoogleAccountSetPassword", "m_MailChangeSelect", "m_GoogleAccount",
				"m_GoogleChangePasword", "m_MailMessage", "m_GoogleMessage");
			// The registered screens: the choice of change, the forms (the new password in InputPassword and
			// InputPassword2, the question picked as on the set-up's form) and their buttons, apart from the footer's.
			Apart(Get<GameObject>(m, "m_MailChangeSelect"), "ChangePasswordButton");
			Apart(Get<GameObject>(m, "m_MailChangeSelect"), "ChangeSecretButton");
			Apart(Get<GameObject>(m, "m_GoogleAccount"), "GoogleChangePasswordButton");
			foreach (var form in new[] { "m_ChangePasword", "m_GoogleChangePasword", "m_GoogleAccountSetPassword" }) {
				var group = Get<GameObject>(m, form);
				var fields = form == "m_GoogleAccountSetPassword" ? new[] { "InputPassword", "InputPassword2" } : new[] { "InputCurrentPassword", "InputPassword", "InputPassword2" };
				foreach (var name in fields)
					Keys(Apart(group, name), 64);
				Apart(group, form == "m_ChangePasword" ? "MailChangePasswordButton" : "GoogleChangePasswordExecButton");
			}
			var secret = Get<GameObject>(m, "m_ChangeSecret");
			Set(m, "m_QuestionChangeText", Add<TextMesh>(Obj("Text", Apart(secret, "InputQuestion").gameObject)));
			Keys(Apart(secret, "InputQuestionAnswer"), 64);
			Apart(secret, "MailChangeSecretButton");
		});
		// Transfer login: by mail or by a Google account, and the form that writes a mail to the support when the
		// password is forgotten (a window for each orientation; the landscape one scrolls).
		Menu<Menu_AdvancedLogin>((g, m) => {
			Button(g, "ButtonOK");
			Button(g, "ButtonCancel");
			Refs(m, "m_SelectGroup", "m_MailAdvancedGroup", "m_GoogleAccountGroup", "m_ForgetGroup");
			var select = Get<GameObject>(m, "m_SelectGroup");
			foreach (var name in new[] { "ButtonMailAccount", "ButtonGoogleAccount", "ButtonForget" })
				Button(select, name);
			var mail = Get<GameObject>(m, "m_MailAdvancedGroup");
			Keys(Button(mail, "InputMail"), 64);
			Keys(Button(mail, "InputPassword"), 64);
			Picker(Get<GameObject>(m, "m_GoogleAccountGroup"), "ButtonSelectGoogleAccount");
			var forget = Get<GameObject>(m, "m_ForgetGroup");
			var scroll = Obj("ForgetScrollLandscape", forget);
			Add<BoxCollider>(scroll);
			Add<EX2D_ScrollView>(scroll, "direction", EX2D_ScrollView_Direction.Vertical);
			var landscape = Forget(scroll, "ForgetLandscape");
			Set(m, "m_FgWdPortrait", Forget(forget, "ForgetPortrait"), "m_FgWdLandscape", landscape, "m_ScrollItem", landscape.gameObject,
				"m_ForgetScrollHelperLandscape", Add<EX2D_ScrollView_Helper>(scroll, "m_ItemWidth", 400, "m_ItemHeight", 600));
		});
	}

	/// <summary>The forgotten-password form: pickers of account kind, mail domain and secret question and the keyboards
	/// of name, level, mail and answer, named with "_F" as the menu routes them.</summary>
	static ForgetWindow Forget(GameObject parent, string name)
	{
		var g = Obj(name, parent);
		var window = Add<ForgetWindow>(g);
		foreach (var field in new[] { "Name", "Level", "Mail", "A" })
			Set(window, "m_Input" + (field == "A" ? "Answer" : field), Keys(Button(g, "Input" + field + "_F"), 64).GetComponent<Keyboard>());
		foreach (var field in new[] { "AcountKind", "Domain", "Question" })
			Set(window, "m_Select" + field, Picker(g, "ButtonSelect" + (field == "AcountKind" ? "Account" : field == "Question" ? "Q" : field) + "_F"));
		return window;
	}

	/// <summary>A picker's button: its caption and, under a group named after it (the menus route an item by its
	/// parent's name), the SelectItem list it opens.</summary>
	static EX2D_Select Picker(GameObject parent, string name)
	{
		var button = Button(parent, name);
		Add<exSpriteBorder>(button.gameObject);
		var picker = Refs(Add<EX2D_Select>(button.gameObject, "ListItem", Prefab("(home)/SelectItem")), "Caption");
		Set(picker, "ListGroup", Obj(name + "Items", button.gameObject));
		return picker;
	}
}
