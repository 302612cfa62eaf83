using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The equipment hub, the change of a piece with the cost limit (J28), the avatar change (J29) and the equipment
// list with its detail (J30), run from the home screen against the server stand-in.
public class EquipmentTests
{
	/// <summary>At home (answers as Equip.Home), then in the equipment hub.</summary>
	internal static void Hub(System.Action prepare = null)
	{
		Equip.Home(prepare);
		Play.Press("SoubiButton");
		// Waiting for ControllerEnabled as well as the open menu means the presses that follow
		// reach a menu that takes input.
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Equipment>() && GUIManager.GetMenu<Menu_Equipment>().ControllerEnabled, 10f), Play.Screen());
	}

	/// <summary>In the hub, taps the weapon plate and, in the list of weapons that opens, the piece with that id.</summary>
	static void PickWeapon(int id)
	{
		var plate = GameObject.Find("_weaponSelectionPlateLocator").transform;
		// Several items share the name ListItemEquipment(Clone); the filter presses only the one
		// under the weapon plate.
		Play.Press("ListItemEquipment(Clone)", b => b.transform.IsChildOf(plate));
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentChangeList>(), 10f), Play.Screen());
		// Only items under ScrollViewContent count, so the copy on the plate is not pressed
		// instead of the listed piece.
		Play.Press("ListItemEquipment(Clone)", b => b.transform.parent.name == "ScrollViewContent" && b.GetComponent<ListItemEquipment>().equipment.id == id);
		// Confirms the piece is selected before the caller presses ButtonOk.
		Assert.Equal(id, GUIManager.GetMenu<Menu_EquipmentChangeList>().CurrentSelectedEquipment.id);
	}

	[Fact]
	public void ChangingTheWeaponSendsTheNewSetAndTheHubShowsIt()
	{
		// Play.Edit gets the chara/changeequipment text of piece 7 and of piece 5, the piece
		// picked below; the checks after it expect 5.
		Hub(() => Play.Edit("chara/changeequipment", "\"id\": 7, \"equipmentId\": 10000, \"name\": \"Wood Sling\", \"model\": \"w_b_1000\"",
			"\"id\": 5, \"equipmentId\": 10002, \"name\": \"Star Sling\", \"model\": \"w_b_000\""));
		PickWeapon(5);
		Play.Press("ButtonOk");

		Assert.True(UnityHost.RunUntil(() => !Play.IsOpen<Menu_EquipmentChangeList>() && GUIManager.GetMenu<Menu_Equipment>().ControllerEnabled, 10f), Play.Screen());
		// The log must show the call with 0 after it.
		Assert.Contains(Play.Lines, l => l.Contains("api   /chara/changeequipment: 0"));
		// Both the cache and the plate must now show piece 5 for the first character.
		Assert.Equal(5, Singleton<LocalCacheManager>.I.UserChara.GetClone().charas[0].weapon.id);
		var plate = GameObject.Find("_weaponSelectionPlateLocator").GetComponentInChildren<ListItemEquipment>();
		Assert.Equal(5, plate.equipment.id);
	}

	[Fact]
	public void AChangeOverTheCostLimitIsRefusedBeforeAskingTheServer()
	{
		Hub(() => {
			// maxCost goes from 30 to 7 in the user/my answer, so piece 5 no longer fits.
			Play.EditPlayer("user/my", "\"maxCost\": 30", "\"maxCost\": 7");
		});
		PickWeapon(5);
		Play.Press("ButtonOk");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Contains("COST_OVER"), 10f), Play.Screen());
		// The refusal happens in the client: no request is logged, and the cached weapon stays 1.
		Assert.DoesNotContain(Play.Lines, l => l.Contains("/chara/changeequipment"));
		Assert.Equal(1, Singleton<LocalCacheManager>.I.UserChara.GetClone().charas[0].weapon.id);
	}

	[Fact]
	public void ThePieceTriedCountsInItsSlotAndLeavesTheSlotOfItsOtherWearer()
	{
		var a = new CharaModel { charaId = 1, weapon = new WeaponModel { cost = 3 }, head = new HeadModel { cost = 2 }, body = new BodyModel { cost = 2 } };
		var b = new CharaModel { charaId = 2, weapon = new WeaponModel { cost = 5 }, head = new HeadModel { cost = 1 }, body = new BodyModel { cost = 1 } };
		var charas = new CharaModels { charas = new List<CharaModel> { a, b } };
		var bsWeapon = new EquipmentModel { position = (int)EQUIPMENT_TYPE.WEAPON, cost = 5, equipCharaId = 2 };

		// Slots of a: 3+2+2=7; of b: 5+1+1=7; 14 in all.
		Assert.Equal(14, charas.CalculateTotalCost());
		// On character 1, the cost-5 weapon replaces a's 3 and leaves b's weapon slot empty: 5+2+2
		// + 0+1+1 = 11.
		Assert.Equal(11, charas.CalculateTotalCost(bsWeapon, 1));
		// Tried on its own wearer, nothing moves, so the total stays 14.
		Assert.Equal(14, charas.CalculateTotalCost(bsWeapon, 2));
	}

	/// <summary>At home, then in the avatar change of the first character, reached through the shop.</summary>
	static void AvatarChange()
	{
		Equip.Home();
		Play.Press("ShopButton");
		Play.Press("ButtonCharacterChange");
		// The CallBackClass filter presses the ButtonOk of the character list menu and no other.
		Play.Press("ButtonOk", b => b.CallBackClass.name.StartsWith("Menu_SelectCharacterList"));
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentChange>() && GUIManager.GetMenu<Menu_EquipmentChange>().ControllerEnabled, 10f), Play.Screen());
	}

	/// <summary>The character the avatar change shows.</summary>
	static UIPlayer Shown()
	{
		// Play.Field reads the named field of the menu; the model locator's instance holds the
		// shown UIPlayer.
		return Play.Field<PrefabLocator>(GUIManager.GetMenu<Menu_EquipmentChange>(), "_equipmentDetailModelLocator").GetInstance<EquipmentDetailModel>().uiPlayer;
	}

	[Fact]
	public void ChangingTheEyesAsksTheServerAndPaysTheFee()
	{
		AvatarChange();
		// Its body ("b_%s_000" of a man) and head, merged into one mesh.
		Assert.Equal(2, Shown().CacheGenerator.MeshRenderer.sharedMaterials.Length);
		// AliasName tells apart the Next buttons of the avatar parts.
		Play.Press("Next", b => b.AliasName == "eye");
		Play.Press("ButtonCharaOK");
		Play.Reply("CHARACTER_CHANGE_SAME_GENDER", "ButtonYes");
		Play.Reply("SUBMIT_CHANGE_CHARA", "ButtonYes");

		// Spaces are stripped from the dialog text before the key is looked for.
		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Replace(" ", "").Contains("CHARACTER_CHANGE_RESULT"), 10f), Play.Screen());
		Assert.Contains(Play.Requests(), l => l.Contains("chara/changeavatar") && l.Contains("eye=2") && l.Contains("face=m1"));
		Assert.Equal(2, Singleton<LocalCacheManager>.I.UserChara.GetClone().charas[0].avatar.eye);
		// The expected gold is 1000 less the fixed fee of MyExtModel.
		Assert.Equal(1000 - MyExtModel.COST_TO_CHANGEC_CHARACTER, Singleton<LocalCacheManager>.I.MyExt.GetClone().myExt.gold);
	}

	[Fact]
	public void ChangingTheGenderPutsOnTheOtherGendersHeadOfTheFaceAndSendsIt()
	{
		AvatarChange();
		Play.Press("Next", b => b.AliasName == "face");
		Play.Press("Next", b => b.AliasName == "gender");
		// After face and then gender, the generator shows face f2, and f2 is what the request must
		// carry.
		Assert.Equal("f2", Shown().CacheGenerator.FaceId);
		Play.Press("ButtonCharaOK");
		Play.Reply("SUBMIT_CHANGE_CHARA", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Replace(" ", "").Contains("CHARACTER_CHANGE_RESULT"), 10f), Play.Screen());
		Assert.Contains(Play.Requests(), l => l.Contains("chara/changeavatar") && l.Contains("face=f2"));
	}

	[Fact]
	public void AnAvatarLeftAsItWasIsNotSent()
	{
		AvatarChange();
		Play.Press("ButtonCharaOK");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Replace(" ", "").Contains("CHARACTER_CHANGE_NOT_MODIFIED"), 10f), Play.Screen());
		// With no part changed, the dialog says so and no changeavatar request is logged.
		Assert.DoesNotContain(Play.Requests(), l => l.Contains("chara/changeavatar"));
	}

	/// <summary>The ids of the pieces the equipment list shows, in their order on the screen.</summary>
	static int[] Listed()
	{
		var items = GUIManager.GetMenu<Menu_EquipmentList>().GetComponentsInChildren<ListItemEquipment>()
			.Where(i => i.transform.parent.name == "ScrollViewContent").ToList();
		// Higher y comes first, then lower x, which gives reading order on the screen.
		items.Sort((a, b) => a.transform.position.y != b.transform.position.y ? b.transform.position.y.CompareTo(a.transform.position.y)
			: a.transform.position.x.CompareTo(b.transform.position.x));
		return items.Select(i => i.equipment.id).ToArray();
	}

	[Fact]
	public void TheListShowsEveryPieceAndAPieceOpensItsDetail()
	{
		Hub();
		Play.Press("ButtonEquipmentList");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentList>() && Listed().Length == 5, 10f), Play.Screen());
		Assert.Equal(new[] { 6, 5, 1, 2, 3 }, Listed());

		// The caches emptied (as a missing image does): the mannequin waits for the character list from the server.
		LocalCacheManager.I.ClearAllCaches();
		// Piece 5 is pressed after the caches are emptied, so the detail must fetch the character
		// list again, as the chara/list check below shows.
		Play.Press("ListItemEquipment(Clone)", b => b.transform.parent.name == "ScrollViewContent" && b.GetComponent<ListItemEquipment>().equipment.id == 5);
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentDetail>(), 10f), Play.Screen());
		var detail = GUIManager.GetMenu<Menu_EquipmentDetail>();
		Assert.Equal("Star Sling", detail.GetComponentInChildren<EquipmentDetailWindowCaption>().GetComponentInChildren<TextMesh>().text);
		// The collider decides whether a button can be pressed: strengthening is open, evolving is
		// not.
		Assert.True(Play.Field<EX2D_Button>(detail, "buttonKyoka").collider.enabled);
		Assert.False(Play.Field<EX2D_Button>(detail, "buttonShinka").collider.enabled);
		Assert.Contains(Play.Lines, l => l.Contains("api   /chara/list: 0"));
	}

	[Fact]
	public void AFlickedListStillScrollsJustAfterTheFingerLeaves()
	{
		Hub();
		Play.Press("ButtonEquipmentList");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentList>() && Listed().Length == 5, 10f), Play.Screen());
		var view = GUIManager.GetMenu<Menu_EquipmentList>().GetComponentInChildren<EX2D_ScrollView>();
		var finger = new Vector2(320f, 850f);
		// Each frame applies one queued event: Began on the first frame, then one Moved of 30 each
		// frame, 120 up in all by the frame below.
		UnityHost.TouchDown(finger);
		for (int i = 0; i < 4; i++) {
			UnityHost.RunFrame();
			finger.y += 30f;
			UnityHost.TouchMove(finger);
		}
		UnityHost.RunFrame();
		UnityHost.TouchUp();
		// TouchUp becomes Ended on the first of these frames, and the touch is gone on the second,
		// so the finger has just left.
		UnityHost.RunFrames(2);

		// Its momentum lasts a few frames, in which a tap on a piece is taken as the end of the scroll.
		Assert.True(view.IsScrolling());
	}

	[Fact]
	public void TheFilterKeepsOnlyWeaponsAndTheSortButtonOrdersThemByRarity()
	{
		Hub();
		Play.Press("ButtonEquipmentList");
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_EquipmentList>() && Listed().Length == 5, 10f), Play.Screen());

		// The condition button leaves only the weapons 6, 5 and 1, and the sort button then orders
		// them 5, 6, 1.
		Play.Press(Equip_ScrollView.CONDITION_BUTTON_NAME);
		UnityHost.RunFrames(2);
		Assert.Equal(new[] { 6, 5, 1 }, Listed());
		Play.Press(Equip_ScrollView.SORT_BUTTON_NAME);
		UnityHost.RunFrames(2);
		Assert.Equal(new[] { 5, 6, 1 }, Listed());
	}
}
