using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// The quest map (J17) and its friend helper (J18), from the home screen's Quest button, against the server stand-in.
public class QuestTests
{
	/// <summary>A player with a party of three, on the quest map (after the test's own answers).</summary>
	static Menu_Quest QuestMap()
	{
		Play.Home();
		Play.Press("QuestButton");
		return Play.Wait<Menu_Quest>();
	}

	/// <summary>Walks into the town, opens its balloon and picks its quest: the party confirm page.</summary>
	static Menu_Quest Confirm()
	{
		var quest = QuestMap();
		Play.Press("ButtonDungeon");
		Play.Press("ButtonBalloon");
		Play.Press("ButtonQuest");
		// RunUntil returns false on timeout; the page reached is the failure message.
		Assert.True(UnityHost.RunUntil(() => quest.CurrentPage == Menu_Quest.Page.CONFIRM, 5f), quest.CurrentPage.ToString());
		return quest;
	}

	[Fact]
	public void TheChosenQuestIsRequestedWithTheChosenLeaderAndTheBattleLoads()
	{
		Play.Server();
		Confirm();
		// Player3 becomes the leader: the deck starts with 3 (3, 1, 2) and the first character is
		// stored as 3.
		Play.Press("Player3");
		Play.Press("ButtonQuestStart");

		Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 20f), Play.Screen());
		// partnerId=0 is sent when no friend helper is chosen.
		Assert.Contains(Play.Requests(), r => r.StartsWith("quest/battle token=1") && r.EndsWith(" questId=1 partnerId=0"));
		Assert.Equal(new[] { 3, 1, 2 }, DataTransferManager.I.BattleData.deck.Select(c => c.charaId));
		Assert.Equal(3, UserSettings.I.FirstCharacterId);
		// A battle save exists once the battle has started; a retire removes it.
		Assert.NotNull(SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA));
	}

	[Fact]
	public void AQuestCostingMoreThanTheMaximumStaminaIsRefused()
	{
		Play.Server();
		// A cost of 11 is over the maximum stamina, so the quest is refused before any request.
		Play.Edit("quest/normallist", "\"requiredAction\": 3", "\"requiredAction\": 11");
		Confirm();
		Play.Press("ButtonQuestStart");

		Play.Shown("QUEST_OVER_MAX_ACTION");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("quest/battle"));
	}

	[Fact]
	public void TooLittleStaminaIsRefilledWithGoldBeforeTheBattle()
	{
		Play.Server();
		// refActionAt is set to now so no stamina regrows: 1 is left against the quest's cost.
		Play.EditPlayer("user/my", "\"action\": 9", "\"action\": 1, \"refActionAt\": " + DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		Confirm();
		Play.Press("ButtonQuestStart");
		Play.Shown("CONFIRM_COSMO_REFRESH");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("quest/battle"));

		// The refill is paid with gold, and only then is the battle requested.
		Play.Press("ButtonYes");
		Play.Shown("RESULT_LVUP_CHARGE");
		Play.Press("ButtonOK");

		Assert.Contains(Play.Requests(), r => r.StartsWith("gold/use type=action token="));
		Assert.True(UnityHost.RunUntil(() => Play.Requests().Any(r => r.StartsWith("quest/battle")), 5f), Play.Screen());
	}

	[Fact]
	public void AFullItemBoxOpensTheBoxDialogInsteadOfTheBattle()
	{
		Play.Server();
		// A box count of 0 stands for a full item box.
		Play.EditPlayer("user/my", "\"boxCount\": 100", "\"boxCount\": 0");
		Confirm();
		Play.Press("ButtonQuestStart");

		Play.Wait<Menu_BoxFullDialog>();
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("quest/battle"));
	}

	[Fact]
	public void AQuestNewerThanTheAppAsksForAnUpdate()
	{
		Play.Server();
		// A quest with enableFlag false stays on the quest select page and asks for an update.
		Play.Edit("quest/normallist", "\"enableFlag\": true", "\"enableFlag\": false");
		QuestMap();
		Play.Press("ButtonDungeon");
		Play.Press("ButtonBalloon");
		Play.Press("ButtonQuest");

		Play.Shown("QUEST_VERSION_NOT_AVAILABLE");
		Assert.Equal(Menu_Quest.Page.QUESTSELECT, GUIManager.GetMenu<Menu_Quest>().CurrentPage);
	}

	[Fact]
	public void AQuestWithAPreBattleTalkOpensTheTalkThatLeadsToTheBattle()
	{
		Play.Server();
		// With a pre-battle talk the talk opens in UIScene first, and its next menu is the battle.
		Play.Edit("quest/battle", "\"pretalkevent\": 0", "\"pretalkevent\": 1");
		Confirm();
		Play.Press("ButtonQuestStart");

		var talk = Play.Wait<Menu_Talk>();
		Assert.Equal(Menu_Talk.NEXT_MENU.BATTLE, talk.NextMenu);
		Assert.Equal("UIScene", Application.loadedLevelName);
	}

	[Fact]
	public void AStaminaShortageFoundByTheServerOffersTheRefillAndRetriesWithTheSameToken()
	{
		Play.Server();
		Play.Answer("quest/battle", "{\"error\": [\"" + (int)ErrorCode.ERR_QUEST_LACK_ACTION + "\", \"lack\"]}");
		Confirm();
		Play.Press("ButtonQuestStart");
		Play.Shown("CONFIRM_COSMO_REFRESH");
		Play.Press("ButtonYes");
		Play.Press("ButtonOK");

		Assert.True(UnityHost.RunUntil(() => Play.Requests().Count(r => r.StartsWith("quest/battle")) == 2, 5f), Play.Screen());
		// Distinct over the whole request lines leaves one, so the retry repeats the first
		// request, token included.
		var tokens = Play.Requests().Where(r => r.StartsWith("quest/battle")).Distinct();
		Assert.Single(tokens);
	}

	[Fact]
	public void SpecialQuestsAreListedByDungeonAndLeadToThePartyConfirm()
	{
		Play.Server();
		var quest = QuestMap();
		Play.Press("SpecialQuestStart");
		Play.Press("ButtonSpecialDungeon");
		Assert.Equal(Menu_Quest.Mode.SPECIAL, quest.CurrentMode);
		Play.Press("ButtonQuest");

		Assert.True(UnityHost.RunUntil(() => quest.CurrentPage == Menu_Quest.Page.CONFIRM, 5f), quest.CurrentPage.ToString());
		// 301 is the special dungeon's quest in the server's answer.
		Assert.Equal(301, quest.SelectedDungeonInfo.quest_id);
		Assert.Contains("quest/speciallist apv=1.0.0", Play.Requests());
	}

	[Fact]
	public void TheFriendOnTheMapGivesItsGiftAndCanBeUnfollowedAndFollowed()
	{
		Play.Server();
		QuestMap();
		Play.Press("MapFriend");
		var friend = Play.Wait<Menu_MapFriend>();
		Assert.Contains("quest/assignuserwatch order=3", Play.Requests());
		Assert.Equal(EX2D_GUIController.State.Opened, GUIManager.GetMenu<Menu_FriendDetail>().CurrentState);

		// Only buttons whose callback belongs to the map friend's menu are pressed, since the
		// friend detail is open at the same time.
		Play.Press("ButtonUnfollow", b => b.CallBackClass.GetComponent<EX2D_GUIController>() == friend);
		Play.Shown("FRIEND_FOLLOW_DELETE_SUCCESS");
		Play.Press("ButtonOK");
		Assert.Contains("friend/unfollow id=3", Play.Requests());
		Play.Press("ButtonFollow", b => b.CallBackClass.GetComponent<EX2D_GUIController>() == friend);
		Play.Shown("FRIEND_FOLLOW_SUCCESS");
		Play.Press("ButtonOK");
		Assert.Contains("friend/follow id=3", Play.Requests());
		Assert.False(Play.Field<GameObject>(friend, "m_ButtonFollow").activeSelf);
	}

	[Fact]
	public void AFollowTheServerRefusesKeepsTheFollowButtons()
	{
		Play.Server();
		Play.Answer("friend/unfollow", "{\"error\": [\"" + (int)ErrorCode.ERR_UNKNOWN + "\", \"no\"]}");
		QuestMap();
		Play.Press("MapFriend");
		var friend = Play.Wait<Menu_MapFriend>();
		Play.Press("ButtonUnfollow", b => b.CallBackClass.GetComponent<EX2D_GUIController>() == friend);

		Assert.True(UnityHost.RunUntil(() => Dialog.sInstance != null && Dialog.sInstance.gameObject.activeInHierarchy, 5f));
		Assert.DoesNotContain(Play.Lines, l => l.Contains("FRIEND_FOLLOW_DELETE_SUCCESS"));
		// The refused unfollow shows a dialog but no success message, and the unfollow button
		// stays.
		Assert.True(Play.Field<GameObject>(friend, "m_ButtonUnfollow").activeSelf);
	}

	// The end of the quest's battle (J20) and the shop in it (J21).

	/// <summary>The quest's battle at the turn of its first player, started from the party confirm.</summary>
	static BattleManager QuestBattle()
	{
		Confirm();
		// The device has seen quest 1's help before.
		PlayerPrefs.SetString(TutorialManager.QuestHelpImg_Skill, string.Empty);
		Play.Press("ButtonQuestStart");
		// Loading into the battle is given up to 40 seconds.
		Assert.True(UnityHost.RunUntil(() => Monitor.AtTurn() != null, 40f), Play.Screen());
		return BattleManager.I;
	}

	/// <summary>Takes all the HP of each character, through its operator as a hit of the battle does.</summary>
	static void StrikeDown(IEnumerable<CharacterBase> characters, DAMAGE_FLAGS flags = 0)
	{
		foreach (var c in characters.ToArray())
			c.Operator.ExecuteOperations(new Operation[] { new PercentDamageOperation { percent = 100f, damage_flags = flags } });
	}

	/// <summary>Runs until the battle's dialog says text (a message key).</summary>
	internal static void Says(string text)
	{
		var dialog = GUIManager.GetMenu<Menu_ActionDialog>();
		// Line breaks are removed so a wrapped message still matches; StartsWith lets the text go
		// on past the key.
		Assert.True(UnityHost.RunUntil(() => dialog.CurrentState == EX2D_GUIController.State.Opened && dialog.ControllerEnabled &&
			Play.Field<TextMesh>(dialog, "descText").text.Replace("\n", "").StartsWith(text), 20f), "no battle dialog says " + text + " (" + Play.Field<TextMesh>(dialog, "descText").text + "); " + Play.Screen());
	}

	/// <summary>The result parameter the server got, decrypted with the user key the battle's answer gave.</summary>
	static string ResultParam()
	{
		string request = Play.Requests().Single(r => r.StartsWith("quest/result "));
		// The value runs up to the first space: "quest/result resultParam=X token=…" gives X.
		string param = request.Substring("quest/result resultParam=".Length).Split(' ')[0];
		// The key is "uhkey" from the quest/battle answer, so this works only after a battle was
		// requested.
		return AES.Decrypt(param, (string)JsonMapper.ToObject(Play.Read("quest/battle"))["uhkey"]);
	}

	static bool BackOnTheMap()
	{
		return UnityHost.RunUntil(() => Application.loadedLevelName == "UIScene" && GUIManager.GetMenu<Menu_Quest>().CurrentState == EX2D_GUIController.State.Opened, 20f);
	}

	[Fact]
	public void AWonQuestSendsItsEncryptedResultShowsTheLevelUpAndReturnsToTheMap()
	{
		Play.Server();
		var battle = QuestBattle();
		StrikeDown(StageObjectUtils.Enemies(StageObjectManager.I.Characters));
		// With every enemy at 0 HP, the player's pull ends the battle as won.
		Monitor.Pull(Monitor.AtTurn());

		var levelUp = GUIManager.GetMenu<Menu_LevelUpDetailDialog>();
		Assert.True(UnityHost.RunUntil(() => levelUp.CurrentState == EX2D_GUIController.State.Opened, 30f), Play.Screen());
		Assert.StartsWith("clear,", ResultParam());
		// The three detail keys are joined with no separator: level, stamina and cost.
		Assert.Equal("LEVELUP_DETAILLEVELUP_DETAIL_STAMINALEVELUP_DETAIL_COST", Play.Field<TextMesh>(levelUp, "descText").text);
		int level = 0;
		LocalCacheManager.I.My.get(m => level = m.my.lv, null);
		Assert.Equal(2, level);
		Play.Press("ForwardButton");
		Assert.Equal("10", Play.Field<TextMesh>(GUIManager.GetMenu<Menu_ResultInGame>(), "moneyNumText").text);
		// The reward of the quest's event is announced.
		var eventReward = Play.Wait<Menu_EventRewardDialog>();
		Assert.Equal("A festival medal\nwas sent to your presents.", Play.Field<TextMesh>(eventReward, "descText").text);
		Play.Press("ForwardButton");
		// The recipe piece the quest brought is revealed, its stone's count going up to 3, before OK comes back.
		var reveal = Play.Wait<Menu_RecipeDetail>();
		Play.Press("ButtonClose");
		// The piece brings the stone from 2 to 3 owned.
		Assert.Equal("3", Play.Field<TextMesh>(reveal, "m_UpTextInfo").text);
		Play.Press("ButtonOK");

		Assert.True(BackOnTheMap(), Play.Screen());
	}

	/// <summary>The quest's battle won at its first pull, up to the result past its level-up and its event's reward.</summary>
	static Menu_ResultInGame Win()
	{
		QuestBattle();
		StrikeDown(StageObjectUtils.Enemies(StageObjectManager.I.Characters));
		Monitor.Pull(Monitor.AtTurn());
		Assert.True(UnityHost.RunUntil(() => GUIManager.GetMenu<Menu_LevelUpDetailDialog>().CurrentState == EX2D_GUIController.State.Opened, 30f));
		Play.Press("ForwardButton");
		// The reward of the quest's event.
		Play.Press("ForwardButton");
		return GUIManager.GetMenu<Menu_ResultInGame>();
	}

	[Fact]
	public void TheResultsRewardsPopInOneByOneAndTheEquipmentsBoxOpens()
	{
		Play.Server();
		var rewards = Play.Field<List<GameObject>>(Win(), "listItemRewards");
		// Rewards are listed in this order: equipment, item, recipe.
		Assert.Equal(new[] { "RewardEquipment", "RewardItem", "RewardRecipe" }, rewards.Select(r => r.name));
		Play.Wait<Menu_RecipeDetail>();

		// Each reward is at full scale once all have popped in.
		Assert.All(rewards, r => Assert.Equal(Vector3.one, r.transform.localScale));
		// The equipment's box object is hidden once its box opens.
		Assert.False(Play.Field<GameObject>(rewards[0].GetComponent<ListItemTreasureBox>(), "box").activeSelf);
	}

	[Fact]
	public void ThePieceThatCompletesItsRecipeRevealsTheRecipesEquipment()
	{
		Play.Server();
		// Two pairs of edits: the recipe is completed, and piece 3 is owned.
		Play.Edit("quest/result", "\"isCompleted\": false", "\"isCompleted\": true", "\"no\": 3, \"isHaving\": false", "\"no\": 3, \"isHaving\": true");
		Win();
		var reveal = Play.Wait<Menu_RecipeDetail>();
		var completed = Play.Field<GameObject>(reveal, "m_CompDialog").GetComponent<RecipeCompDialog>();
		Play.Press("ForwardButton");

		Assert.True(Play.Field<GameObject>(reveal, "m_EquipModel").activeSelf);
		Assert.Equal("RECIPE_COMP_MSG", Play.Field<TextMesh>(completed, "titleText").text);
		Play.Press("ButtonClose");
		Assert.True(UnityHost.RunUntil(() => !Play.IsOpen<Menu_RecipeDetail>(), 5f), Play.Screen());
	}

	[Fact]
	public void AWonQuestOffersToFollowThePartnerItWasPlayedWith()
	{
		Play.Server();
		// canFollow with a partner of id 3 makes the follow request "id=3".
		Play.Edit("quest/result", "\"canFollow\": false", "\"canFollow\": true, \"partner\": {\"id\": 3, \"name\": \"Helper\"}");
		Win();
		// Closes the recipe reveal and the result before the follow offer.
		Play.Press("ButtonClose");
		Play.Press("ButtonOK");

		Says("FRIEND_FOLLOW_CONF");
		Play.Press("ForwardButton");
		Says("FRIEND_FOLLOW_SUCCESS");
		Assert.Contains("friend/follow id=3", Play.Requests());
		Play.Press("ForwardButton");
		Assert.True(BackOnTheMap(), Play.Screen());
	}

	[Fact]
	public void AFullGaugeLaunchesTheWeaponsSlingSkillWhosePulledShotsHitUntilItsTimeEndsTheTurn()
	{
		Play.Server();
		QuestBattle();
		var player = Monitor.AtTurn();
		var slimes = StageObjectUtils.Enemies(StageObjectManager.I.Characters).ToArray();
		int hp = slimes.Sum(s => s.Status.HP);
		Play.Press("SkillButton0");
		Assert.Equal("Star Burst", Play.Field<TextMesh>(GUIManager.GetMenu<Menu_SkillSelect>(), "slingSkillTitle").text);
		Play.Press("SlingSkillButton");
		Play.Wait<Menu_SkillLaunchHelper>();
		Assert.IsType<SlingSkill_Blade>(player.GetComponent<SlingSkillBase>());
		Assert.Equal(0, player.Status.SkillPoint);
		// The skill time starts near 10 and is already running down.
		Assert.InRange(player.Status.SkillTime, 9f, 10f);

		Monitor.Pull(player);
		// The slimes' total HP falling is how a hit of the skill's shot is seen.
		Assert.True(UnityHost.RunUntil(() => slimes.Sum(s => s.Status.HP) < hp, 5f), "the skill's shot hit no slime");
		// The turn passes to another player once the skill's time ends, and the skill's component
		// is gone.
		Assert.True(UnityHost.RunUntil(() => Monitor.AtTurn() != null && Monitor.AtTurn() != player, 30f), Play.Screen());
		Assert.False(Play.IsOpen<Menu_SkillLaunchHelper>());
		Assert.Null(player.GetComponent<SlingSkillBase>());
	}

	[Fact]
	public void AHitEarnsTheSkillPointsOfItsComboCountPastTheTablesEndItsLastEntryAndAloneNoCoopPoints()
	{
		Play.Server();
		QuestBattle();
		var player = Monitor.AtTurn();
		// Empties the gauge so the points are counted from 0.
		player.Status.ConsumeSkillPoint(100f);
		var combo = player.GetComponent<ComboCounter>();

		combo.AddComboCount(1);
		// A combo of 1 gives 25.
		Assert.Equal(25, player.Status.SkillPoint);
		combo.SetComboCount(9);
		combo.AddComboCount(1);
		// Combo 10 is past the table's end and earns its last entry: 65 − 25 = 40.
		Assert.Equal(65, player.Status.SkillPoint);
		// A player alone gets no coop points.
		Assert.Equal(0f, AllSlingSkillManager.I.CoopPoints);
	}

	[Fact]
	public void ARetiredQuestSendsAFailedResultAndReturnsToTheMap()
	{
		Play.Server();
		QuestBattle();
		Play.Press("RetireButton");
		Says("RETIRE_MENU_STR1");
		Play.Press("ForwardButton");
		Says("RETIRE_MENU_STR2");
		Play.Press("ForwardButton");

		Assert.True(BackOnTheMap(), Play.Screen());
		Assert.StartsWith("fail,", ResultParam());
		// The retire's result removes the battle save.
		Assert.Null(SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA));
	}

	[Fact]
	public void AResultTheServerRefusesIsOfferedAgainAndGivenUpLeavesForTheTitle()
	{
		Play.Server();
		Play.Answer("quest/result", "{\"error\": [\"" + (int)ErrorCode.ERR_UNKNOWN + "\", \"down\"]}");
		QuestBattle();
		Play.Press("RetireButton");
		Play.Press("ForwardButton");
		Says("RETIRE_MENU_STR2");
		Play.Press("ForwardButton");
		// A refused result offers a retry; BackButton gives it up and leads to the Splash scene.
		Says("NETWORK_ERROR_YESNO");
		Play.Press("BackButton");
		Says("NETWORK_ERROR_IMAGE");
		Play.Press("ForwardButton");

		Assert.True(UnityHost.RunUntil(() => Play.Lines.Any(l => l.EndsWith("scene Splash")), 10f), Play.Screen());
	}

	[Fact]
	public void AReserveIsCalledInByItsRingInThePlayersTurnAndTakesItOver()
	{
		Play.Server();
		var battle = QuestBattle();
		Play.Press("ReserveButton2");
		var dialog = GUIManager.GetMenu<Menu_ChangeCharacterDialog>();
		Assert.Equal("CHANGE_CHARACTER_BODY", Play.Field<TextMesh>(dialog, "descText").text);
		Play.Press("ForwardButton");

		Assert.Equal(2, battle.CurrentPlayer.Id);
		Assert.False(StageObjectManager.I.GetPlayer(0).gameObject.activeInHierarchy);
		Assert.Equal("CHARACTER_CHANGED", Play.Field<TextMesh>(dialog, "descText").text);
	}

	[Fact]
	public void APlayerTheMonstersKillIsReplacedByItsReserve()
	{
		Play.Server();
		// hp and atk go down to 1 so the monsters' hits can kill a player.
		Play.Edit("quest/battle", "\"hp\": 100", "\"hp\": 1", "\"atk\": 100", "\"atk\": 1");
		Play.Start("120", "--returning", "--press", "ButtonNo", "--press-start", "--press", "Close", "--press", "ButtonOK", "--press", "QuestButton",
			"--press", "ButtonDungeon", "--press", "ButtonBalloon", "--press", "ButtonQuest", "--press", "ButtonQuestStart", "--sling",
			"--until", "Menu_ChangeCharacterDialog");

		Assert.Equal("FORCE_CHANGE_CHARACTER", Play.Field<TextMesh>(GUIManager.GetMenu<Menu_ChangeCharacterDialog>(), "descText").text);
		// The killed player is the one left in the reserves, swapped out for the replacement.
		Assert.True(StageObjectManager.I.ReservePlayers.Single().IsDead, Play.Screen());
	}

	/// <summary>The quest's battle lost: the party struck down falls through its death motions, then the turn is ended
	/// as its timeout ends it, and the battle's own states judge the phase lost.</summary>
	static void Lose()
	{
		QuestBattle();
		var players = StageObjectManager.I.Players.ToArray();
		// The flag takes them through the damage state, so they fall through their death motions.
		StrikeDown(players, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
		Assert.True(UnityHost.RunUntil(() => players.All(p => p.IsDead && !p.gameObject.activeInHierarchy), 10f), Play.Screen());
		// The state operation and then the turn's finish end the turn as its timeout would.
		BattleManager.I.CurrentCharacter.Operator.ExecuteOperations(new CharacterStateOperation(), new FinishTurnOperation());
		Says("CONTINUE_BODY");
	}

	[Fact]
	public void ALostBattleIsContinuedWithGoldAndThePartyRevives()
	{
		Play.Server();
		Lose();
		Play.Press("ForwardButton");

		Assert.True(UnityHost.RunUntil(() => Monitor.AtTurn() != null, 30f), Play.Screen());
		Assert.Contains(Play.Requests(), r => r.StartsWith("quest/continue token=1"));
		Assert.All(StageObjectManager.I.Players, p => Assert.False(p.IsDead));
		Assert.Equal(4, BattleManager.I.BattleData.PrevMyExt.myExt.gold);
	}

	[Fact]
	public void WithoutGoldTheContinueOpensTheBattleShopWhoseStoreLeavesItUnpaid()
	{
		Play.Server();
		Play.EditPlayer("user/myext", "\"gold\": 1000", "\"gold\": 0");
		// Both the player's gold and the purchase list's gold are 0, so the continue cannot be
		// paid.
		Play.Edit("gold/purchaseitemlist", "\"gold\": 1000", "\"gold\": 0");
		Native.Calls.Clear();
		Lose();
		Play.Press("ForwardButton");
		Says("CONTINUE_PURCHASE_BODY");
		Play.Press("ForwardButton");
		var shop = GUIManager.GetMenu<Menu_ShopInGame>();
		Assert.True(UnityHost.RunUntil(() => shop.CurrentState == EX2D_GUIController.State.Opened, 10f), Play.Screen());
		Play.Press("BuyButton");

		// Buying only asks the store; the continue is not requested, and closing the shop asks
		// again.
		Assert.True(UnityHost.RunUntil(() => Native.Calls.Contains("RequestPurchase gold100"), 10f), string.Join(", ", Native.Calls));
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("quest/continue"));
		Play.Press("CloseButton");
		Says("CONTINUE_PURCHASE_BODY");
	}
}
