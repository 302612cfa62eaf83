// The start's prefabs for the quest group of jobs: the quest map (globe, towns, balloons, quest list, party confirm),
// the friend helper on the map, the co-op lobby select and lobby, and the in-battle result, continue and shop menus.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// LayerMaskDef.GUIClip, GUIOverClip, GUIModel: the list items, the confirm page and the globe's models.
	const int QuestClipLayer = 14, QuestOverClipLayer = 15, QuestModelLayer = 16;

	static partial void RegisterQuestPrefabs()
	{
		Menu<Menu_Quest>((g, m) => {
			// The mask adds bit 1 << 14 (16384) and bit 1 << 15 (32768) to the GUI layer's bit, so
			// the menu's mask also covers the clipped list items and the over-clip layer;
			// Menu_LobbySelect builds the same mask.
			Set(m, "GUILayerMask", (LayerMask)(1 << GUILayer | 1 << QuestClipLayer | 1 << QuestOverClipLayer));
			// Refs has to run before the Get calls on m_QuestSelect and m_HelpSelect below, which
			// read these fields back.
			Refs(m, "m_QuestSelect", "m_HelpSelect", "m_LabelSpriteClear", "bgMask", "m_Pinch");
			// The quest list dialog opens in the quest tab.
			Set(m, "m_QuestListDialogLocator", Obj("QuestListDialogLocator", Get<GameObject>(m, "m_QuestSelect")).transform);
			// The town's title, with the button that shows the recipe of its dungeon.
			var title = QuestCaptionAt(g, "QuestTitle");
			// The recipe button is a child of the title's own object, so it moves with the
			// caption.
			Button(title.gameObject, "ButtonRecipe");
			Set(m, "m_QuestTitle", title, "m_SpecialQuestTitle", QuestCaptionAt(g, "SpecialQuestTitle"),
				"m_SpecialButton", Button(g, "SpecialQuestStart").gameObject,
				"m_HelpScrollViewHelper", QuestScroll(Get<GameObject>(m, "m_HelpSelect"), "HelpScrollView"),
				"m_ListItemQuestPrefab", Prefab("(prefab)/ListItemQuest"), "m_ListItemDungeonPrefab", Prefab("(prefab)/ListItemDungeon"),
				"ThumbnailCreator", Prefab("(prefab)/ThumbnailCreator"), "m_PrevButtonDungeon", Add<EX2D_Button>(Obj("PrevButtonDungeon", g)));
			// The confirm page: a locator per party member (its button takes the locator's name), the ring that shows
			// the party, the start button.
			var confirm = Obj("Confirm", g);
			// One locator for each of the three party members, built here before the menu takes
			// the array.
			var locators = new Transform[3];
			for (int i = 0; i < 3; i++) {
				locators[i] = Obj("Player" + (i + 1), confirm).transform;
				// Worked spacing: i = 0, 1, 2 gives x = -150, 0, 150, all at height 250 and depth
				// 100.
				locators[i].localPosition = new Vector3(-150f + 150f * i, 250f, 100f);
			}
			// The start button's name is the only thing set here.
			Button(confirm, "ButtonQuestStart");
			// The party stands on a ring around the vertical axis, in front of the GUI camera.
			var ring = Obj("RingRoot", confirm);
			// The ring sits 300 deep, and its Radius of (0, 0, -150) puts the members 150 nearer
			// the camera than the ring's centre.
			ring.transform.localPosition = new Vector3(0f, 0f, 300f);
			Set(m, "m_Confirm", confirm, "m_ConfirmPlayers_Locator", locators,
				"m_ScrollRing", Add<EX2D_Ring>(Obj("Ring", ring), "Axis", Vector3.up, "Radius", new Vector3(0f, 0f, -150f)));
			// The town opens under its locator, in front of the GUI camera; the player marker stands in it.
			var town = Obj("TownLocator", g);
			// The town's locator is lowered by 256, and the town player marker is made its child
			// so it follows the town.
			town.transform.localPosition = new Vector3(0f, -256f, 0f);
			var townPlayer = Obj("MapPlayer_Town", town);
			var drag = Obj("DragTown", g);
			// An 800 by 900 collider gives the town's drag a wide area to touch.
			Add<BoxCollider>(drag, "size", new Vector3(800f, 900f, 1f));
			// At depth 900 it lies deeper than the confirm page's 100 to 300.
			drag.transform.localPosition = new Vector3(0f, 0f, 900f);
			Set(m, "m_PlayersLocator_Town", townPlayer.transform, "m_DragTown", Add<EX2D_Draggable>(drag),
				"m_TownBgSky", Add<exSprite>(Obj("TownBgSky", g)),
				"m_Balloon", Add<QuestBalloonController>(Obj("Balloon", g), "m_ListItemBalloonPrefab", Prefab("(prefab)/ListItemQuestBalloon")));
			// The globe: its controller turns it, the towns' buttons and the route locators sit on the sphere, far in
			// front of the perspective camera.
			var map = Obj("QuestMap", g);
			// Layer 16 is the only bit in the map controller's mask (1 << 16 = 65536).
			map.layer = QuestModelLayer;
			var sphere = Obj("SphereMap", map);
			// The sphere stands 1500 deep, the farthest of the depths set in this method.
			sphere.transform.localPosition = new Vector3(0f, 0f, 1500f);
			var routes = Obj("MapPlayerLocators", sphere);
			// The default route root must exist under MapPlayerLocators, which the controller
			// receives as m_MapPlayerLocatorParent.
			Obj("MapPlayerRoot_Def", routes);
			var mapPlayer = Obj("MapPlayer", sphere);
			var friend = Obj("MapFriend", sphere);
			Obj("MapFriendBalloon", friend);
			// The clickable part is a second object named MapFriend, nested under the first, with
			// its own 100 by 100 collider.
			var friendButton = Add<EX2D_Button>(Obj("MapFriend", friend));
			Add<BoxCollider>(friendButton.gameObject, "size", new Vector3(100f, 100f, 10f));
			Add<MeshRenderer>(sphere);
			// The hidden root gets a fresh parameter asset of its own rather than a shared one.
			var hidden = Add<QuestHidenRoot>(Obj("HidenRoot", sphere), "m_CurrentRootParam", ScriptableObject.CreateInstance<UIQuestHidenRootParam>());
			// The controller and the menu refer to each other: m is its m_ParentController here,
			// and it becomes m's m_MapCtrl below.
			var ctrl = Add<QuestMapController>(map, "GUILayerMask", (LayerMask)(1 << QuestModelLayer), "m_ParentController", m,
				"m_TownLocator", town.transform, "m_FlickRotate", Add<EL_FlickRotation>(map), "m_SphereMap", sphere.transform,
				"m_ButtonDungeonPrefab", Prefab("(prefab)/ButtonDungeon"), "m_MapPlayerLocatorParent", routes.transform, "m_HidenRoot", hidden);
			// The friend's locator comes from the ListItemCharacterConfirm on the same object as
			// the friend's button.
			Set(m, "m_MapCtrl", ctrl, "m_PlayersLocator_Map", mapPlayer.transform,
				"m_MapPlayer", Add<QuestMapCharacter>(Obj("MapCharacter", g)), "m_MapFriend", Add<QuestMapCharacter>(friend),
				"m_FriendLocator", Refs(Add<ListItemCharacterConfirm>(friendButton.gameObject), "m_Locator"));
		});
		Menu<Menu_MapFriend>((g, m) => {
			// The detail's groups and texts are all made by Refs, so the code finds a child for
			// each field.
			Refs(m, "m_CharaInfoGrp", "m_ItemGrp", "m_CharaName", "m_ApeelComment", "m_BodyText", "m_RewardIconItem", "m_RewardIconOther",
				"m_ScalingTarget");
			// Each size S and L fills the window object held in m_WindowS or m_WindowL with its
			// background and its two group locators.
			foreach (var size in new[] { "S", "L" }) {
				var bg = Obj("Bg" + size, g);
				Set(Get<object>(m, "m_Window" + size), "m_Bg", bg, "m_CharaInfoGrp_Locator", Obj("CharaInfo", bg).transform,
					"m_ItemGrp_Locator", Obj("Item", bg).transform);
			}
			// Over the friend detail that opens with it.
			foreach (var name in new[] { "ButtonFollow", "ButtonUnfollow", "ButtonOK", "ButtonDetail" }) {
				var b = Button(g, name);
				// Each of the four buttons is moved 30 toward the camera from where Button placed
				// it.
				b.transform.localPosition += new Vector3(0f, 0f, -30f);
				// Only ButtonFollow and ButtonUnfollow end in "ollow", so only they are stored as
				// m_ButtonFollow and m_ButtonUnfollow; OK and Detail are created but left
				// unassigned.
				if (name.EndsWith("ollow")) Set(m, "m_" + name, b.gameObject);
			}
		});
		// The trailing true is the inGame flag that Menu_HelpInGame passes by name, so this dialog
		// belongs to the battle's menus.
		Menu<Menu_LevelUpDetailDialog>((g, m) => {
			Set(m, "forwardButton", Button(g, "ForwardButton"));
			Refs(m, "descText", "bg");
		}, true);
		Menu<Menu_ShopInGame>((g, m) => {
			ShopRows(g, m, "m_CloseButton", Button(g, "CloseButton").gameObject);
			Refs(m, "bg");
		}, true);
		// The battle's GUIManager also has the web view, where the shop's terms open.
		InGameNames.Add(typeof(Menu_WebView).Name);
		// The co-op lobby in the Battle scene: the player's windows above the partner's (the landscape ones aside), each
		// between two rows of the menu's buttons and behind them, so that a touch on either finds it alone.
		Menu<Menu_Lobby>((g, m) => {
			// The window order fixes the placement below: the portrait pair comes first, and the
			// player comes before the partner in each pair.
			var windows = new[] { "_playerRegularSelectWindowLocatorPortrait", "_partnerRegularSelectWindowLocatorPortrait",
				"_playerRegularSelectWindowLocatorLandscape", "_partnerRegularSelectWindowLocatorLandscape" };
			for (int i = 0; i < windows.Length; i++) {
				var window = Locator(g, "(prefab)/LobbyRegularSelectWindow");
				// Worked placement: i = 0 (player, portrait) goes to (0, 245, 10), and i = 3
				// (partner, landscape) goes to (2000, -105, 10).
				window.transform.localPosition = new Vector3(i < 2 ? 0f : 2000f, i % 2 == 0 ? 245f : -105f, 10f);
				Set(m, windows[i], window);
			}
			// The tweener is read from t after Places has run on it, and nothing else here adds
			// one, so the lookup depends on that call.
			foreach (var tween in new[] { "waitingPartnerWindowTween", "snsInvitationWindowTween" }) {
				var t = Obj(tween, g);
				Places(t, "Initial", "Show");
				Set(m, tween, t.GetComponent<ToggleTransformTweener>());
			}
			// Each name yields a field and a child of matching names, for example "Line" gives
			// buttonInvitationLine and ButtonInvitationLine.
			foreach (var sns in new[] { "Line", "Facebook", "Twitter", "GooglePlus", "Mail" })
				Set(m, "buttonInvitation" + sns, Button(g, "ButtonInvitation" + sns));
			Add<MeshRenderer>(Obj("Background", g));
			// transform.Find looks up the child by its name, so it finds the Background only while
			// that name matches the Obj call above.
			Set(m, "m_Background", g.transform.Find("Background").gameObject, "m_BlankMaterial", new Material(Shader.Find("Diffuse")),
				"m_ButtonReady", Button(g, "ButtonReady", true), "m_ButtonCancel", Button(g, "ButtonCancel"),
				"uiPlayer", Prefab(CharacterGenerator.UIPlayerPrefabPath).GetComponent<UIPlayer>(), "textSelectCharacters", Obj("TextSelectCharacters", g),
				"thumbnailCreatorPrefab", Prefab("(prefab)/ThumbnailCreator").GetComponent<ThumbnailCreator>());
		}, true);
		Asset("Prefabs/UI/BlackBg", () => Add<exSprite>(Obj("BlackBg")).gameObject);
		Asset("(prefab)/LobbyRegularSelectWindow", () => {
			var g = Obj("LobbyRegularSelectWindow");
			// The window is put on the GUI layer, which is part of the lobby menu's mask.
			g.layer = GUILayer;
			// Its slots are named Character1 to 3, so that a press can name one.
			var buttons = new PrefabLocator[3];
			for (int i = 0; i < 3; i++) {
				buttons[i] = Locator(g, "(prefab)/LobbyCharacterSelectButton");
				buttons[i].name = "Character" + (i + 1);
				// The three buttons use the same -150, 0, 150 spacing as the party confirm
				// locators.
				buttons[i].transform.localPosition = new Vector3(-150f + 150f * i, 0f, 100f);
			}
			// Exactly two count icons are made, and their locators are passed as an array.
			var window = Add<LobbyRegularSelectWindow>(g, "_characterSelectButtonLocators", buttons,
				"_lobbySelectCountIconLocators", new[] { Locator(g, "(prefab)/LobbySelectCountIcon"), Locator(g, "(prefab)/LobbySelectCountIcon") });
			Refs(window, "textPlayerName", "readyTextLocator");
			foreach (var tween in new[] { "characterSelectTween", "playerNameTween", "readyTextTween" }) {
				var t = Obj(tween, g);
				Places(t, "Initial", "Show");
				Set(window, tween, t.GetComponent<ToggleTransformTweener>());
			}
			return g;
		});
		Asset("(prefab)/LobbyCharacterSelectButton", () => {
			var g = Obj("LobbyCharacterSelectButton");
			g.layer = GUILayer;
			// At 140 by 200 by 10, the collider is the same size as the party confirm select
			// button's.
			Add<BoxCollider>(g, "size", new Vector3(140f, 200f, 10f));
			var button = Add<LobbyCharacterSelectButton>(g, "selectButton", Add<EX2D_Button>(g),
				"_uiPlayerLocator", Add<PrefabLocator>(Obj("UIPlayerLocator", g)));
			Refs(button, "selectedMarker", "selectionNumberOne", "selectionNumberTwo", "windowBgPlayer", "windowBgFriend", "loadingIndicator");
			// Each stat gets its own EquipmentStatusIconText locator rather than sharing one.
			foreach (var icon in new[] { "_atkIconTextLocator", "_hpIconTextLocator", "_defIconTextLocator" })
				Set(button, icon, Locator(g, "(prefab)/EquipmentStatusIconText"));
			return g;
		});
		Asset("(prefab)/LobbySelectCountIcon", () => Refs(Add<LobbySelectCountIcon>(Obj("LobbySelectCountIcon")), "iconNone", "iconPlayer", "iconFriend").gameObject);
		Menu<Menu_GiftItem>((g, m) => {
			Button(g, "ButtonOK");
			Refs(m, "m_HeadyText", "m_BodyText", "m_RewardIconItem", "m_RewardIconOther", "m_BlackMask");
		});
		Menu<Menu_BoxFullDialog>((g, m) => {
			var extend = Button(g, "ButtonBoxExtend");
			// BoxExtend is placed on the extend button's own object and given that button, which
			// the menu also keeps as buttonBoxExtend.
			Add<BoxExtend>(extend.gameObject, "extendButton", extend);
			Set(m, "buttonDisintegration", Button(g, "ButtonDisintegration"), "buttonBoxExtend", extend, "buttonCancel", Button(g, "ButtonCancel"));
		});
		Menu<Menu_LobbySelect>((g, m) => {
			Set(m, "GUILayerMask", (LayerMask)(1 << GUILayer | 1 << QuestClipLayer | 1 << QuestOverClipLayer));
			Refs(m, "bgMask", "m_QuestSelect", "m_HelpSelect", "m_LobbySelect", "m_Confirm");
			// Refs on the line above has to come first, because it makes the object that
			// m_LobbySelect returns here.
			var lobbies = Get<GameObject>(m, "m_LobbySelect");
			foreach (var name in new[] { "ButtonLobbySearchingWorld", "ButtonLobbySearchingNearing", "ButtonCreateLobby" })
				Button(lobbies, name);
			// The four creation buttons are children of the dialog, so they appear and disappear
			// with it.
			var create = Obj("LobbyCreatingDialog", g);
			foreach (var name in new[] { "ButtonCreateLobbyFriend", "ButtonCreateLobbyLocation", "ButtonCreateLobbyNonLocation", "LobbyCreateDialogButtonClose" })
				Button(create, name);
			// Unlike Menu_Quest's plain transform, m_QuestListDialogLocator here is a locator that
			// points at the QuestListDialog prefab.
			Set(m, "m_QuestTitle", QuestCaptionAt(g, "QuestTitle"), "m_MultiQuestTitle", QuestCaptionAt(g, "MultiQuestTitle"),
				"m_LobbyCreatingDialog", create,
				"m_HelpScrollViewHelper", QuestScroll(Get<GameObject>(m, "m_HelpSelect"), "HelpScrollView"),
				"m_LobbyScrollViewHelper", QuestScroll(lobbies, "LobbyScrollView"),
				"m_ListItemQuestPrefab", Prefab("(prefab)/ListItemQuest"), "m_ListItemDungeonPrefab", Prefab("(prefab)/ListItemDungeon"),
				"m_listItemLobbyPrefab", Prefab("(prefab)/ListItemLobby"),
				"m_QuestListDialogLocator", Locator(Get<GameObject>(m, "m_QuestSelect"), "Prefabs/UI/Quest/QuestListDialog"),
				"_uIAdviceCharacterWindowLocator", Locator(g, "(prefab)/UIAdviceCharacterWindow"));
		});
		Asset("(prefab)/ListItemLobby", () => {
			var g = Obj("ListItemLobby");
			// Layer 14 places the item in the clipped layer, which is in both quest menus' masks.
			g.layer = QuestClipLayer;
			Add<BoxCollider>(g, "size", new Vector3(400f, 100f, 10f));
			Add<EX2D_Button>(g);
			// The "near" icon is created inactive.
			Obj("IconNear", g).SetActive(false);
			var item = Refs(Add<ListItemLobby>(g), "m_CharaLocator", "m_TextName", "m_TextComment", "loadingIndicator");
			// Besides the three stats the lobby button shows, the list item has a level icon.
			foreach (var icon in new[] { "_levelIconTextLocator", "_atkIconTextLocator", "_hpIconTextLocator", "_defIconTextLocator" })
				Set(item, icon, Locator(g, "(prefab)/EquipmentStatusIconText"));
			return g;
		});
		Asset("Prefabs/UI/QuestPartyConfirmSelectButton", () => {
			var g = Obj("QuestPartyConfirmSelectButton");
			Add<BoxCollider>(g, "size", new Vector3(140f, 200f, 10f));
			Add<EX2D_Button>(g);
			return Add<QuestPartyConfirmSelectButton>(g, "selectionNumberOne", Add<exSprite>(Obj("One", g)),
				"selectionNumberTwo", Add<exSprite>(Obj("Two", g))).gameObject;
		});
		Asset("Prefabs/UI/Quest/QuestListDialog", () => {
			var g = Obj("QuestListDialog");
			var d = Refs(Add<QuestListDialog>(g), "m_LabelHead", "m_LabelHeadBg", "m_LabelHeadEvent", "m_LabelBody", "m_LabelBodyBg",
				"m_SelectQuestItemLocator", "m_bgCenter", "m_CharaFaceBg");
			Obj("Description", g);
			var face = Refs(Add<UICharaFace>(g), "m_FaceIconTrans");
			Add<MeshRenderer>(Get<Transform>(face, "m_FaceIconTrans").gameObject);
			// The selected quest's locator goes to layer 15, which keeps it apart from the clipped
			// list in layer 14.
			Get<Component>(d, "m_SelectQuestItemLocator").gameObject.layer = QuestOverClipLayer;
			Set(d, "m_CharaFace", face, "m_SpeechDescription", Add<SpeechText>(Add<TextMesh>(Obj("Speech", g)).gameObject),
				"m_QuestListScrollViewHelper", QuestScroll(g, "QuestScrollView"));
			return g;
		});
		Asset("(prefab)/ListItemQuest", () => {
			var g = Obj("ListItemQuest");
			g.layer = QuestClipLayer;
			Add<BoxCollider>(g, "size", new Vector3(400f, 80f, 10f));
			Add<EX2D_Button>(g);
			// Each text is a TextMeshHelper on its own child, made by QuestLabel.
			var item = Add<ListItemQuest>(g, "m_TextBattleCount", QuestLabel(g, "BattleCount"), "m_TextQuestName", QuestLabel(g, "QuestName"),
				"m_TextStamina", QuestLabel(g, "Stamina"), "m_TextCampaign", QuestLabel(g, "Campaign"));
			return Refs(item, "m_Clear", "m_New", "m_Special", "m_Multi", "m_NewLabel", "m_Banner").gameObject;
		});
		Asset("(prefab)/ListItemDungeon", () => {
			var g = Obj("ListItemDungeon");
			g.layer = QuestClipLayer;
			var button = Add<EX2D_Button>(g);
			Add<BoxCollider>(g, "size", new Vector3(400f, 80f, 10f));
			// One button fills both m_ButtonNormal and m_ButtonBanner, so the two frames share a
			// single touch target.
			return Refs(Add<ListItemDungeon>(g, "m_TextDungeonName", QuestLabel(g, "DungeonName"), "m_ButtonNormal", button, "m_ButtonBanner", button),
				"m_FrameNormal", "m_FrameBanner", "m_FrameDummy").gameObject;
		});
		Asset("(prefab)/ListItemQuestBalloon", () => {
			var g = Obj("ListItemQuestBalloon");
			g.layer = GUILayer;
			Add<BoxCollider>(g, "size", new Vector3(100f, 100f, 10f));
			Add<EX2D_Button>(g);
			var groups = new List<ListItemQuestBalloon.IconGroup>();
			foreach (var name in new[] { "Normal", "Clear" })
				groups.Add(new ListItemQuestBalloon.IconGroup { name = name, id = groups.Count, m_Grp = Obj(name, g) });
			var b = Add<ListItemQuestBalloon>(g, "m_NumberLabel", QuestLabel(g, "Number"), "m_IconList", groups);
			return Refs(b, "m_NumberSprite", "m_FloatTarget", "m_ShadowObj").gameObject;
		});
		Asset("(prefab)/ButtonDungeon", () => {
			var g = Obj("ButtonDungeon");
			// Layer 16 is the globe's layer, the one the map controller's mask selects.
			g.layer = QuestModelLayer;
			var d = Add<QuestButtonDungeon>(g, "m_Button", Add<EX2D_Button>(g), "m_Collider", Add<BoxCollider>(g, "size", new Vector3(120f, 120f, 10f)));
			Set(d, "m_BgMaterial", Add<MeshRenderer>(Obj("TownSprite", g)));
			return g;
		});
		// A foreach variable is fresh on each pass in C# 5 and later, so each factory keeps its
		// own effect name.
		foreach (var effect in new[] { "Town_Brandnew", "Town_Opened" })
			Asset("Prefabs/UI/Quest/" + effect, () => {
				var g = Add<EffectBase>(Obj(effect)).gameObject;
				Obj("Label", g);
				return g;
			});
		Asset("Prefabs/UI/Quest/QuestTown_R", () => {
			var g = Obj("QuestTown_R");
			Add<QuestTown>(g);
			Obj("Background", g);
			var balloons = Obj("BalloonLocators", g);
			// The town has three balloon locators, named Balloon_0 to Balloon_2.
			for (int i = 0; i < 3; i++)
				Obj("Balloon_" + i, balloons);
			return g;
		});
		Asset("Effects/UI_Eff/FriendBonus_UI_Eff", () => Obj("FriendBonus_UI_Eff"));
		// The thumbnail creator sits on an object that also carries a Camera.
		Asset("(prefab)/ThumbnailCreator", () => Add<ThumbnailCreator>(Add<Camera>(Obj("ThumbnailCreator")).gameObject).gameObject);
		// The quest battle's map bundle: the one map the start has.
		Asset("map_op", () => Prefab("Map/map_op"));
		// The world and town asset bundles: their main asset is the map texture.
		foreach (var bundle in new[] { "world/world_01", "world/town_01_01" })
			UnityHost.RegisterAsset(bundle, () => new Texture2D(4, 4));
	}

	/// <summary>A QuestCaption with its text.</summary>
	static QuestCaption QuestCaptionAt(GameObject parent, string name)
	{
		var g = Obj(name, parent);
		// The caption's m_Text is a TextMesh on a child named Text.
		return Add<QuestCaption>(g, "m_Text", Add<TextMesh>(Obj("Text", g)));
	}

	/// <summary>A label whose text the code sets: a TextMeshHelper on a TextMesh.</summary>
	static TextMeshHelper QuestLabel(GameObject parent, string name)
	{
		var g = Add<TextMesh>(Obj(name, parent)).gameObject;
		// IsDynamic is turned on for each label made here.
		return Add<TextMeshHelper>(g, "IsDynamic", true);
	}

	/// <summary>A vertical scroll list in front of the GUI camera, in the clipped layer: its view and helper.</summary>
	static EX2D_ScrollView_Helper QuestScroll(GameObject parent, string name)
	{
		var g = Obj(name, parent);
		g.layer = QuestClipLayer;
		// At depth 150 the list sits in front of the GUI camera, nearer than the confirm page's
		// 250.
		g.transform.localPosition = new Vector3(0f, 0f, 150f);
		// The item size of 400 by 90 matches HomeScroll's, but no ScrollViewSize is set here.
		var helper = Add<EX2D_ScrollView_Helper>(g, "m_ItemWidth", 400, "m_ItemHeight", 90);
		Add<EX2D_ScrollView>(g, "direction", EX2D_ScrollView_Direction.Vertical);
		// The helper, not the view, is returned, because every caller stores it in a helper field.
		return helper;
	}
}
