// The start's prefabs for the equipment group of jobs: the gacha menu and the parts it loads (show case, display
// car, mascot, list of the lineup, result detail), the equipment hub, lists, change, enhancement (Kyoka) with the
// synthesis presentation (Gousei), evolution (Shinka) and disintegration, each with only what the code looks up.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterEquipmentPrefabs()
	{
		// The lambda receives the menu's GameObject g and its Menu_Gacha component m. The Get on
		// m_ListTimeDisplay two lines down reads one of the fields named to Refs here, so Refs has
		// to run before it.
		Menu<Menu_Gacha>((g, m) => {
			Refs(m, "GroupResult", "Background", "TextOwnGemValue", "PageLocator", "m_GachaShowCaseLocator", "m_GachaSlimeHigeLocator",
				"m_TextDescriveRegulation", "m_TextDescriveRegulationPart", "initialEventPlayer", "m_ListTimeDisplay");
			// Background is read straight off m, so it is whatever Refs has just put in that
			// field.
			Colors(m.Background);
			// EquipParts runs Refs for textLeftTime on the time display. If that field holds a
			// TextMeshHelper, it also puts a TextMesh beside it.
			EquipParts(Get<GachaLeftTimeDisplay>(m, "m_ListTimeDisplay"), "textLeftTime");
			// againButton takes the exSprite found on the button's own object. Unity's
			// GetComponent yields null when there is none, and that null would be stored.
			var again = Button(g, "ButtonAgain", true);
			// The scroll view lives on a child named ScrollView. Its helper is added to that same
			// child before it is stored in ScrollViewHelper.
			var scroll = Obj("ScrollView", g);
			Add<EX2D_ScrollView>(scroll);
			// Set takes field names and values in pairs. The two locators ask for the list display
			// and the terms prefab registered just below, so their paths must stay equal to those
			// Asset paths.
			Set(m, "againButton", again.GetComponent<exSprite>(), "ScrollViewHelper", Add<EX2D_ScrollView_Helper>(scroll),
				"m_ButtonGachaStart", Button(g, "ButtonCosmoGacha").gameObject,
				"m_GachaEquipmentListDisplayLocator", Locator(g, "(equip)/GachaEquipmentListDisplay"),
				"m_TermsContractLocator", Locator(g, "(equip)/TermsContract"));
		});
		Asset("(equip)/GachaEquipmentListDisplay", () => {
			var g = UI("GachaEquipmentListDisplay");
			// listItemPrefab is the ListItemGachaEquipment component of the asset at
			// (equip)/ListItemGachaEquipment. That factory returns the very object it added this
			// component to, so GetComponent finds it.
			var list = Refs(Add<GachaEquipmentListDisplay>(g, "listItemPrefab", Prefab("(equip)/ListItemGachaEquipment").GetComponent<ListItemGachaEquipment>()),
				"displayStandCenterPosition");
			// Appends one default stand step of four rows. Get must hand back a list that already
			// exists, since Add is called on it with no check.
			Get<List<GachaDisplayStandStepDefinition>>(list, "standStepDefaultDefinitions").Add(new GachaDisplayStandStepDefinition { rowCount = 4 });
			return g;
		});
		Asset("(equip)/ListItemGachaEquipment", () => {
			var g = UI("ListItemGachaEquipment");
			// The show case display object shares its GameObject with the ListItemGachaEquipment
			// added on the next line.
			Add<GachaShowCaseDisplayObject>(g);
			return Add<ListItemGachaEquipment>(g, "_listItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment")).gameObject;
		});
		Asset("(equip)/TermsContract", () => {
			var g = UI("TermsContract");
			// The three buttons Terms1, Terms2 and Terms3 are children of the object that then
			// gets TermsContract.
			foreach (var name in new[] { "Terms1", "Terms2", "Terms3" })
				Button(g, name);
			return Add<TermsContract>(g).gameObject;
		});
		Asset("shop/GachaShowCase", () => {
			var g = Obj("GachaShowCase");
			Refs(Add<GachaShowCase>(g), "displayObjectsRoot", "infoPaneWith1Item", "infoPaneWith2Item", "gachaDisplayCarLocator", "showCaseCenterPosition");
			return g;
		});
		Asset("shop/GachaDisplayCar", () => {
			var g = Obj("GachaDisplayCar");
			// The car and the camera node that the first visit's opening animates.
			Add<Animation>(Obj("gacha_car00(Clone)", g));
			Add<Animation>(Obj("UI_car_camera(Clone)", g));
			return Add<GachaDisplayCar>(g).gameObject;
		});
		// The opening's music (first visit), whose length times the switch to the menu's.
		UnityHost.RegisterAsset("BGM_GachaOp_DL", () => AudioClip.Create("BGM_GachaOp_DL", 44100, 1, 44100, false, false));
		Asset("shop/GachaSlimeHige", () => {
			var g = Obj("GachaSlimeHige");
			Add<Animation>(Obj("gacha_treasurebox00(Clone)", g));
			return Add<GachaSlimeHige>(g).gameObject;
		});
		// The equipment cell is built by EquipListItem. The gacha list item, the selection plate,
		// the Shinka windows and others locate it by this path.
		Asset("(equip)/ListItemEquipment", EquipListItem);
		// Each type gives one icon asset whose path is (equip)/ plus the type's name. Renaming one
		// of these types therefore changes its path, and the caption below spells those paths out.
		foreach (var type in new[] { typeof(IconEquipmentType), typeof(IconMaterial), typeof(IconWeaponType), typeof(UIRarityIcon) })
			EquipIcon(type);
		Asset("(equip)/EquipmentDetailWindowCaption", () => {
			// Refs returns the component it was given, so caption is the
			// EquipmentDetailWindowCaption and g is its object.
			var caption = Refs(Add<EquipmentDetailWindowCaption>(UI("EquipmentDetailWindowCaption")), "textName");
			var g = caption.gameObject;
			// The four icon locators use exactly the paths that EquipIcon builds from the four
			// types above.
			Set(caption, "_iconEquipmentTypeLocator", Locator(g, "(equip)/IconEquipmentType"), "_iconMaterialLocator", Locator(g, "(equip)/IconMaterial"),
				"_iconWeaponTypeLocator", Locator(g, "(equip)/IconWeaponType"), "_rarityIconLocator", Locator(g, "(equip)/UIRarityIcon"));
			return g;
		});
		// The window tween's object gets the places Initial and Show. Parameter and cost each
		// locate (prefab)/EquipmentStatusIconText through a separate Locator call.
		Menu<Menu_GachaEquipmentDetail>((g, m) => {
			Refs(m, "textDescription", "textSkillName", "textSkillDescription", "windowTween");
			Places(Get<Component>(m, "windowTween").gameObject, "Initial", "Show");
			Set(m, "_equipmentDetailWindowCaptionLocator", Locator(g, "(equip)/EquipmentDetailWindowCaption"),
				"_parameterIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_costIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"));
		});
		RegisterEquipmentHubPrefabs();
		RegisterKyokaPrefabs();
		RegisterGouseiPrefabs();
		RegisterShinkaPrefabs();
		RegisterDisintPrefabs();
		// The reveal's pieces: the slimes, treasure boxes and gates the rarity draws, the cut-in, the result marks.
		for (int i = 0; i < 4; i++) {
			// D2 pads the counter to two digits, so i = 3 gives 03 and the paths gacha_slime_03,
			// gacha_tresurebox_03 and gacha_gate_03. Four of each are registered, 00 to 03.
			string n = i.ToString("D2");
			Asset("Gacha/prefab/slime/gacha_slime_" + n, () => {
				var g = Obj("gacha_slime");
				// Obj returns the new object, and each outer call uses it as the parent. This
				// builds the chain gacha_slime, chr_null, Waist, slime_loc.
				Obj("slime_loc", Obj("Waist", Obj("chr_null", g)));
				return g;
			});
			Asset("Gacha/prefab/tresurebox/gacha_tresurebox_" + n, () => Obj("gacha_tresurebox"));
			Asset("Gacha/prefab/gate/gacha_gate_" + n, () => Obj("gacha_gate"));
		}
		Asset("Gacha/prefab/background/gacha_blackboard", () => Obj("gacha_blackboard"));
		// Enum.GetValues yields each member of RARITY_TYPE, so every rarity gets four result
		// objects, one for each mark.
		foreach (RARITY_TYPE rarity in Enum.GetValues(typeof(RARITY_TYPE)))
			foreach (var mark in new[] { "gacha_result_", "resultAura_", "result_Rare_", "result_RareHorizontal_" }) {
				// The rarity's number is padded to two digits. A rarity of value 2 with the mark
				// resultAura_ gives Gacha/prefab/Result/resultAura_02.
				string path = "Gacha/prefab/Result/" + mark + ((int)rarity).ToString("D2");
				// path is declared inside the loop body, so each lambda keeps its own copy. The
				// object is named after the text past the last slash, which is resultAura_02 in
				// the example.
				Asset(path, () => Obj(path.Substring(path.LastIndexOf('/') + 1)));
			}
	}

	/// <summary>The equipment hub and the change of a piece: the menus, their windows and plates, and the list of
	/// equipment with its sorter that most menus of the group hold.</summary>
	static void RegisterEquipmentHubPrefabs()
	{
		Menu<Menu_Equipment>((g, m) => {
			// x starts at -300 and grows by 150 after each part. This puts the five parts at -300,
			// -150, 0, 150 and 300, all at y 140 and the default z of 100.
			float x = -300f;
			foreach (var part in new[] { "_characterStatusWindowLocator:EquipmentCharacterStatusWindow", "_weaponSelectionPlateLocator:EquipmentSelectionPlate",
					"_headSelectionPlateLocator:EquipmentSelectionPlate", "_bodySelectionPlateLocator:EquipmentSelectionPlate",
					"_equipmentDetailModelLocator:EquipmentDetailModel" }) {
				// Split(':')[1] is the prefab name under (equip)/, and Split(':')[0] is both the
				// locator's new name and the menu field it is stored in.
				var locator = EquipAt(Locator(g, "(equip)/" + part.Split(':')[1]), x, 140f);
				x += 150f;
				locator.name = part.Split(':')[0];
				Places(locator.gameObject, "Right", "Left", "Show");
				Set(m, part.Split(':')[0], locator);
			}
			// These buttons get no EquipAt, so their positions are whatever Button gives them.
			Set(m, "_costIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"buttonRightArrow", Button(g, "ButtonRightArrow"), "buttonLeftArrow", Button(g, "ButtonLeftArrow"),
				"buttonEquipmentList", Button(g, "ButtonEquipmentList"), "buttonKyoka", Button(g, "ButtonKyoka"), "buttonShinka", Button(g, "ButtonShinka"),
				"buttonDisintegration", Button(g, "ButtonDisintegration"), "buttonItemList", Button(g, "ButtonItemList"), "buttonRecipe", Button(g, "ButtonRecipe"));
		});
		Asset("(equip)/EquipmentCharacterStatusWindow", () => {
			var g = UI("EquipmentCharacterStatusWindow");
			// Atk, hp and def each get their own Locator call on the same status icon text prefab.
			// Refs then fills the name, skill and synergy fields of the window.
			Refs(Add<EquipmentCharacterStatusWindow>(g, "_atkIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_hpIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_defIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_iconMaterialLocator", Locator(g, "(equip)/IconMaterial")),
				"textCharacterName", "textWeaponSkillName", "textHeadSkillName", "textBodySkillName", "synergyPart", "textSynergyValue");
			return g;
		});
		Asset("(equip)/EquipmentSelectionPlate", () => {
			var g = UI("EquipmentSelectionPlate");
			var plate = Refs(Add<EquipmentSelectionPlate>(g, "_iconEquipmentTypeLocator", Locator(g, "(equip)/IconEquipmentType"),
				"_listItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment"), "_costIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_levelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText")), "textEquipmentName");
			// textEquipmentName is read as a TextMesh, so Refs must leave one in that field. The
			// scroller goes on that text's own object.
			Add<TextMeshScroller>(Get<TextMesh>(plate, "textEquipmentName").gameObject);
			return g;
		});
		// The foreach variable is fresh on each pass, so each factory builds the part named by its
		// own path.
		foreach (var model in CharaModel.mannequinModels)
			Asset(model, () => Part(model));
		// The list menu's scroll view sits at (0, 130) and the box extension at (150, 330), both
		// at the default z of 100.
		Menu<Menu_EquipmentList>((g, m) => Set(m, "_equipmentScrollViewLocator", EquipAt(Locator(g, "(equip)/Equip_ScrollView"), 0f, 130f),
			"_boxExtendLocator", EquipAt(Locator(g, "(equip)/BoxExtend"), 150f, 330f)));
		Asset("(equip)/BoxExtend", () => {
			var g = UI("BoxExtend");
			// The extend button sits at the box's own origin, z included. It is set as
			// extendButton when the component is added, and Refs then fills textMessage.
			return Refs(Add<BoxExtend>(g, "extendButton", EquipAt(Button(g, "ButtonBoxExtend"), 0f, 0f, 0f)), "textMessage").gameObject;
		});
		Menu<Menu_EquipmentDetail>((g, m) => {
			Refs(m, "textNextExp", "textDescription", "textSkillName", "textSkillDescription", "bgMaskTween", "windowTween", "characterModelTween",
				"weaponModelTween", "weaponPosition", "characterPosition");
			Colors(Get<Component>(m, "bgMaskTween").gameObject);
			foreach (var tween in new[] { "windowTween", "characterModelTween", "weaponModelTween" })
				Places(Get<Component>(m, tween).gameObject, "Initial", "Show");
			// x steps through -150, 0 and 150 for Close, Kyoka and Shinka at y -330. Each button
			// is stored under "button" plus its name. Its ToggleTransformTweener is stored under
			// that name plus "Tween", read from the button's object after Places; GetComponent
			// gives null if none is there.
			float x = -150f;
			foreach (var name in new[] { "Close", "Kyoka", "Shinka" }) {
				var button = EquipAt(Button(g, "Button" + name), x, -330f);
				x += 150f;
				Places(button.gameObject, "Initial", "Show", "InitialLeft", "InitialRight", "InitialCenter", "ShowLeft", "ShowRight", "ShowCenter");
				Set(m, "button" + name, button, "button" + name + "Tween", button.GetComponent<ToggleTransformTweener>());
			}
			Set(m, "_equipmentDetailWindowCaptionLocator", Locator(g, "(equip)/EquipmentDetailWindowCaption"),
				"_parameterIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_costIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_levelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_equipmentDetailModelLocator", Locator(g, "(equip)/EquipmentDetailModel"));
			// Runs after every part above is placed, so each top-level child is shifted.
			EquipFront(g);
		});
		Menu<Menu_SelectCharacterList>((g, m) => {
			var model = Locator(g, "(equip)/EquipmentDetailModel");
			Places(model.gameObject, "Show", "Right", "Left");
			EquipParts(m, "textCharacterName", "textDescription", "freeCaption", "textFreeCaption");
			// freeCaption is read as a GameObject before it gets an iTweenEvent, so Refs must have
			// stored a GameObject there.
			Add<iTweenEvent>(Get<GameObject>(m, "freeCaption"));
			// The arrows sit at x ±150 on y 0 and OK at (0, -330), all at z 100.
			Set(m, "_equipmentDetailModelLocator", model, "buttonRightArrow", EquipAt(Button(g, "ButtonRightArrow"), 150f, 0f),
				"buttonLeftArrow", EquipAt(Button(g, "ButtonLeftArrow"), -150f, 0f), "buttonOk", EquipAt(Button(g, "ButtonOk"), 0f, -330f));
		});
		Menu<Menu_EquipmentChange>((g, m) => {
			var model = Locator(g, "(equip)/EquipmentDetailModel");
			Places(model.gameObject, "Show");
			Refs(m, "CharacterChangeGroup", "TextEye", "TextFace", "TextGender", "TextCharaName");
			Set(m, "_equipmentDetailModelLocator", model);
			// Each row's arrows under an object named after it ("gender/Next").
			float y = 250f;
			foreach (var alias in new[] { "eye", "face", "gender" }) {
				var row = Obj(alias, g);
				// Each arrow's AliasName is its row's name, which is also its parent's name, so a
				// row's Prev and Next share one alias.
				Set(EquipAt(Button(row, "Prev"), -150f, y), "AliasName", alias);
				Set(EquipAt(Button(row, "Next"), 150f, y), "AliasName", alias);
				y -= 80f;
			}
			// The name plate at (0, 330) carries a Keyboard, and its child Name carries a
			// TextMesh.
			var plate = EquipAt(Button(g, "NamePlate"), 0f, 330f);
			Add<Keyboard>(plate.gameObject);
			Add<TextMesh>(Obj("Name", plate.gameObject));
			// OK and Cancel are placed at x -150 and 0 on y -330, but neither is set in a field of
			// m here.
			EquipAt(Button(g, "ButtonCharaOK"), -150f, -330f);
			EquipAt(Button(g, "ButtonCharaCancel"), 0f, -330f);
		});
		// The other faces' heads: the character's ("%s" replaced) and the default one a change of gender puts on.
		foreach (var face in new[] { "m2", "m3", "f1", "f2", "f3" })
			foreach (var head in new[] { "h_" + face + "_000", "h_" + face + "_0000_01_0" })
				Asset(head, () => Part(head));
		// A woman's body, beside the man's of Menus.cs ("b_%s_000" with the gender).
		Asset("b_f_000", () => Part("b_f_000"));
		// The plain weapon that a weapon taken off leaves in the hand.
		Asset("w_b_1000", () => Obj("w_b_1000"));
		Asset("(equip)/EquipmentDetailModel", () => {
			var g = Obj("EquipmentDetailModel");
			// The player locator takes its path from CharacterGenerator.UIPlayerPrefabPath, not
			// from a literal.
			return Add<EquipmentDetailModel>(g, "_uiPlayerLocator", Locator(g, CharacterGenerator.UIPlayerPrefabPath)).gameObject;
		});
		Menu<Menu_EquipmentChangeList>((g, m) => {
			Refs(m, "synergyDescriptionWindow");
			// The selected detail sits at (-150, 340). The scroll view is at (0, 130), as in the
			// list menu. OK and Cancel are at x -150 and 0 on y -330. The status window gets no
			// EquipAt.
			Set(m, "_equipmentChangeDetailSelectedLocator", EquipAt(Locator(g, "(equip)/EquipmentChangeDetailSelected"), -150f, 340f),
				"_equipmentChangeStatusWindowLocator", Locator(g, "(equip)/EquipmentChangeStatusWindow"),
				"_equipmentScrollViewLocator", EquipAt(Locator(g, "(equip)/Equip_ScrollView"), 0f, 130f),
				"buttonOk", EquipAt(Button(g, "ButtonOk"), -150f, -330f), "buttonCancel", EquipAt(Button(g, "ButtonCancel"), 0f, -330f));
			EquipFront(g);
		});
		Asset("(equip)/EquipmentChangeDetailSelected", () => {
			var g = UI("EquipmentChangeDetailSelected");
			// The detail button sits 150 to the right of the window's origin at z 0.
			Refs(Add<EquipmentChangeDetailSelected>(g, "_selectedListItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment"),
				"_selectedCostIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_selectedParameterIconTextLocator",
				Locator(g, "(prefab)/EquipmentStatusIconText"), "buttonDetail", EquipAt(Button(g, "ButtonDetail"), 150f, 0f, 0f)), "textSelectedEquipmentName");
			return g;
		});
		Asset("(equip)/EquipmentChangeStatusWindow", () => {
			var g = UI("EquipmentChangeStatusWindow");
			Refs(Add<EquipmentChangeStatusWindow>(g, "_costIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_atkIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_hpIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_defIconTextLocatorLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_iconMaterialLocator", Locator(g, "(equip)/IconMaterial")),
				"synergyPart", "textSynergyValue", "noSynergyPart");
			return g;
		});
		Asset("(equip)/Equip_ScrollView", () => {
			var g = UI("Equip_ScrollView");
			// The view, its size handler, the creator and the helper all sit on the child
			// ScrollView, while Equip_ScrollView goes on g.
			var scroll = Obj("ScrollView", g);
			var view = Add<EX2D_ScrollView>(scroll, "direction", EX2D_ScrollView_Direction.Vertical);
			// Portrait and landscape are both 420 by 300, so turning the screen leaves the view's
			// size unchanged.
			Add<ScrollViewSizeOrientationHandler>(scroll, "scrollView", view, "portraitSize", new Vector2(420f, 300f), "landscapeSize", new Vector2(420f, 300f));
			// The creator is added first so it can be passed to the helper, and the helper is then
			// set back on the creator. This fills both ends of the link.
			var creator = Add<EquipmentScrollViewListItemCreator>(scroll);
			Set(creator, "scrollViewHelper", Add<EX2D_ScrollView_Helper>(scroll, "listItemCreator", creator, "m_ItemWidth", 100, "m_ItemHeight", 100, "m_Line", 4));
			// The sorter path (equip)/EquipmentScrollViewSorter is the one that
			// Sorter<EquipmentScrollViewSorter> registers from the type's name.
			Add<Equip_ScrollView>(g, "scrollView", view, "listItemCreator", creator,
				"listItemEquipmentPrefab", Prefab("(equip)/ListItemEquipment").GetComponent<ListItemEquipment>(),
				"m_ScrollViewSorterLocator", Locator(g, "(equip)/EquipmentScrollViewSorter"));
			return g;
		});
		// The filter and sort buttons of the equipment list's sorter stand at y -380.
		Sorter<EquipmentScrollViewSorter>(-380f);
	}

	/// <summary>The enhancement (Kyoka): its menu, the base's window, the scale the materials go on, the list of
	/// materials, the count selecter, the exp and coin window.</summary>
	static void RegisterKyokaPrefabs()
	{
		Menu<Menu_Kyoka>((g, m) => {
			// The base window at (-120, 250) and the items view at (0, -300) each get the places
			// Initial and Show.
			var window = EquipAt(Locator(g, "(equip)/SingleEquipmentSelectionWindow"), -120f, 250f);
			Places(window.gameObject, "Initial", "Show");
			var items = EquipAt(Locator(g, "(equip)/ItemsScrollView"), 0f, -300f);
			Places(items.gameObject, "Initial", "Show");
			Refs(m, "itemsSelectionScaleTouchArea", "plusSprite", "itemCountSelecter", "gouseiSynergyBonus", "perspectiveCameraLocator");
			Add<iTweenEvent>(Get<Component>(m, "plusSprite").gameObject, "tweenName", "Appear");
			// perspectiveCameraLocator is read as a Transform, and a Camera is added to its
			// object.
			Add<Camera>(Get<Transform>(m, "perspectiveCameraLocator").gameObject);
			// The count selecter is placed at (0, 120, 100) first. EquipParts then fills its count
			// text and rarity icon, which the next lines read.
			var selecter = EquipParts(EquipAt(Get<GouseiItemCountSelecter>(m, "itemCountSelecter"), 0f, 120f), "textItemCount", "rarityIcon");
			Set(selecter, "_countSelectSliderLocator", Locator(selecter.gameObject, "(equip)/CountSelectSlider"));
			Add<PunchScaleTween>(Get<Component>(selecter, "textItemCount").gameObject);
			Add<PunchScaleTween>(Get<Component>(selecter, "rarityIcon").gameObject);
			// The rarity icon gets the same Clip(12) that EquipIcon gives the icons.
			Set(Get<Component>(selecter, "rarityIcon"), "ToggleClip", Clip(12));
			var bonus = Refs(Get<GouseiSynergyBonus>(m, "gouseiSynergyBonus"), "textBonusString", "textBonusValue");
			// The bonus's appearAnimation is a PunchScaleTween added on the bonus's own object.
			Set(bonus, "appearAnimation", Add<PunchScaleTween>(bonus.gameObject));
			var start = EquipAt(Button(g, "ButtonStartKyoka"), 150f, 330f);
			Add<PunchScaleTween>(start.gameObject);
			// The scale stands at z 150 and the equipment scroll view at z 90, instead of the
			// default 100 the other parts use.
			Set(m, "baseEquipmentSelectionWindowLocator", window, "itemsScrollViewLocator", items, "buttonStartKyoka", start,
				"itemsSelectionScaleLocator", EquipAt(Locator(g, "(equip)/GouseiItemSelectionScale"), 0f, 0f, 150f),
				"_equipmentScrollViewLocator", EquipAt(Locator(g, "(equip)/Equip_ScrollView"), 0f, 60f, 90f),
				"expCoinWindowLocator", EquipAt(Locator(g, "(equip)/GouseiExpCoinWindow"), 120f, 250f));
		});
		Asset("(equip)/SingleEquipmentSelectionWindow", () => {
			var g = UI("SingleEquipmentSelectionWindow");
			var window = Refs(Add<SingleEquipmentSelectionWindow>(g, "listItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment"),
				"LevelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "equipmentStatusIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"costIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "buttonDetail", EquipAt(Button(g, "ButtonDetail"), 150f, 0f, 0f)),
				"textDescription", "bgGroup", "textExpectedExpValue", "textNextExpValue", "expGauge", "textSelectBaseMessage");
			Add<PunchScaleTween>(Get<Component>(window, "textExpectedExpValue").gameObject);
			// The cell's locator object and the select-base message each get an iTweenEvent named
			// Attraction.
			foreach (var attraction in new[] { Get<Component>(window, "listItemEquipmentLocator").gameObject, Get<Component>(window, "textSelectBaseMessage").gameObject })
				Add<iTweenEvent>(attraction, "tweenName", "Attraction");
			// The exp gauge holds two GaugeControllers, expected and next, and each of them needs
			// its gaugeSprite filled.
			var gauge = Refs(Get<GouseiExpGaugeController>(window, "expGauge"), "expectedGaugeController", "nextGaugeController");
			foreach (var part in new[] { "expectedGaugeController", "nextGaugeController" })
				Refs(Get<GaugeController>(gauge, part), "gaugeSprite");
			return g;
		});
		Asset("(equip)/GouseiItemSelectionScale", () => {
			var g = UI("GouseiItemSelectionScale");
			// Plate i and body i share an index. For i = 0, 1 and 2 the plates go to x -150, 0 and
			// 150, and the bodies are named ScalePlateBody0 to ScalePlateBody2.
			var plates = new PrefabLocator[3];
			var bodies = new Rigidbody[3];
			for (int i = 0; i < 3; i++) {
				plates[i] = EquipAt(Locator(g, "(equip)/GouseiItemScalePlate"), -150f + 150f * i, 0f, 0f);
				bodies[i] = Add<Rigidbody>(Obj("ScalePlateBody" + i, g));
			}
			return Refs(Add<GouseiItemSelectionScale>(g, "scalePlateLocators", plates, "scalePlateRigidbodies", bodies), "scaleAxisTransform", "scrollRing").gameObject;
		});
		Asset("(equip)/GouseiItemScalePlate", () => {
			var g = UI("GouseiItemScalePlate");
			// The spring and its HarmonicOscillationTween share the plate's object.
			Add<GouseiItemScalePlateSpring>(g, "oscillator", Add<HarmonicOscillationTween>(g));
			// itemMaterialPrefab is the physical material asset, which holds an ItemMaterial
			// through its own PrefabLocator and carries a Rigidbody.
			return Refs(Add<GouseiItemScalePlate>(g, "itemMaterialPrefab", Prefab("(equip)/GouseiPhysicalItemMaterial").GetComponent<GouseiPhysicalItemMaterial>()),
				"itemShooter", "shootTarget").gameObject;
		});
		Asset("(equip)/GouseiPhysicalItemMaterial", () => {
			var g = UI("GouseiPhysicalItemMaterial");
			Add<PrefabLocator>(g, "prefab", Prefab("(equip)/ItemMaterial"));
			Add<Rigidbody>(g);
			return Add<GouseiPhysicalItemMaterial>(g).gameObject;
		});
		Asset("(equip)/ItemMaterial", () => Refs(Add<ItemMaterial>(UI("ItemMaterial")), "m_Locator").gameObject);
		Asset("(equip)/ItemsScrollView", () => {
			var g = UI("ItemsScrollView");
			var scroll = Obj("ScrollView", g);
			var view = Add<EX2D_ScrollView>(scroll, "direction", EX2D_ScrollView_Direction.Vertical);
			Add<ScrollViewSizeOrientationHandler>(scroll, "scrollView", view, "portraitSize", new Vector2(420f, 120f), "landscapeSize", new Vector2(420f, 120f));
			// The cells are 100 wide and 120 high with m_Line 4, in a view of 420 by 120 in both
			// orientations.
			Add<EX2D_ScrollView_Helper>(scroll, "m_ItemWidth", 100, "m_ItemHeight", 120, "m_Line", 4);
			var items = Refs(Add<ItemsScrollView>(g, "scrollView", view, "listItemItemPrefab", Prefab("(equip)/ListItemItem").GetComponent<ListItemItem>()),
				"scrollViewSorter", "noItemMessage", "leftArrow", "rightArrow");
			foreach (var arrow in new[] { "leftArrow", "rightArrow" })
				Add<PunchScaleTween>(Get<Component>(items, arrow).gameObject);
			return g;
		});
		Asset("(equip)/ListItemItem", () => {
			var g = UI("ListItemItem");
			// The 90 by 110 by 10 collider and the EX2D_Button both go on the cell's own object.
			Add<BoxCollider>(g, "size", new Vector3(90f, 110f, 10f));
			return Refs(Add<ListItemItem>(g, "listItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment"), "button", Add<EX2D_Button>(g)),
				"textItemCount", "synergyIcon").gameObject;
		});
		Asset("(equip)/GouseiExpCoinWindow", () => {
			var window = Refs(Add<GouseiExpCoinWindow>(UI("GouseiExpCoinWindow")), "textCostCoin", "textOwnCoin");
			Add<PunchScaleTween>(Get<Component>(window, "textCostCoin").gameObject);
			return window.gameObject;
		});
		Asset("(equip)/CountSelectSlider", () => {
			var g = UI("CountSelectSlider");
			// Minus and plus sit at x -150 and 150. The slider's start and end points are set to
			// -80 and 80, so they lie 160 apart, centred on the slider.
			var count = Refs(Add<CountSelectSlider>(g, "buttonItemCountMinus", EquipAt(Button(g, "ButtonItemCountMinus"), -150f, 0f, 0f),
				"buttonItemCountPlus", EquipAt(Button(g, "ButtonItemCountPlus"), 150f, 0f, 0f)), "itemCountSlider");
			var slider = Refs(Get<EX2D_Slider>(count, "itemCountSlider"), "slidingKnob", "slideBgFilled", "slideBgEmpty", "startPoint", "endPoint");
			Get<Transform>(slider, "startPoint").localPosition = new Vector3(-80f, 0f, 0f);
			Get<Transform>(slider, "endPoint").localPosition = new Vector3(80f, 0f, 0f);
			return g;
		});
	}

	/// <summary>The synthesis presentation (Gousei): the bottle to shake, the powder, and the result menu.</summary>
	static void RegisterGouseiPrefabs()
	{
		Menu<Menu_GouseiShaker>((g, m) => {
			// The bottle's locator object carries the rotator, and the camera dolly below targets
			// its transform.
			var bottle = Locator(g, "(equip)/GouseiItemShakeBottle");
			Add<GouseiBottleRotator>(bottle.gameObject);
			Refs(m, "perspectiveCamera", "bottleDummyTransform", "textTapMe");
			var camera = Get<Camera>(m, "perspectiveCamera").gameObject;
			// The camera comes from the field that Refs filled just before, and it gets the places
			// Initial and Normal.
			Places(camera, "Initial", "Normal");
			Add<GouseiBottleCameraDolly>(camera, "target", bottle.transform);
			Set(m, "itemShakeBottleLocator", bottle);
		});
		Asset("(equip)/GouseiItemShakeBottle", () => {
			var g = UI("GouseiItemShakeBottle");
			// Items spawn at an array of one Transform, the child ItemSpawningPosition, and are
			// built from the (equip)/ItemMaterial prefab.
			var shake = Refs(Add<GouseiItemShakeBottle>(g, "itemSpawningPosition", new[] { Obj("ItemSpawningPosition", g).transform },
				"itemMaterialPrefab", Prefab("(equip)/ItemMaterial").GetComponent<ItemMaterial>()), "bottleSwinger", "powderSpawner");
			var swinger = Refs(Get<GouseiItemShakeBottleSwinger>(shake, "bottleSwinger"), "rotationOscillator", "positionOscillator", "colliderTransform");
			Refs(Get<GouseiMagicalPowderSpawner>(shake, "powderSpawner"), "blackhole", "spawnerCenter");
			// The spawner is fetched again with Get so its powder prefab can be set after Refs has
			// filled blackhole and spawnerCenter.
			Set(Get<GouseiMagicalPowderSpawner>(shake, "powderSpawner"), "powderPrefab", Prefab("(equip)/GouseiMagicalPowder").GetComponent<GouseiMagicalPowder>());
			var player = Refs(Add<GouseiBottleAnimationPlayer>(g), "bottleAppearingAnimationTween", "bottleCapAnimationTween");
			foreach (var tween in new[] { "bottleAppearingAnimationTween", "bottleCapAnimationTween" })
				Places(Get<Component>(player, tween).gameObject, "Initial", "Appear");
			return g;
		});
		Asset("(equip)/GouseiMagicalPowder", () => {
			var g = UI("GouseiMagicalPowder");
			Add<Rigidbody>(g);
			// With isTrigger true, Unity's sphere reports overlaps without blocking other bodies.
			Add<SphereCollider>(g, "isTrigger", true);
			return Add<GouseiMagicalPowder>(g, "powderSprite", Add<exSprite>(Obj("Sprite", g))).gameObject;
		});
		Menu<Menu_GouseiPowderSpawn>((g, m) => {
			Refs(m, "powderSpawner", "whiteBoard");
			Refs(Get<GouseiMagicalPowderSpawner>(m, "powderSpawner"), "blackhole");
			// This is the same powder prefab the bottle's spawner uses.
			Set(Get<GouseiMagicalPowderSpawner>(m, "powderSpawner"), "powderPrefab", Prefab("(equip)/GouseiMagicalPowder").GetComponent<GouseiMagicalPowder>());
			Set(m, "m_UsingGUIStack", false);
		});
		Menu<Menu_GouseiMain>((g, m) => {
			Refs(m, "GoseiResult", "GoseiResult_Exp", "GoseiResult_Level", "GoseiResult_Menu", "GoseiResult_Successfull", "m_LevelUpAnimation",
				"m_CompoResultGauge", "m_EquipName", "_nowValueText", "_endValueText", "_nextLevelText", "EvolvedSrcName", "EvolvedDestName");
			// GoseiResult_Exp is read directly, so the Refs above must have filled it. Its ExpNum
			// child gets a CountUpExSpriteFont whose label Refs fills.
			Refs(Add<CountUpExSpriteFont>(Obj("ExpNum", m.GoseiResult_Exp)), "label");
			Obj("LevelMax", m.GoseiResult_Level);
			Add<exSpriteFont>(Obj("LevelNum", m.GoseiResult_Level));
			// An exAtlas made at run time, with the three elements gousei_icon_ATK,
			// gousei_icon_DEF and gousei_icon_HP, goes into the Symbol sprite's atlas_ field.
			var atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = new[] { new exAtlas.Element { name = "gousei_icon_ATK" }, new exAtlas.Element { name = "gousei_icon_DEF" },
				new exAtlas.Element { name = "gousei_icon_HP" } };
			Set(Add<exSprite>(Obj("Symbol", m.GoseiResult_Menu)), "atlas_", atlas);
			Refs(Get<GaugeController>(m, "m_CompoResultGauge"), "gaugeSprite");
			// _nextLevelText is reached directly off m, so it depends on the Refs above and needs
			// its label filled.
			Refs(m._nextLevelText, "label");
			var message = Refs(m.GoseiResult_Successfull, "tweenAppear", "tweenAppearColor", "tweenBounce", "particleMagicPowder");
			Places(Get<Component>(message, "tweenAppear").gameObject, "Initial", "Appear");
			Colors(Get<Component>(message, "tweenAppearColor").gameObject);
			// Three named children of the message each get an iTweenEvent, which is stored in the
			// message's field of the same name.
			foreach (var tween in new[] { "tweenFloating", "tweenRotation", "tweenParticleScaling" })
				Set(message, tween, Add<iTweenEvent>(Obj(tween, message.gameObject)));
		});
	}

	/// <summary>The evolution (Shinka): its menu, the list of pieces that can evolve, the base's window, the materials.</summary>
	static void RegisterShinkaPrefabs()
	{
		Menu<Menu_Shinka>((g, m) => {
			// The base window sits at (-60, 250) with the places Initial and Show.
			var window = EquipAt(Locator(g, "(equip)/ShinkaBaseEquipmentSelectionWindow"), -60f, 250f);
			Places(window.gameObject, "Initial", "Show");
			Refs(m, "itemsSelectionScaleTouchArea", "itemNecessaryWindowTween", "perspectiveCameraLocator");
			// The necessary-items window tween gets four places: Initial, Show, Left and Right.
			Places(Get<Component>(m, "itemNecessaryWindowTween").gameObject, "Initial", "Show", "Left", "Right");
			Add<Camera>(Get<Transform>(m, "perspectiveCameraLocator").gameObject);
			// Three material cells sit at x -150, 0 and 150 on y -250, and are stored as one array
			// in _listItemShinkaItemLocators.
			var materials = new PrefabLocator[3];
			for (int i = 0; i < 3; i++)
				materials[i] = EquipAt(Locator(g, "(equip)/ListItemShinkaItem"), -150f + 150f * i, -250f);
			var start = EquipAt(Button(g, "ButtonStartShinka"), 150f, 360f);
			Add<PunchScaleTween>(start.gameObject);
			// The advice window stands at z 110 and the scale at z 150, while the other parts use
			// the default 100.
			Set(m, "baseEquipmentSelectionWindowLocator", window, "_listItemShinkaItemLocators", materials, "buttonStartShinka", start,
				"shinkaEquipmentScrollViewLocator", EquipAt(Locator(g, "(equip)/ShinkaEquipmentScrollView"), 0f, 60f, 90f),
				"itemsSelectionScaleLocator", EquipAt(Locator(g, "(equip)/GouseiItemSelectionScale"), 0f, 0f, 150f),
				"expCoinWindowLocator", EquipAt(Locator(g, "(equip)/GouseiExpCoinWindow"), 150f, 250f),
				"_uIAdviceCharacterWindowLocator", EquipAt(Locator(g, "(prefab)/UIAdviceCharacterWindow"), 0f, -360f, 110f),
				"buttonTouchToAdvice", EquipAt(Button(g, "ButtonTouchToAdvice"), -150f, 360f));
		});
		Asset("(equip)/ShinkaBaseEquipmentSelectionWindow", () => {
			var g = UI("ShinkaBaseEquipmentSelectionWindow");
			// The target cell sits 150 to the right of the base cell at z 0, and the detail button
			// sits 90 below at z 0.
			Refs(Add<ShinkaBaseEquipmentSelectionWindow>(g, "baseListItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment"),
				"targetListItemEquipmentLocator", EquipAt(Locator(g, "(equip)/ListItemEquipment"), 150f, 0f, 0f),
				"LevelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "progressionArrowLocator", Locator(g, "(equip)/ShinkaProgressionArrow"),
				"buttonDetail", EquipAt(Button(g, "ButtonDetail"), 0f, -90f, 0f)), "textBaseEquipmentName", "textTargetEquipmentName", "spriteAvailableHalo");
			return g;
		});
		Asset("(equip)/ShinkaProgressionArrow", () => Refs(Add<ShinkaProgressionArrow>(UI("ShinkaProgressionArrow")), "gaugeSprite").gameObject);
		Asset("(equip)/ShinkaEquipmentScrollView", () => {
			var g = UI("ShinkaEquipmentScrollView");
			// The view, its handler, the creator and the helper go on g itself, not on a child as
			// in Equip_ScrollView.
			var view = Add<EX2D_ScrollView>(g, "direction", EX2D_ScrollView_Direction.Vertical);
			Add<ScrollViewSizeOrientationHandler>(g, "scrollView", view, "portraitSize", new Vector2(420f, 300f), "landscapeSize", new Vector2(420f, 300f));
			var creator = Add<EquipmentScrollViewListItemCreator>(g);
			// The helper lays out one column (m_Line 1) of cells 400 wide and 110 high. As in
			// Equip_ScrollView, the creator is made first and the two are then linked both ways.
			Set(creator, "scrollViewHelper", Add<EX2D_ScrollView_Helper>(g, "listItemCreator", creator, "m_ItemWidth", 400, "m_ItemHeight", 110, "m_Line", 1));
			return Add<ShinkaEquipmentScrollView>(g, "scrollView", view, "listItemCreator", creator, "_scrollViewSorterLocator", Locator(g, "(equip)/ShinkaEquipmentScrollViewSorter"),
				"listItemShinkaEquipmentPrefab", Prefab("(equip)/ListItemShinkaEquipment").GetComponent<ListItemShinkaEquipment>()).gameObject;
		});
		// The filter and sort buttons stand at y -200. The type name gives the path
		// (equip)/ShinkaEquipmentScrollViewSorter, which the view above locates.
		Sorter<ShinkaEquipmentScrollViewSorter>(-200f);
		Asset("(equip)/ListItemShinkaEquipment", () => {
			var g = UI("ListItemShinkaEquipment");
			// The 400 by 100 by 10 collider is centred at z -5 on the row, and the EX2D_Button
			// shares its object. The base cell is at x -150 and the target at 150.
			Add<BoxCollider>(g, "size", new Vector3(400f, 100f, 10f), "center", new Vector3(0f, 0f, -5f));
			Add<EX2D_Button>(g);
			Refs(Add<ListItemShinkaEquipment>(g, "baseListItemEquipmentLocator", EquipAt(Locator(g, "(equip)/ListItemEquipment"), -150f, 0f, 0f),
				"baseEquipmentLevelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"targetListItemEquipmentLocator", EquipAt(Locator(g, "(equip)/ListItemEquipment"), 150f, 0f, 0f),
				"progressionArrowLocator", Locator(g, "(equip)/ShinkaProgressionArrow")), "textBaseEquipmentName", "textTargetEquipmentName", "spriteAvailableHalo");
			return g;
		});
		Asset("(equip)/ListItemShinkaItem", () => {
			var g = UI("ListItemShinkaItem");
			var item = Refs(Add<ListItemShinkaItem>(g, "_listItemEquipmentLocator", Locator(g, "(equip)/ListItemEquipment")),
				"textCountOwn", "textCountNecessary", "countOwnPart", "countNecessaryPart");
			// The colour tween goes on the own-count text's object and is handed that same
			// TextMesh.
			Set(item, "textCountOwnColorTween", Add<TextMeshColorTween>(Get<TextMesh>(item, "textCountOwn").gameObject, "textMesh", Get<TextMesh>(item, "textCountOwn")));
			return g;
		});
	}

	/// <summary>The disintegration of several pieces: the pieces chosen, the items they give, the list to choose from.</summary>
	static void RegisterDisintPrefabs()
	{
		Menu<Menu_DisintMulti>((g, m) => {
			// RunGrp and SelectGrp are children of g, both at (0, 0, 100).
			var run = EquipAt(Obj("RunGrp", g).transform, 0f, 0f);
			var select = EquipAt(Obj("SelectGrp", g).transform, 0f, 0f);
			var bases = new List<Transform>();
			// Eight base locators under RunGrp sit at x = -175 + 50 i, so i = 0 gives -175 and i =
			// 7 gives 175. All are at y 330 and z 0, and they are kept in this order in
			// m_BaseItemLocatorList.
			for (int i = 0; i < 8; i++)
				bases.Add(EquipAt(Obj("BaseItemLocator" + i, run.gameObject).transform, -175f + 50f * i, 330f, 0f));
			var gained = Obj("ItemScrollView", run.gameObject);
			// The gained-items view sits 240 below RunGrp's origin, in a view of 420 by 120 for
			// both orientations.
			gained.transform.localPosition = new Vector3(0f, -240f, 0f);
			var view = Add<EX2D_ScrollView>(gained, "direction", EX2D_ScrollView_Direction.Vertical);
			Add<ScrollViewSizeOrientationHandler>(gained, "scrollView", view, "portraitSize", new Vector2(420f, 120f), "landscapeSize", new Vector2(420f, 120f));
			EquipAt(Button(run.gameObject, "ListItemLocators"), 0f, 200f, 0f);
			// The two reduce locators under SelectGrp sit at x -50 and 50 on y 330.
			var reduce = new List<Transform> { EquipAt(Obj("ReduceItemLocator0", select.gameObject).transform, -50f, 330f, 0f),
				EquipAt(Obj("ReduceItemLocator1", select.gameObject).transform, 50f, 330f, 0f) };
			// OK and Cancel are placed under SelectGrp but stored on no field of m.
			EquipAt(Button(select.gameObject, "ButtonOk"), -150f, -330f, 0f);
			EquipAt(Button(select.gameObject, "ButtonCancel"), 0f, -330f, 0f);
			Refs(m, "m_BaseItemLocator", "m_BaseItemLocatorParent", "m_SelectCaption");
			// Two objects named ButtonDetail are made under SelectGrp. The one at (170, 330) goes
			// to m_ButtonDetail and the one at (-170, -400) to m_ButtonDetailLandscape.
			Set(m, "m_RunGrp", run, "m_SelectGrp", select, "m_BaseItemLocatorList", bases, "m_ReduceItemLocatorList", reduce,
				"m_ScrollViewHelper", Add<EX2D_ScrollView_Helper>(gained, "m_ItemWidth", 100, "m_ItemHeight", 100, "m_Line", 4),
				"m_ListItemEquipPrefab", Prefab("(equip)/ListItemEquipment").GetComponent<ListItemEquipment>(),
				"m_SelectEquipInfoLocator", EquipAt(Obj("SelectEquipInfoLocator", select.gameObject).transform, -150f, 330f, 0f),
				"_scrollViewLocator", EquipAt(Locator(select.gameObject, "(equip)/Equip_ScrollView"), 0f, 100f, -10f),
				"m_ButtonStart", EquipAt(Button(run.gameObject, "ButtonStart"), 150f, -330f, 0f),
				"m_ButtonDetail", EquipAt(Button(select.gameObject, "ButtonDetail"), 170f, 330f, 0f),
				"m_ButtonDetailLandscape", EquipAt(Button(select.gameObject, "ButtonDetail"), -170f, -400f, 0f));
		});
	}

	/// <summary>An equipment or item cell: the button, the frames the rarity picks, the badges and captions.</summary>
	static GameObject EquipListItem()
	{
		var g = UI("ListItemEquipment");
		// This 100 by 100 by 10 collider is read back by GetComponent into m_BoxCollider below.
		Add<BoxCollider>(g, "size", new Vector3(100f, 100f, 10f));
		Add<EX2D_Button>(g, "resetTransfromOnEnable", false);
		// EquipParts fills the nineteen named fields and adds a TextMesh beside any of them that
		// holds a TextMeshHelper.
		var item = EquipParts(Add<ListItemEquipment>(g), "texture", "Border", "Background", "TextCountValue", "itemCountLabels", "m_Gender", "m_Material",
			"m_IconWeaponType", "m_MaterialSynergyEffect", "m_Mask", "m_selectedMark", "m_MaskUnderFrame", "m_EquipedMark", "m_SelectedNum",
			"m_SelectedNumLabel", "m_ItemCountBadge", "m_ItemCountBadgeLabel", "m_LoadingAnimation", "m_UnequipButton");
		// The gender, material and weapon type fields are read as ToggleImage, and each gets
		// Clip(12).
		foreach (var toggle in new[] { "m_Gender", "m_Material", "m_IconWeaponType" })
			Set(Get<ToggleImage>(item, toggle), "ToggleClip", Clip(12));
		// Border and background get Clip(7) patterns. m_BoxCollider is the collider added above,
		// found on the same object.
		Set(item, "BorderPattern", Clip(7), "BackgroundPattern", Clip(7), "m_BoxCollider", g.GetComponent<BoxCollider>(),
			"_parameterIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"));
		return g;
	}

	/// <summary>An icon prefab "(equip)/" + its type's name: the toggled sprite with a frame for each index.</summary>
	static void EquipIcon(Type type)
	{
		// type is a parameter, so each call's lambda keeps its own. The non-generic Add attaches
		// that type, and its result receives ToggleClip.
		Asset("(equip)/" + type.Name, () => {
			var g = UI(type.Name);
			Set(Add(g, type), "ToggleClip", Clip(12));
			Add<ShaderChanger>(g);
			return g;
		});
	}

	/// <summary>c's object placed at (x, y) in its parent: a part of a menu in front of the GUI camera, a part of a
	/// part (z 0) where that part is.</summary>
	/// <summary>The sorter prefab of a scroll view (its filter and sort buttons at height y, their captions, its background).</summary>
	static void Sorter<T>(float y) where T : Component
	{
		Asset("(equip)/" + typeof(T).Name, () => {
			var g = UI(typeof(T).Name);
			// The filter button stands at x -150 and the sort button at x 0, both at height y and
			// z 0. Their object names come from constants on Equip_ScrollView.
			var sorter = EquipParts(Add<T>(g,
				"buttonFilter", EquipAt(Button(g, Equip_ScrollView.CONDITION_BUTTON_NAME), -150f, y, 0f),
				"buttonSort", EquipAt(Button(g, Equip_ScrollView.SORT_BUTTON_NAME), 0f, y, 0f)), "textFilterType", "textSortType", "backgroundSprite");
			// backgroundSprite is read as a GameObject and gets an exSprite.
			Add<exSprite>(Get<GameObject>(sorter, "backgroundSprite"));
			return g;
		});
	}

	/// <summary>
	/// Sets the local position and returns c itself, so calls can be nested. z is 100 unless it is
	/// given; cells inside prefabs pass 0. Example: EquipAt(b, 150f, 330f) puts b at (150, 330,
	/// 100).
	/// </summary>
	static T EquipAt<T>(T c, float x, float y, float z = 100f) where T : Component
	{
		c.transform.localPosition = new Vector3(x, y, z);
		return c;
	}

	/// <summary>A menu that opens over another one: its parts stand in front of that menu's, so that a touch finds them
	/// first.</summary>
	static void EquipFront(GameObject g)
	{
		// Iterating a Transform yields only its direct children, so only the menu's top-level
		// parts move, each lowered by 20 in z. A part at z 100 ends at 80 and one at 0 ends at
		// -20; their own children move with them.
		foreach (Transform child in g.transform)
			child.localPosition -= new Vector3(0f, 0f, 20f);
	}

	/// <summary>Refs, and a TextMesh beside each TextMeshHelper made.</summary>
	static T EquipParts<T>(T c, params string[] names) where T : Component
	{
		// Refs runs first, so the fields it fills are seen by the loop.
		Refs(c, names);
		foreach (var name in names) {
			// Field gives the named field of the component's runtime type, and GetValue reads it.
			// as gives null for a null field or one of another type, so only filled TextMeshHelper
			// fields get a TextMesh.
			var helper = Field(c.GetType(), name).GetValue(c) as TextMeshHelper;
			if (helper != null) Add<TextMesh>(helper.gameObject);
		}
		return c;
	}

}
