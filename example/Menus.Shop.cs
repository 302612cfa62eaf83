// The start's prefabs for the shop group of jobs: items and recipes, the shop and its purchase gates, friends, chat
// and invitations, each with only the children, components and serialized references the code looks up.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterShopPrefabs()
	{
		// Items (the list is the equipment group's scroll view of cells) and their detail with the sell panel.
		Panel<Menu_ItemList>((g, m) => {
			var list = Locator(g, "(equip)/Equip_ScrollView");
			list.transform.localPosition = new Vector3(0f, 0f, 100f);
			Set(m, "_equipmentScrollViewLocator", list);
		});
		Panel<Menu_ItemDetail>((g, m) => {
			var panel = Get<SellingItemPanel>(Refs(m, "textItemDescription", "textItemCountValue", "sellingItemPanel"), "sellingItemPanel");
			Refs(Add<SellingItemPanel>(panel.gameObject, "_countSelectSliderLocator", Locator(panel.gameObject, "(prefab)/CountSelectSlider"),
				"buttonSell", Button(panel.gameObject, "ButtonSell")), "textAcquiringCoinValue", "textOwnCoinValue", "textSellingCountValue");
			Set(m, "buttonClose", Button(g, "ButtonClose"), "bgMaskTween", Colors(Obj("BgMask", g)),
				"_equipmentDetailWindowCaptionLocator", Locator(g, "(equip)/EquipmentDetailWindowCaption"),
				"_itemMaterialLocator", Locator(g, "(prefab)/ItemMaterial"));
			foreach (var tween in new[] { "buttonCloseTween", "mainTween", "itemModelTween", "windowTween", "sellPanelTween" }) {
				var t = Obj(tween, g);
				Places(t, "Initial", "Show", "ShowSell");
				Set(m, tween, t.GetComponent<ToggleTransformTweener>());
			}
		}, true);
		Asset("(prefab)/CountSelectSlider", () => {
			var g = UI("CountSelectSlider");
			var slider = Add<EX2D_Slider>(Obj("Slider", g), "touchAreaSize", new Vector2(300f, 60f));
			Refs(slider, "slidingKnob", "startPoint", "endPoint");
			Get<Transform>(slider, "startPoint").localPosition = new Vector3(-150f, 0f, 0f);
			Get<Transform>(slider, "endPoint").localPosition = new Vector3(150f, 0f, 0f);
			// Over the detail's other parts, as the popup's buttons are.
			Add<CountSelectSlider>(g, "itemCountSlider", slider, "buttonItemCountMinus", Front(Button(g, "ButtonItemCountMinus")),
				"buttonItemCountPlus", Front(Button(g, "ButtonItemCountPlus")));
			return g;
		});
		Asset("(prefab)/ItemMaterial", () => Refs(Add<ItemMaterial>(UI("ItemMaterial")), "m_Locator").gameObject);

		// Recipes: the list of recipe stones (its scroll view made by the menu itself) and a recipe's detail.
		Panel<Menu_Recipe>((g, m) => Set(m, "m_RecipeScrollView_Prefab", Prefab("(prefab)/Recipe_ScrollView")));
		Asset("(prefab)/Recipe_ScrollView", () => {
			var g = UI("Recipe_ScrollView");
			var view = Add<EX2D_ScrollView>(g, "direction", EX2D_ScrollView_Direction.Vertical);
			Add<ScrollViewSizeOrientationHandler>(g, "scrollView", view, "portraitSize", new Vector2(420f, 560f), "landscapeSize", new Vector2(760f, 300f));
			Add<Recipe_ScrollView>(g, "scrollView", view, "listItemRecipePrefab", Prefab("(prefab)/ListItemRecipe").GetComponent<ListItemRecipe>());
			return g;
		});
		Asset("(prefab)/ListItemRecipe", () => {
			var g = UI("ListItemRecipe");
			Refs(Add<ListItemRecipe>(g), "TextTitle", "TextInfo", "m_ImgComplete", "m_RecipeLocator");
			return g;
		});
		Panel<Menu_RecipeDetail>(RecipeDetail);
		// The recipe stone of four pieces, each piece a child the detail shows when owned.
		Asset("Prefabs/UI/Recipe/base_box", () => Obj("base_box"));
		Asset("Prefabs/UI/Recipe/parts_04", () => {
			var g = Obj("parts_04");
			var material = new Material(Shader.Find("Diffuse")) { name = "parts00_u" };
			for (int i = 0; i < 4; i++)
				Add<MeshRenderer>(Obj(Menu_RecipeDetail.PIECE_HEADER + i.ToString("D2"), g)).sharedMaterial = material;
			return g;
		});
		// A piece as the reveal after a won quest brings it in (its animation, its skinned mesh beside the stone's), and
		// the reveal's effect, which holds no particles and so ends at once.
		for (int i = 0; i < 4; i++) {
			string piece = "parts_04_" + i.ToString("D2");
			Asset("Prefabs/UI/Recipe/" + piece, () => {
				var g = Add<Animation>(Obj(piece)).gameObject;
				Add<SkinnedMeshRenderer>(Obj(Menu_RecipeDetail.PIECE_HEADER + piece, g)).sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "parts00_u" };
				return g;
			});
		}
		// set00 for a piece; a completed recipe shows set02, then set01, whose end the reveal waits for.
		foreach (var effect in new[] { "re_effect_set00", "re_effect_set01", "re_effect_set02" }) {
			string name = effect;
			Asset("Prefabs/UI/Recipe/Effect/" + name, () => Obj(name));
		}

		// The shop: its category menu and the gold product list with the terms links.
		Panel<Menu_ShopCategory>((g, m) => {
			var boxExtend = Button(g, "ButtonBoxExtend");
			Add<BoxExtend>(boxExtend.gameObject, "extendButton", boxExtend, "textMessage", Add<TextMesh>(Obj("TextMessage", boxExtend.gameObject)));
			Set(m, "buttonBuyGem", Button(g, "ButtonBuyGem"), "buttonRecoveryStamina", Button(g, "ButtonRecoveryStamina"),
				"buttonBoxExtend", boxExtend, "buttonCharacterChange", Button(g, "ButtonCharacterChange"),
				"_uiAdviceCharacterWindowLocator", Locator(g, "(prefab)/UIAdviceCharacterWindow"));
		});
		Panel<Menu_Shop>((g, m) => ShopRows(g, m, "background", Obj("Background", g)));
		Asset("(prefab)/ListItemShop", () => {
			var g = UI("ListItemShop");
			var item = Refs(Add<ListItemShop>(g, "m_Button", Button(g, "BuyButton")), "m_Icon", "m_ItemName", "m_Num", "m_Price", "m_Message");
			var message = Get<TextMeshHelper>(item, "m_Message");
			Add<TextMesh>(message.gameObject);
			message.IsDynamic = true;
			// The pack icons, one frame a row.
			Set(Get<ToggleImage>(item, "m_Icon"), "ToggleClip", Clip(3));
			return g;
		});
		Asset("(prefab)/UIAdviceCharacterWindow", () => {
			var g = UI("UIAdviceCharacterWindow");
			var window = Refs(Add<UIAdviceCharacterWindow>(g), "charaFace", "textMessage");
			Places(g, "Initial", "Show");
			Set(window, "windowTweener", g.GetComponent<ToggleTransformTweener>());
			var face = Get<UICharaFace>(window, "charaFace");
			Set(face, "m_FaceIconTrans", Add<MeshRenderer>(Obj("FaceIcon", face.gameObject)).transform);
			return g;
		});

		// Friends: the pub, the three lists and the search result, a friend's detail, the chat room, the invitation.
		Panel<Menu_Pub>((g, m) => {
			foreach (var name in new[] { "ButtonFriendList", "ButtonFollowerList", "ButtonSearchFriend", "ButtonMessage", "ButtonInvitation" })
				Button(g, name);
			Keys(Button(g, "KeyboardMessage"), 50);
			Refs(m, "appealComment", "inviteCode", "newFollowerCountLabel", "newFollowerBadge", "characterLocator", "titleBg");
			Set(m, "_followingCounterWindowLocator", Locator(g, "(prefab)/FriendCounterWindow"),
				"_followerCounterWindowLocator", Locator(g, "(prefab)/FriendCounterWindow"));
		});
		Asset("(prefab)/FriendCounterWindow", () => {
			var g = UI("FriendCounterWindow");
			Refs(Add<FriendCounterWindow>(g), "iconFollower", "iconFollowing", "textFriendCount", "textFriendCountMax", "textFriendSlash");
			return g;
		});
		FriendList<Menu_FriendFollowingList>();
		FriendList<Menu_FriendFollowerList>();
		FriendList<Menu_FriendMutualList>();
		Panel<Menu_FriendSearch>((g, m) => Set(m, "_friendScrollViewLocator", ScrollLocator(g, "(prefab)/FriendScrollView")));
		Asset("(prefab)/FriendScrollView", () => {
			var g = UI("FriendScrollView");
			Add<FriendScrollView>(g, "scrollView", Scroll(g, 400, 110),
				"listItemFriendPrefab", Prefab("(prefab)/ListItemFriend").GetComponent<ListItemFriend>());
			return g;
		});
		Asset("(prefab)/ListItemFriend", () => {
			var g = UI("ListItemFriend");
			var item = Add<ListItemFriend>(g, "buttonSelect", Row(Button(g, "ButtonSelect")),
				"_levelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_friendDetailModelLocator", Locator(g, "(equip)/EquipmentDetailModel"));
			Refs(item, "textFriendName", "textAppealComment", "textLastLoginTime", "iconMutual");
			return g;
		});
		Asset("(prefab)/UIPagingOperator", () => {
			var g = UI("UIPagingOperator");
			Refs(Add<UIPagingOperator>(g, "leftArrow", Button(g, "LeftArrow"), "rightArrow", Button(g, "RightArrow")), "textCurrentPage", "textMaxPage");
			return g;
		});
		Panel<Menu_FriendDetail>((g, m) => {
			var buttons = new[] { "buttonSendMessage", "buttonFollow", "buttonUnfollow" };
			foreach (var name in buttons)
				Set(m, name, Button(g, "B" + name.Substring(1)));
			foreach (var name in buttons)
				Places(Get<EX2D_Button>(m, name).gameObject, "Center", "Left", "Right");
			Set(m, "buttonClose", Button(g, "ButtonClose"), "bgMaskTween", Colors(Obj("BgMask", g)),
				"_levelIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_atkIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_hpIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"), "_defIconTextLocator", Locator(g, "(prefab)/EquipmentStatusIconText"),
				"_friendDetailModelLocator", Locator(g, "(equip)/EquipmentDetailModel"));
			Refs(m, "textCharacterName", "textLastLoginTime", "textAppealMessage", "iconMutual");
			foreach (var tween in new[] { "buttonCloseTween", "windowTween", "friendModelTween" }) {
				var t = Obj(tween, g);
				Places(t, "Initial", "Show");
				Set(m, tween, t.GetComponent<ToggleTransformTweener>());
			}
		}, true);
		Panel<Menu_ChatRoom>((g, m) => {
			var input = Obj("TextInputRoot", g);
			var keyboard = Keys(Button(input, "ButtonOpenKeyboard"), 100);
			Set(m, "buttonSend", Button(input, "ButtonSend"), "buttonOpenKeyboard", keyboard, "keyborad", keyboard.GetComponent<Keyboard>(),
				"textInputRoot", input, "_messageBalloonScrollViewLocator", ScrollLocator(g, "(prefab)/MessageBalloonScrollView"),
				"_pagingOperatorLocator", Locator(g, "(prefab)/UIPagingOperator"));
			foreach (var model in new[] { "_myDetailModelLocator", "_friendDetailModelLocator" }) {
				var locator = Locator(g, "(equip)/EquipmentDetailModel");
				Places(locator.gameObject, "Initial", "Show");
				Set(m, model, locator);
			}
			Refs(m, "initialKeyboradMessage", "textMeshScroller");
		});
		Asset("(prefab)/MessageBalloonScrollView", () => {
			var g = UI("MessageBalloonScrollView");
			Add<MessageBalloonScrollView>(g, "scrollView", Scroll(g, 350, 120),
				"listItemMessageBalloonPrefab", Prefab("(prefab)/ListItemMessageBalloon").GetComponent<ListItemMessageBalloon>());
			return g;
		});
		Asset("(prefab)/ListItemMessageBalloon", () => {
			var g = UI("ListItemMessageBalloon");
			var balloon = Refs(Add<ListItemMessageBalloon>(g), "textUserName", "textMessage", "textElapsedTime", "backgroundMy", "backgroundFriend");
			var text = Get<AutoNewLineTextMesh>(balloon, "textMessage");
			Set(text, "textMesh", text.GetComponent<TextMesh>(), "width", 300f);
			var locator = Obj("Locator", g);
			Places(locator, "My", "Friend");
			Set(balloon, "locator", locator.GetComponent<ToggleTransformTweener>());
			return g;
		});
		Panel<Menu_Invitation>((g, m) => {
			var custom = Obj("CodeCustomItemRoot", g);
			Button(custom, "ButtonSettingCode");
			foreach (var name in new[] { "ButtonInvite", "ButtonGooglePlus", "ButtonFacebook", "ButtonLine", "ButtonTwitter" })
				Button(g, name);
			Set(m, "m_CodeCustomItemRoot", custom);
			Refs(m, "m_LabelInviteCode", "m_LabelInviteLeft", "m_LabelDescription", "m_BlackFadeBoarder");
		}, true);
	}

	/// <summary>A friend list menu: its scroll view, counter, page arrows and advice window.</summary>
	static void FriendList<T>() where T : Menu_FriendListBase
	{
		Panel<T>((g, m) => Set(m, "_friendScrollViewLocator", ScrollLocator(g, "(prefab)/FriendScrollView"),
			"_friendCounterWindowLocator", Locator(g, "(prefab)/FriendCounterWindow"), "_pagingOperatorLocator", Locator(g, "(prefab)/UIPagingOperator"),
			"_uIAdviceCharacterWindowLocator", Locator(g, "(prefab)/UIAdviceCharacterWindow")));
	}

	/// <summary>A recipe's detail: the recipe list's (UIScene) and the piece reveal after a won quest (Battle).</summary>
	static void RecipeDetail(GameObject g, Menu_RecipeDetail m)
	{
		foreach (var type in new[] { "m_rootTypeNormal", "m_rootTypeEffect" }) {
			var root = Obj(type, g);
			var title = Obj("TitleLocator", Obj("Background", root));
			Add<TextMesh>(Obj("TextTitle", title));
			Add<TextMesh>(Obj("TextEquip", title));
			Button(root, "ButtonClose");
			var info = Obj("CompleteInfo", root);
			Obj("Img", info);
			var text = Obj("text", info);
			if (type == "m_rootTypeNormal") Add<TextMesh>(text);
			else foreach (var name in new[] { "TotalText", "UpText" }) Add<TextMesh>(Obj(name, text));
			Set(m, type, root);
		}
		// The advice window shows the hint; a tap on its locator (which the code puts at its parent's place) toggles it.
		var place = Obj("AdviceWindow", g);
		place.transform.localPosition = new Vector3(0f, -250f, 100f);
		var advice = Locator(place, "(prefab)/UIAdviceCharacterWindow");
		advice.name = "UIAdviceWindowLocator";
		Add<BoxCollider>(advice.gameObject, "size", new Vector3(300f, 100f, 10f));
		Add<ScaleOrientationHandler>(advice.gameObject);
		Set(m, "_uIAdviceCharacterWindowLocator", advice);
		Refs(m, "bgMask", "m_CompDialog", "m_RecipeLocator", "m_RecipeAnmLocator", "m_EquipModelLocator");
		// A completed recipe's message (RECIPE_COMP_MSG), in an action dialog of the detail's own, which takes its taps
		// through a camera of the detail's posed as the GUI camera (a prefab holds no reference to the scene's).
		var camera = Ortho(Add<Camera>(Obj("CompDialogCamera", g)));
		camera.enabled = false;
		var comp = Get<GameObject>(m, "m_CompDialog");
		var dialog = Add<RecipeCompDialog>(comp, "GUICamera", camera, "GUILayerMask", (LayerMask)(1 << GUILayer));
		ActionDialog(comp, dialog);
		// Its OK, which the dialog centres, stands above the detail's buttons.
		Get<EX2D_Button>(dialog, "forwardButton").transform.localPosition = new Vector3(0f, 385f, 0f);
	}

	/// <summary>A menu of this group: its buttons stand in front of those of the footer, and a popup's (which opens
	/// over another menu) in front of that menu's.</summary>
	static void Panel<T>(System.Action<GameObject, T> fill, bool popup = false, bool inGame = false) where T : EX2D_GUIController
	{
		Menu<T>((g, m) => {
			fill(g, m);
			foreach (var b in g.GetComponentsInChildren<EX2D_Button>(true))
				b.transform.localPosition = new Vector3(b.transform.localPosition.x, b.transform.localPosition.y, popup ? 80f : 90f);
		}, inGame);
	}

	/// <summary>A vertical scroll view on g (with the helper and collider it requires), one row of w by h a line.</summary>
	static EX2D_ScrollView Scroll(GameObject g, int w, int h)
	{
		var view = Add<EX2D_ScrollView>(g, "direction", EX2D_ScrollView_Direction.Vertical);
		Add<EX2D_ScrollView_Helper>(g, "m_ItemWidth", w, "m_ItemHeight", h, "m_Line", 1);
		return view;
	}

	/// <summary>A locator of the scroll view prefab at path that gives the view its size on the screen.</summary>
	static ScrollViewPrefabLocator ScrollLocator(GameObject parent, string path)
	{
		return Add<ScrollViewPrefabLocator>(Obj(path.Substring(path.LastIndexOf('/') + 1) + "Locator", parent), "prefab", Prefab(path),
			"portraitSize", new Vector2(420f, 500f), "landscapeSize", new Vector2(700f, 300f));
	}

	/// <summary>A list row's button: at the row's own place, in front of the GUI camera.</summary>
	static EX2D_Button Row(EX2D_Button button)
	{
		button.transform.localPosition = new Vector3(0f, 0f, 100f);
		return button;
	}

	/// <summary>A button of a part of a popup, in front of the menu the popup opens over.</summary>
	static EX2D_Button Front(EX2D_Button button)
	{
		button.transform.localPosition = new Vector3(button.transform.localPosition.x, button.transform.localPosition.y, 80f);
		return button;
	}

	/// <summary>A shop's three product rows and its terms links (Menu_Shop, Menu_ShopInGame), with other fields of m.</summary>
	static void ShopRows(GameObject g, Component m, params object[] fields)
	{
		var rows = new List<PrefabLocator>();
		for (int i = 0; i < 3; i++) {
			var row = Locator(g, "(prefab)/ListItemShop");
			row.transform.localPosition = new Vector3(0f, -70f * i, 0f);
			rows.Add(row);
		}
		foreach (var terms in new[] { "Terms1", "Terms2", "Terms3" })
			Button(g, terms);
		Set(m, "ListItemShopList", rows, "m_TermsContract", Add<TermsContract>(Obj("TermsContract", g)));
		Set(m, fields);
	}

	/// <summary>The root of a part of a menu, in the GUI layer as the menus are (its children take its layer).</summary>
	static GameObject UI(string name)
	{
		var g = Obj(name);
		g.layer = GUILayer;
		return g;
	}
}
