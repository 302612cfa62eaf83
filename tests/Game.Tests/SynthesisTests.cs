/*
 * Tests of the enhancement, evolution and disintegration screens, each entered from the equipment
 * hub that EquipmentTests.Hub opens. Helpers open a screen and wait until it is open and takes
 * input, pick the base piece and materials by id, and read TextMesh fields of the windows the
 * enhancement spawns. The tests press buttons, then check the requests sent to the server, the
 * dialog texts and the cached data in LocalCacheManager. The player's money starts at 1000, and
 * some tests lower it with Play.EditPlayer to reach the refusals.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The enhancement (Kyoka) with the bottle and the synthesis result (J31), the evolution (J32) and the disintegration
// of several pieces (J33), run from the equipment hub against the server stand-in.
public class SynthesisTests
{
	/// <summary>In the hub (prepare changes the server's data first), then in the enhancement.</summary>
	static Menu_Kyoka Kyoka(Action prepare = null)
	{
		EquipmentTests.Hub(prepare);
		Play.Press("ButtonKyoka");
		var kyoka = GUIManager.GetMenu<Menu_Kyoka>();
		// Waiting for both the open state and ControllerEnabled lets the next presses land; if ten
		// seconds pass, the screen dump is the failure message.
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Kyoka>() && kyoka.ControllerEnabled, 10f), Play.Screen());
		return kyoka;
	}

	/// <summary>Taps the base's slot and, in the list that opens, the piece with that id.</summary>
	static void PickBase(int id)
	{
		// The first press taps the base slot inside the selection window; the second picks, among
		// rows under ScrollViewContent, the one whose equipment has that id, because the slot's
		// own row is also a ListItemEquipment(Clone).
		var window = GameObject.Find("SingleEquipmentSelectionWindow(Clone)").transform;
		Play.Press("ListItemEquipment(Clone)", b => b.transform.IsChildOf(window));
		Play.Press("ListItemEquipment(Clone)", b => b.transform.parent.name == "ScrollViewContent" && b.GetComponent<ListItemEquipment>().equipment.id == id);
	}

	/// <summary>Taps the material with that id in the list of materials.</summary>
	static void PutMaterial(int id)
	{
		Play.Press("ListItemItem(Clone)", b => b.GetComponent<ListItemItem>().GetItemInfo().id == id);
	}

	/// <summary>
	/// Reads the text of a window's TextMesh field, named as a string.
	/// </summary>
	static string Text(Component window, string field) { return Play.Field<TextMesh>(window, field).text; }

	static SingleEquipmentSelectionWindow BaseWindow()
	{
		// The enhancement spawns its base and coin windows as clones, found by their object names.
		return GameObject.Find("SingleEquipmentSelectionWindow(Clone)").GetComponent<SingleEquipmentSelectionWindow>();
	}

	static GouseiExpCoinWindow CoinWindow()
	{
		return GameObject.Find("GouseiExpCoinWindow(Clone)").GetComponent<GouseiExpCoinWindow>();
	}

	[Fact]
	public void EnhancingSendsTheMaterialsShakesTheBottleAndShowsTheNewLevel()
	{
		Play.Server();
		Play.Home(true, "--shake");
		Play.Press("SoubiButton");
		Play.Press("ButtonKyoka");
		// Piece 5 becomes the base and one item 501 the material; the request checked below
		// carries them as baseId=5 and items=501:1.
		PickBase(5);
		PutMaterial(501);
		Play.Press("ButtonStartKyoka");

		// The finger's drags light the bottle up fully before its own timeout would end the shaking.
		var shaker = Play.Wait<Menu_GouseiShaker>();
		Assert.True(UnityHost.RunUntil(() => Play.Field<bool>(shaker, "goingToResult"), 10f), Play.Screen());
		Assert.True(Play.Field<float>(shaker, "currentLightIntensity") >= 1f);
		var main = GUIManager.GetMenu<Menu_GouseiMain>();
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_GouseiMain>() && main.GoseiResult.activeSelf, 20f), Play.Screen());
		// shakeCt must be at least 1, so the shaking was counted in the request.
		Assert.Contains(Play.Requests(), l => l.Contains("equipment/compo") && l.Contains("baseId=5") && l.Contains("items=501:1") &&
			System.Text.RegularExpressions.Regex.IsMatch(l, "shakeCt=[1-9]"));
		Equip.TapScreen();
		Assert.Equal("4", main.GoseiResult_Level.transform.Find("LevelNum").GetComponent<exSpriteFont>().text);
		Assert.Equal("23", main._endValueText.text);
		Assert.Equal(4, Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments.Find(e => e.id == 5).level);
		// 1000 less the coin cost of 8 that material 501 shows in the next test gives 992.
		Assert.Equal(992, Singleton<LocalCacheManager>.I.My.GetClone().my.money);
		Assert.Equal(4, Singleton<LocalCacheManager>.I.Items.GetClone().items.Find(i => i.id == 501).count);
	}

	[Fact]
	public void ExpAndCoinAddUpPerMaterialWithTheBonusForTheBasesOwnMaterial()
	{
		Kyoka();
		PickBase(5);
		PutMaterial(501);
		Assert.Equal("150", Text(BaseWindow(), "textExpectedExpValue"));
		Assert.Equal("8", Text(CoinWindow(), "textCostCoin"));

		// One 501 gives 150 exp for 8 coins; adding 502 raises these to 350 and 24, so 502 adds
		// 200 exp for 16 coins.
		PutMaterial(502);
		Assert.Equal("350", Text(BaseWindow(), "textExpectedExpValue"));
		Assert.Equal("24", Text(CoinWindow(), "textCostCoin"));
	}

	[Fact]
	public void TheStartIsRefusedWithNothingOnTheScaleAndForAPieceAtMaxLevel()
	{
		EquipmentTests.Hub();
		// Setting InitialEquipmentModel before the press makes the enhancement open with piece 6,
		// a piece at its max level, as its base.
		GUIManager.GetMenu<Menu_Kyoka>().InitialEquipmentModel = Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments.Find(e => e.id == 6);
		Play.Press("ButtonKyoka");
		var kyoka = GUIManager.GetMenu<Menu_Kyoka>();
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Kyoka>() && kyoka.ControllerEnabled, 10f), Play.Screen());
		var start = Play.Field<EX2D_Button>(kyoka, "buttonStartKyoka");

		// The missing material is reported first, so the max-level refusal is reached only once
		// 501 is on the scale; neither press sends a compo request.
		kyoka.OnButtonPressed(start);
		Play.Reply("MSG_UNSELECT_COMPO_ITEM", "ButtonOK");
		PutMaterial(501);
		kyoka.OnButtonPressed(start);
		Play.Reply("MSG_COMPO_LEVEL_MAX", "ButtonOK");
		Assert.DoesNotContain(Play.Requests(), l => l.Contains("equipment/compo"));
	}

	[Fact]
	public void TooLittleMoneyTurnsTheStartOffAndIsRefused()
	{
		var kyoka = Kyoka(() => {
			Play.EditPlayer("user/my", "\"money\": 1000", "\"money\": 5");
		});
		PickBase(5);
		PutMaterial(501);
		var start = Play.Field<EX2D_Button>(kyoka, "buttonStartKyoka");
		// With 5 money the start's collider is off and taps cannot reach it, so OnButtonPressed is
		// called directly to show that the refusal still holds.
		Assert.False(start.collider.enabled);

		kyoka.OnButtonPressed(start);
		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Contains("LACK_MONEY"), 10f), Play.Screen());
		Assert.DoesNotContain(Play.Requests(), l => l.Contains("equipment/compo"));
	}

	/// <summary>In the hub, then in the evolution with the piece of id 6 chosen as the base.</summary>
	static Menu_Shinka Shinka(Action prepare = null)
	{
		EquipmentTests.Hub(prepare);
		Play.Press("ButtonShinka");
		var shinka = GUIManager.GetMenu<Menu_Shinka>();
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_Shinka>() && shinka.ControllerEnabled, 10f), Play.Screen());
		// Choosing the row whose base piece has id 6 sets the evolution's base.
		Play.Press("ListItemShinkaEquipment(Clone)", b => b.GetComponent<ListItemShinkaEquipment>().GetBaseEquipmentInfo().id == 6);
		return shinka;
	}

	[Fact]
	public void EvolvingSendsTheBaseAndShowsTheEvolvedPiece()
	{
		Shinka();
		Play.Press("ButtonStartShinka");
		// The start's pieces have no mesh: each gets one, for the crossfade to fade.
		Transform stand = null;
		// Waits until the stand holds two UIPlayer pieces, the base and the evolved one; stand is
		// assigned inside the condition so the loop below can use it.
		Assert.True(UnityHost.RunUntil(() => Singleton<GUIBgManager>.I.GetGachaController() != null &&
			(stand = Singleton<GUIBgManager>.I.GetGachaController().GetStandLocator()).GetComponentsInChildren<UIPlayer>().Length == 2, 20f), Play.Screen());
		foreach (var piece in stand.GetComponentsInChildren<UIPlayer>())
			piece.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));

		var main = GUIManager.GetMenu<Menu_GouseiMain>();
		Assert.True(UnityHost.RunUntil(() => main.EvolvedDestName.text == "Great Sling", 20f), Play.Screen());
		Assert.Equal("Old Sling", main.EvolvedSrcName.text);
		// The base piece has faded out, the evolved one in.
		Assert.Equal(new[] { 0f, 1f }, stand.GetComponentsInChildren<MeshRenderer>(true).Select(r => Mathf.Round(r.material.color.a)));
		Assert.Contains(Play.Requests(), l => l.Contains("equipment/evolve") && l.Contains("baseId=6"));
		// After the evolve request the cache shows piece 6 as equipmentId 10004, money down by 100
		// to 900, and one item 502 left.
		Assert.Equal(10004, Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments.Find(e => e.id == 6).equipmentId);
		Assert.Equal(900, Singleton<LocalCacheManager>.I.My.GetClone().my.money);
		Assert.Equal(1, Singleton<LocalCacheManager>.I.Items.GetClone().items.Find(i => i.id == 502).count);
	}

	[Fact]
	public void EvolutionIsRefusedBelowMaxLevelAndWithoutTheMoney()
	{
		// The edit lowers the level to 9, below maxLevel 10, so the start is off and a direct
		// press shows MSG_EVOLVE_LEVEL_SHORT.
		var shinka = Shinka(() => Play.EditPlayer("equipment/list", "\"level\": 10, \"maxLevel\": 10, \"cost\": 6", "\"level\": 9, \"maxLevel\": 10, \"cost\": 6"));
		var start = Play.Field<EX2D_Button>(shinka, "buttonStartShinka");
		Assert.False(start.collider.enabled);
		shinka.OnButtonPressed(start);
		Play.Reply("MSG_EVOLVE_LEVEL_SHORT", "ButtonOK");

		// A second pass through the hub sets money to 50, below the 100 that the successful
		// evolution took from 1000.
		shinka = Shinka(() => {
			Play.EditPlayer("user/my", "\"money\": 1000", "\"money\": 50");
		});
		shinka.OnButtonPressed(Play.Field<EX2D_Button>(shinka, "buttonStartShinka"));
		Play.Reply("MSG_EVOLVE_COST_SHORT", "ButtonOK");
		Assert.DoesNotContain(Play.Requests(), l => l.Contains("equipment/evolve"));
	}

	/// <summary>In the hub, then in the disintegration with the list of pieces to choose from open.</summary>
	static Menu_DisintMulti Disint()
	{
		EquipmentTests.Hub();
		Play.Press("ButtonDisintegration");
		var disint = GUIManager.GetMenu<Menu_DisintMulti>();
		Assert.True(UnityHost.RunUntil(() => Play.IsOpen<Menu_DisintMulti>() && disint.ControllerEnabled, 10f), Play.Screen());
		Play.Press("ListItemLocators");
		// m_SelectGrp becomes active once the list of pieces is shown.
		Assert.True(UnityHost.RunUntil(() => Play.Field<Transform>(disint, "m_SelectGrp").gameObject.activeSelf && disint.ControllerEnabled, 10f), Play.Screen());
		return disint;
	}

	static ListItemEquipment Choice(Menu_DisintMulti disint, int id)
	{
		// Only rows under ScrollViewContent are the list's choices.
		return disint.GetComponentsInChildren<ListItemEquipment>().First(i => i.transform.parent.name == "ScrollViewContent" && i.equipment.id == id);
	}

	[Fact]
	public void DisintegratingThePiecesChosenRemovesThemAndAddsTheirItems()
	{
		var disint = Disint();
		// Piece 5 is chosen, the choice is confirmed with ButtonOk, then the start is asked for
		// and agreed to.
		Play.Press("ListItemEquipment(Clone)", b => b.transform.parent.name == "ScrollViewContent" && b.GetComponent<ListItemEquipment>().equipment.id == 5);
		Play.Press("ButtonOk");
		Play.Press("ButtonStart");
		Play.Reply("DISINT_MSG_START", "ButtonYes");

		Assert.True(UnityHost.RunUntil(() => Play.DialogText().Replace(" ", "").Contains("MESSAGE_REDUCE_COMPLETE"), 10f), Play.Screen());
		Assert.Contains(Play.Requests(), l => l.Contains("equipment/reduce") && l.Contains("ids=5"));
		Assert.DoesNotContain(Singleton<LocalCacheManager>.I.Equipments.GetClone().equipments, e => e.id == 5);
		// After the reduce request piece 5 is gone from the cache and item 501 counts 7.
		Assert.Equal(7, Singleton<LocalCacheManager>.I.Items.GetClone().items.Find(i => i.id == 501).count);
	}

	[Fact]
	public void WornPiecesAndPiecesThatGiveNothingCannotBeChosen()
	{
		var disint = Disint();

		Assert.True(Choice(disint, 5).GetComponent<EX2D_Button>().ButtonEnable);
		// Only piece 5 can be chosen; pieces 1, 2, 3 and 6 are disabled, and each failure names
		// its piece.
		foreach (int id in new[] { 1, 2, 3, 6 })
			Assert.False(Choice(disint, id).GetComponent<EX2D_Button>().ButtonEnable, "piece " + id);
	}
}
