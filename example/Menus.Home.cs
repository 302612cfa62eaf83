// The start's prefabs for the home group of jobs: the screens the home menu's header leads to (present box, config),
// the login bonus, the tutorial talk and loading tips, the debug web view and the screens that only open. Each holds
// only the children, components and serialized references the code looks up.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterHomePrefabs()
	{
		// What the login bonus loads (its menu is built by LoginBonus): the logo, the base, the motions, the rewards.
		foreach (var name in new[] { "BonusLogo", "BonusBase", "BonusMotions" })
			Asset("Prefabs/UI/" + name, () => Obj(name));
		var rewards = new List<string> { "ItemGold", "ItemMate", "ItemJem" };
		// An item's model is named by its kind and the material the kind's ones digit gives, as the code names it.
		foreach (BONUS_KIND kind in Enum.GetValues(typeof(BONUS_KIND)))
			if (kind >= BONUS_KIND.ITEM_MAT_ICE_L)
				rewards.Add(string.Format("ItemMat_{0:D3}_{1}", (int)kind, (BONUS_MATERIAL)((int)kind % 10)));
		foreach (var name in rewards)
			Asset("Prefabs/UI/" + name, () => Add<BonusItem>(Obj(name)).gameObject);
		Asset("Effects/UI_Eff/BonusGet", () => Obj("BonusGet"));
		foreach (var sex in new[] { "m", "f" })
			UnityHost.RegisterAsset("Model/Controller/UI_LB_" + sex, () => UnityHost.AnimatorController("UI_LB_" + sex));
		// The faces of the characters who talk in the tutorials and advise on the menus (a blank picture each).
		foreach (var face in new[] { "face_erie_00", "face_erie_01", "face_bolis_01", "face_receptionist" })
			UnityHost.RegisterAsset("Textures/Character/Face/" + face, () => new Texture2D(128, 128));

		// The present box: a scroll list of presents, each with its receive button, a pager and "receive all".
		Menu<Menu_Present>((g, m) => {
			Set(m, "_presentScrollViewLocator", Locator(g, "(home)/PresentScrollView"), "_pagingOperatorLocator", Locator(g, "(prefab)/UIPagingOperator"),
				"_uIAdviceCharacterWindowLocator", Locator(g, "(home)/UIAdviceCharacterWindow"), "buttonReceiveAll", Apart(g, "ButtonReceiveAll"));
			Refs(m, "noPresentMessage");
		});
		Asset("(home)/PresentScrollView", () => {
			var g = HomeScroll("PresentScrollView");
			Add<PresentScrollView>(g, "scrollView", g.GetComponent<EX2D_ScrollView>(),
				"listItemPresentPrefab", Prefab("(home)/ListItemPresent").GetComponent<ListItemPresent>());
			return g;
		});
		Asset("(home)/ListItemPresent", () => {
			var g = UI("ListItemPresent");
			var item = Refs(Add<ListItemPresent>(g, "_listItemEquipmentLocator", Locator(g, "(home)/ListItemEquipment"),
				"_presentIconLocator", Locator(g, "(home)/UIPresentIcon"), "buttonReceive", Button(g, "ButtonReceive")),
				"textPresentDescription", "textMessage", "textRecievedTime");
			var message = Get<AutoNewLineTextMesh>(item, "textMessage");
			Set(message, "textMesh", Add<TextMesh>(message.gameObject));
			return g;
		});
		// What a present's picture and the disintegration's base icon need of an equipment cell.
		Asset("(home)/ListItemEquipment", () => {
			var g = UI("ListItemEquipment");
			Add<BoxCollider>(g, "size", new Vector3(100f, 100f, 10f));
			Add<EX2D_Button>(g);
			var item = Refs(Add<ListItemEquipment>(g, "_parameterIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText")), "texture",
				"Background", "TextCountValue", "itemCountLabels", "m_MaterialSynergyEffect", "m_Mask", "m_selectedMark", "m_LoadingAnimation");
			Add<TextMesh>(item.TextCountValue.gameObject);
			var frames = ScriptableObject.CreateInstance<exAtlas>();
			frames.elements = new[] { new exAtlas.Element { name = "thumb_bg_c_010" } };
			item.Background.SetSprite(frames, 0);
			return g;
		});
		Asset("(home)/UIAdviceCharacterWindow", () => {
			var g = UI("UIAdviceCharacterWindow");
			var w = Refs(Add<UIAdviceCharacterWindow>(g), "textMessage");
			Places(g, "Initial", "Show");
			Set(w, "windowTweener", g.GetComponent<ToggleTransformTweener>(), "charaFace", CharaFace(g));
			return g;
		});
		Asset("(home)/UIPresentIcon", () => {
			var g = UI("UIPresentIcon");
			Add<exSprite>(g);
			Set(Add<ToggleImage>(g), "ToggleClip", Clip(Enum.GetValues(typeof(PresentIconType)).Length));
			Add<UIPresentIcon>(g);
			return g;
		});
		// The config screen: an on/off pair of buttons a setting, and the cache, account transfer and serial buttons.
		Menu<Menu_Config>((g, m) => {
			var switches = Obj("ConfigSwitches", g);
			foreach (var name in new[] { "ButtonBgm", "ButtonSound", "ButtonStopper", "ButtonSafety", "ButtonRotation" }) {
				var row = Obj(name, switches);
				Obj("ActiveOn", row);
				Obj("ActiveOff", row);
				Apart(row, "DeactiveOn");
				Apart(row, "DeactiveOff");
			}
			Apart(Obj("ButtonCache", g), "Button");
			Apart(g, "ButtonAdvance");
			Apart(g, "ButtonSerial");
			Refs(m, "m_Collider");
		});
		// The screens that only open (nothing in the game opens them but their GUIManager).
		Menu<Menu_PictureBook>(null);
		Menu<Menu_PlayerDetail>(null);
		Menu<Menu_SerialNumber>(null);
		Menu<Menu_Template>(null);
		Menu<Menu_Effect>(null);
		Menu<Menu_Other>(null);
		Menu<Menu_RetireResult>(null);
		Menu<Menu_PauseDialog>(null);
		Menu<Menu_NoCoinDialog>(null);
		Menu<Menu_CoinUseDialog>(null);
		Menu<Menu_Dialog>(null);
		Menu<Menu_WebDebug>(null);
		Menu<Menu_Friend>((g, m) => m.ScrollViewHelper = HomeScroll("ScrollView", g).GetComponent<EX2D_ScrollView_Helper>());
		Menu<Menu_Ranking>((g, m) => Set(m, "scrollView", HomeScroll("ScrollView", g).GetComponent<EX2D_ScrollView>(),
			"Slider", Refs(Add<VerticalSlider>(Obj("Slider", g)), "m_Thumb")));
		Menu<Menu_Setting>((g, m) => Refs(m, "ButtonSEOn", "ButtonSEOff", "ButtonBGMOn", "ButtonBGMOff"));
		Menu<Menu_Help>((g, m) => {
			var indicators = new GameObject[4];
			for (int i = 0; i < indicators.Length; i++) {
				indicators[i] = Obj("PagingIndicator" + i, g);
				Add<exSprite>(indicators[i]);
				Set(Add<ToggleImage>(indicators[i]), "ToggleClip", Clip(2));
			}
			Set(m, "Scroll", HomeScroll("Scroll", g).GetComponent<EX2D_ScrollView>(), "PagingIndicators", indicators,
				"PrevPageButton", Button(g, "PagePrev").gameObject, "NextPageButton", Button(g, "PageNext").gameObject);
		});
		for (int page = 0; page < 4; page++) {
			string name = "Help" + page;
			Asset("Help/" + name, () => Obj(name));
		}
		Menu<Menu_Disintegration>((g, m) => {
			var pane = Get<object>(m, "m_BaseCompoEquipmentInfoPane");
			Set(pane, "listItemLocator", Obj("BaseItemLocator", g).transform);
			Set(m, "ListItemPrefab", Prefab("(home)/ListItemEquipment"), "_scrollViewLocator", Locator(g, "(home)/Equip_ScrollView"));
			Refs(m, "perspectiveCameraLocator", "m_GroupListView");
			Add<Camera>(Get<Transform>(m, "perspectiveCameraLocator").gameObject);
		});
		Asset("(home)/Equip_ScrollView", () => {
			var g = HomeScroll("Equip_ScrollView");
			Add<Equip_ScrollView>(g, "scrollView", g.GetComponent<EX2D_ScrollView>());
			return g;
		});
		Asset("(home)/SelectItem", () => {
			var g = Obj("SelectItem");
			Add<exSprite>(g).height = 40f;
			Add<BoxCollider>(g, "size", new Vector3(140f, 40f, 10f));
			Add<EX2D_Button>(g);
			Add<TextMesh>(Obj("Text", g));
			return g;
		});
		// The help a quest's battle shows over the battle until a tap (its window is BattleHelp's).
		Menu<Menu_HelpInGame>(null, inGame: true);
	}

	/// <summary>UIScene's part for the tutorials: the menu buttons stay locked until the tutorial step before them, and
	/// the loading tips window (kept across scenes) with the tips it picks from for a quest's start and end.</summary>
	static void HomeScene()
	{
		Set(GameObject.Find("UITutorialManager").GetComponent<UITutorialManager>(), "m_IsHideButton", true);
		var tips = Obj("LoadingTipsWindow");
		var lists = new List<LoadingTipsWindow.MessageList> {
			new LoadingTipsWindow.MessageList { key = "GO_QUEST", messages = new List<string> { "LOADING_TIPS_001", "LOADING_TIPS_002" } },
			new LoadingTipsWindow.MessageList { key = "CLEAR_QUEST", messages = new List<string> { "LOADING_TIPS_003" } } };
		var root = Obj("Root", tips);
		Add<LoadingTipsWindow>(tips, "root", root, "messageLists", lists, "textTips", Add<TextMesh>(Obj("Tips", root)), "uiCharaFace", CharaFace(root));
		BattleHelp();
	}

	/// <summary>The in-battle help window (kept across scenes, as the tips): the speaker's face and typed text, one panel a
	/// help (0 recovery to 4 character change) with its captions, and the material that shows the help's picture.</summary>
	static void BattleHelp()
	{
		var g = Obj("BattleHelpWindow");
		var root = Obj("DialogRoot", g);
		var frame = Obj("TalkFrame", root);
		var w = Add<BattleHelpWindow>(g, "dialogRoot", root.transform, "charaIcon", CharaFace(root), "talkFrame", frame.transform,
			"speech", Add<SpeechText>(Add<TextMesh>(Obj("Speech", frame)).gameObject), "speak", Add<MeshRenderer>(Obj("Speak", frame)),
			"nospeak", Add<MeshRenderer>(Obj("NoSpeak", frame)), "imgMat", new Material(Shader.Find("Diffuse")));
		var captions = new[] { "recovery01", "skill01 skill02", "combo01 combo02", "backattack01", "charachange01 charachange02" };
		for (int i = 0; i < captions.Length; i++) {
			var panel = Obj("Help" + i, root);
			Set(w, "help" + i, panel);
			foreach (var name in captions[i].Split(' '))
				Set(w, name, Add<TextMesh>(Obj(name, panel)));
		}
	}

	/// <summary>A character's face: its icon plane, which shows the face picture.</summary>
	static UICharaFace CharaFace(GameObject parent)
	{
		var face = Add<UICharaFace>(Obj("CharaFace", parent));
		Set(face, "m_FaceIconTrans", Add<MeshRenderer>(Obj("FaceIcon", face.gameObject)).transform);
		return face;
	}

	/// <summary>The talk box over the menus (tutorials): the speaker's face, the frame and its typed text.</summary>
	static void TalkBox(GameObject g, Menu_TalkInGame m)
	{
		var frame = Obj("TalkFrame", g);
		Add<PositionOrientationHandler>(frame);
		Set(m, "charaIcon", CharaFace(g), "talkFrame", frame.transform, "speech", Add<SpeechText>(Add<TextMesh>(Obj("Speech", frame)).gameObject),
			"speak", Add<MeshRenderer>(Obj("Speak", frame)), "nospeak", Add<MeshRenderer>(Obj("NoSpeak", frame)));
	}

	/// <summary>The login bonus: the round's number on its logo, the character and the base whose day locators the
	/// character walks along, and the models the code loads for them (the day's rewards, the logo, the motions).</summary>
	static void LoginBonus(GameObject g, Menu_LoginBonus m)
	{
		var digits = ScriptableObject.CreateInstance<exAtlas>();
		var elements = new List<exAtlas.Element>();
		for (int i = 0; i < 10; i++)
			elements.Add(new exAtlas.Element { name = m.SPRITENUM_NAME + i });
		digits.elements = elements.ToArray();
		var number = Add<exSprite>(Obj("Number", Obj("BonusLogo", g)));
		number.SetSprite(digits, 0);
		var models = Obj("Models", g);
		var locator = Obj("BaseModelLocator", models);
		for (int day = 0; day <= m.DAILY_COUNT; day++)
			Obj(m.DAILY_LOCATOR_NAME + day, locator).transform.localPosition = new Vector3(day, 0f, 0f);
		Set(m, "m_NumSprite", number, "m_LogoLocator", Add<ScalePositionOrientationHandler>(Obj("LogoLocator", g)), "m_Models", models.transform,
			"m_BaseLocator", locator.transform);
		Refs(m, "m_NumLocator", "m_RoundLocator", "m_CharacterLocator");
	}

	/// <summary>The common dialog's blocks for spending gems (stamina, box extension) and for choosing from a list.</summary>
	static void DialogBlocks(GameObject g, Dialog d)
	{
		var crystal = Obj("CrystalBlock", g);
		HomeTexts(crystal, "TextCurrent", "TextNext");
		var box = Obj("BoxExtendBlock", g);
		HomeTexts(Obj("Crystal", box), "TextCurrent", "TextNext");
		HomeTexts(Obj("Box", box), "TextCurrentBox", "TextMaxBox");
		var select = Button(g, "ButtonSelection");
		Add<exSpriteBorder>(select.gameObject);
		Set(d, "CrystalBlock", crystal, "BoxExtendBlock", box, "SelectionBlock",
			Refs(Add<EX2D_Select>(select.gameObject, "ListItem", Prefab("(home)/SelectItem")), "ListGroup", "Caption"));
	}

	/// <summary>TextMesh children of parent with the given names.</summary>
	static void HomeTexts(GameObject parent, params string[] names)
	{
		foreach (var name in names)
			Add<TextMesh>(Obj(name, parent));
	}

	/// <summary>A button between the rows of the places Button gives, so that a touch on it is not taken by a button
	/// of another open panel (the footer's) that Button put at the same place.</summary>
	static EX2D_Button Apart(GameObject parent, string name)
	{
		var button = Button(parent, name);
		button.transform.localPosition += new Vector3(0f, 35f, 0f);
		return button;
	}

	/// <summary>A vertical scroll view (a prefab's root, or a child of parent): its helper lays the items out in a column.</summary>
	static GameObject HomeScroll(string name, GameObject parent = null)
	{
		var g = parent == null ? UI(name) : Obj(name, parent);
		Add<EX2D_ScrollView_Helper>(g, "m_ItemWidth", 400, "m_ItemHeight", 90);
		Add<EX2D_ScrollView>(g, "direction", EX2D_ScrollView_Direction.Vertical, "ScrollViewSize", new Vector2(400f, 600f));
		return g;
	}

}
