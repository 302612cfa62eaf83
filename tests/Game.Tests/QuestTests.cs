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
		QuestPlay.Party();
		QuestPlay.Home();
		QuestPlay.Tap("QuestButton");
		return QuestPlay.Wait<Menu_Quest>();
	}

	/// <summary>Walks into the town, opens its balloon and picks its quest: the party confirm page.</summary>
	static Menu_Quest Confirm()
	{
		var quest = QuestMap();
		QuestPlay.Tap("ButtonDungeon");
		QuestPlay.Tap("ButtonBalloon");
		QuestPlay.Tap("ButtonQuest");
		Assert.True(UnityHost.RunUntil(() => quest.CurrentPage == Menu_Quest.Page.CONFIRM, 5f), quest.CurrentPage.ToString());
		return quest;
	}

	[Fact]
	public void TheChosenQuestIsRequestedWithTheChosenLeaderAndTheBattleLoads()
	{
		Play.Server();
		Confirm();
		QuestPlay.Tap("Player3");
		QuestPlay.Tap("ButtonQuestStart");

		Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 20f), QuestPlay.Screen());
		Assert.Contains(QuestPlay.Requests, r => r.StartsWith("quest/battle token=1") && r.EndsWith(" questId=101 partnerId=0"));
		Assert.Equal(new[] { 3, 1, 2 }, DataTransferManager.I.BattleData.deck.Select(c => c.charaId));
		Assert.Equal(3, UserSettings.I.FirstCharacterId);
		Assert.NotNull(SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA));
	}

	[Fact]
	public void AQuestCostingMoreThanTheMaximumStaminaIsRefused()
	{
		Play.Server();
		Play.Edit("quest/normallist", "\"requiredAction\": 3", "\"requiredAction\": 11");
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");

		QuestPlay.Shown("QUEST_OVER_MAX_ACTION");
		Assert.DoesNotContain(QuestPlay.Requests, r => r.StartsWith("quest/battle"));
	}

	[Fact]
	public void TooLittleStaminaIsRefilledWithGoldBeforeTheBattle()
	{
		Play.Server();
		Play.Edit("user/my", "\"action\": 10", "\"action\": 1, \"refActionAt\": " + DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		Play.Answer("user/myext", "{\"myExt\": {\"gold\": 5}}");
		Play.Answer("gold/use", "{\"my\": {\"name\": \"Player\", \"action\": 10, \"maxAction\": 10, \"recoveryMin\": 5}, \"myext\": {\"gold\": 4}}");
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");
		QuestPlay.Shown("CONFIRM_COSMO_REFRESH");
		Assert.DoesNotContain(QuestPlay.Requests, r => r.StartsWith("quest/battle"));

		QuestPlay.Tap("ButtonYes");
		QuestPlay.Shown("RESULT_LVUP_CHARGE");
		QuestPlay.Tap("ButtonOK");

		Assert.Contains(QuestPlay.Requests, r => r.StartsWith("gold/use type=action token="));
		Assert.True(UnityHost.RunUntil(() => QuestPlay.Requests.Any(r => r.StartsWith("quest/battle")), 5f), QuestPlay.Screen());
	}

	[Fact]
	public void AFullItemBoxOpensTheBoxDialogInsteadOfTheBattle()
	{
		Play.Server();
		Play.Edit("user/my", "\"boxCount\": 100", "\"boxCount\": 0");
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");

		QuestPlay.Wait<Menu_BoxFullDialog>();
		Assert.DoesNotContain(QuestPlay.Requests, r => r.StartsWith("quest/battle"));
	}

	[Fact]
	public void AQuestNewerThanTheAppAsksForAnUpdate()
	{
		Play.Server();
		Play.Edit("quest/normallist", "\"enableFlag\": true", "\"enableFlag\": false");
		QuestMap();
		QuestPlay.Tap("ButtonDungeon");
		QuestPlay.Tap("ButtonBalloon");
		QuestPlay.Tap("ButtonQuest");

		QuestPlay.Shown("QUEST_VERSION_NOT_AVAILABLE");
		Assert.Equal(Menu_Quest.Page.QUESTSELECT, GUIManager.GetMenu<Menu_Quest>().CurrentPage);
	}

	[Fact]
	public void AQuestWithAPreBattleTalkOpensTheTalkThatLeadsToTheBattle()
	{
		Play.Server();
		Play.Edit("quest/battle", "\"pretalkevent\": 0", "\"pretalkevent\": 1");
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");

		var talk = QuestPlay.Wait<Menu_Talk>();
		Assert.Equal(Menu_Talk.NEXT_MENU.BATTLE, talk.NextMenu);
		Assert.Equal("UIScene", Application.loadedLevelName);
	}

	[Fact]
	public void AStaminaShortageFoundByTheServerOffersTheRefillAndRetriesWithTheSameToken()
	{
		Play.Server();
		Play.Answer("quest/battle", "{\"error\": [\"" + (int)ErrorCode.ERR_QUEST_LACK_ACTION + "\", \"lack\"]}");
		Play.Answer("user/myext", "{\"myExt\": {\"gold\": 5}}");
		Play.Answer("gold/use", "{\"my\": {\"name\": \"Player\", \"action\": 10, \"maxAction\": 10, \"recoveryMin\": 5}, \"myext\": {\"gold\": 4}}");
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");
		QuestPlay.Shown("CONFIRM_COSMO_REFRESH");
		QuestPlay.Tap("ButtonYes");
		QuestPlay.Tap("ButtonOK");

		Assert.True(UnityHost.RunUntil(() => QuestPlay.Requests.Count(r => r.StartsWith("quest/battle")) == 2, 5f), QuestPlay.Screen());
		var tokens = QuestPlay.Requests.Where(r => r.StartsWith("quest/battle")).Distinct();
		Assert.Single(tokens);
	}

	[Fact]
	public void SpecialQuestsAreListedByDungeonAndLeadToThePartyConfirm()
	{
		Play.Server();
		var quest = QuestMap();
		QuestPlay.Tap("SpecialQuestStart");
		QuestPlay.Tap("ButtonSpecialDungeon");
		Assert.Equal(Menu_Quest.Mode.SPECIAL, quest.CurrentMode);
		QuestPlay.Tap("ButtonQuest");

		Assert.True(UnityHost.RunUntil(() => quest.CurrentPage == Menu_Quest.Page.CONFIRM, 5f), quest.CurrentPage.ToString());
		Assert.Equal(301, quest.SelectedDungeonInfo.quest_id);
		Assert.Contains("quest/speciallist apv=1.0.0", QuestPlay.Requests);
	}

	[Fact]
	public void TheFriendOnTheMapGivesItsGiftAndCanBeUnfollowedAndFollowed()
	{
		Play.Server();
		QuestMap();
		QuestPlay.Tap("MapFriend");
		var friend = QuestPlay.Wait<Menu_MapFriend>();
		Assert.Contains("quest/assignuserwatch order=3", QuestPlay.Requests);
		Assert.Equal(EX2D_GUIController.State.Opened, GUIManager.GetMenu<Menu_FriendDetail>().CurrentState);

		QuestPlay.Tap("ButtonUnfollow", friend);
		QuestPlay.Shown("FRIEND_FOLLOW_DELETE_SUCCESS");
		QuestPlay.Tap("ButtonOK");
		Assert.Contains("friend/unfollow id=3", QuestPlay.Requests);
		QuestPlay.Tap("ButtonFollow", friend);
		QuestPlay.Shown("FRIEND_FOLLOW_SUCCESS");
		QuestPlay.Tap("ButtonOK");
		Assert.Contains("friend/follow id=3", QuestPlay.Requests);
		Assert.False(Play.Field<GameObject>(friend, "m_ButtonFollow").activeSelf);
	}

	[Fact]
	public void AFollowTheServerRefusesKeepsTheFollowButtons()
	{
		Play.Server();
		Play.Answer("friend/unfollow", "{\"error\": [\"" + (int)ErrorCode.ERR_UNKNOWN + "\", \"no\"]}");
		QuestMap();
		QuestPlay.Tap("MapFriend");
		var friend = QuestPlay.Wait<Menu_MapFriend>();
		QuestPlay.Tap("ButtonUnfollow", friend);

		Assert.True(UnityHost.RunUntil(() => Dialog.sInstance != null && Dialog.sInstance.gameObject.activeInHierarchy, 5f));
		Assert.DoesNotContain(QuestPlay.Lines, l => l.Contains("FRIEND_FOLLOW_DELETE_SUCCESS"));
		Assert.True(Play.Field<GameObject>(friend, "m_ButtonUnfollow").activeSelf);
	}

	// The end of the quest's battle (J20) and the shop in it (J21).

	/// <summary>The quest's battle at the turn of its first player, started from the party confirm.</summary>
	static BattleManager QuestBattle()
	{
		Confirm();
		QuestPlay.Tap("ButtonQuestStart");
		Assert.True(UnityHost.RunUntil(() => AtTurn() != null, 40f), QuestPlay.Screen());
		return BattleManager.I;
	}

	/// <summary>The player whose sling waits for the finger, else null.</summary>
	static Player AtTurn()
	{
		var battle = BattleManager.I;
		if (battle == null || battle.State == null || battle.State.CurrentStateNo != BATTLE_STATE.TURN_MAIN) return null;
		var player = battle.CurrentPlayer;
		return player != null && player.State.Current == Logic_Character_State.STATE.ATTACK_HOLD ? player : null;
	}

	/// <summary>A finger pulls the sling of the player at turn 2 units toward the camera and lets go.</summary>
	static void Shoot()
	{
		var at = AtTurn().CacheTrans.position;
		var camera = BattleManager.I.BattleCamera.camera;
		Vector2 from = camera.WorldToScreenPoint(at), to = camera.WorldToScreenPoint(at + Vector3.back * 2f);
		UnityHost.TouchDown(from);
		for (int i = 1; i <= 4; i++)
			UnityHost.TouchMove(Vector2.Lerp(from, to, i / 4f));
		UnityHost.TouchUp();
	}

	/// <summary>Takes all the HP of each character, through its operator as a hit of the battle does.</summary>
	static void StrikeDown(IEnumerable<CharacterBase> characters, DAMAGE_FLAGS flags = 0)
	{
		foreach (var c in characters.ToArray())
			c.Operator.ExecuteOperations(new Operation[] { new PercentDamageOperation { percent = 100f, damage_flags = flags } });
	}

	/// <summary>Taps a button of the battle's menus as a finger would.</summary>
	internal static void PressInBattle(string name)
	{
		QuestPlay.Tap(name);
	}

	/// <summary>Runs until the battle's dialog says text (a message key).</summary>
	internal static void Says(string text)
	{
		var dialog = GUIManager.GetMenu<Menu_ActionDialog>();
		Assert.True(UnityHost.RunUntil(() => dialog.CurrentState == EX2D_GUIController.State.Opened && dialog.ControllerEnabled &&
			Play.Field<TextMesh>(dialog, "descText").text.Replace("\n", "").StartsWith(text), 20f), "no battle dialog says " + text + " (" + Play.Field<TextMesh>(dialog, "descText").text + "); " + QuestPlay.Screen());
	}

	/// <summary>The result parameter the server got, decrypted with the user key the battle's answer gave.</summary>
	static string ResultParam()
	{
		string request = QuestPlay.Requests.Single(r => r.StartsWith("quest/result "));
		string param = request.Substring("quest/result resultParam=".Length).Split(' ')[0];
		return AES.Decrypt(param, (string)JsonMapper.ToObject(QuestPlay.Read("quest/battle"))["uhkey"]);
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
		Shoot();

		var levelUp = GUIManager.GetMenu<Menu_LevelUpDetailDialog>();
		Assert.True(UnityHost.RunUntil(() => levelUp.CurrentState == EX2D_GUIController.State.Opened, 30f), QuestPlay.Screen());
		Assert.StartsWith("clear,", ResultParam());
		Assert.Equal("LEVELUP_DETAILLEVELUP_DETAIL_STAMINALEVELUP_DETAIL_COST", Play.Field<TextMesh>(levelUp, "descText").text);
		int level = 0;
		LocalCacheManager.I.My.get(m => level = m.my.lv, null);
		Assert.Equal(2, level);
		PressInBattle("ForwardButton");
		Assert.Equal("10", Play.Field<TextMesh>(GUIManager.GetMenu<Menu_ResultInGame>(), "moneyNumText").text);
		// The recipe piece the quest brought is revealed, its stone's count going up to 3, before OK comes back.
		var reveal = QuestPlay.Wait<Menu_RecipeDetail>();
		PressInBattle("ButtonClose");
		Assert.Equal("3", Play.Field<TextMesh>(reveal, "m_UpTextInfo").text);
		PressInBattle("ButtonOK");

		Assert.True(BackOnTheMap(), QuestPlay.Screen());
	}

	[Fact]
	public void AWonQuestOffersToFollowThePartnerItWasPlayedWith()
	{
		Play.Server();
		Play.Edit("quest/result", "\"canFollow\": false", "\"canFollow\": true, \"partner\": {\"id\": 3, \"name\": \"Helper\"}");
		QuestBattle();
		StrikeDown(StageObjectUtils.Enemies(StageObjectManager.I.Characters));
		Shoot();
		Assert.True(UnityHost.RunUntil(() => GUIManager.GetMenu<Menu_LevelUpDetailDialog>().CurrentState == EX2D_GUIController.State.Opened, 30f));
		PressInBattle("ForwardButton");
		PressInBattle("ButtonClose");
		PressInBattle("ButtonOK");

		Says("FRIEND_FOLLOW_CONF");
		PressInBattle("ForwardButton");
		Says("FRIEND_FOLLOW_SUCCESS");
		Assert.Contains("friend/follow id=3", QuestPlay.Requests);
		PressInBattle("ForwardButton");
		Assert.True(BackOnTheMap(), QuestPlay.Screen());
	}

	[Fact]
	public void ARetiredQuestSendsAFailedResultAndReturnsToTheMap()
	{
		Play.Server();
		QuestBattle();
		PressInBattle("RetireButton");
		Says("RETIRE_MENU_STR1");
		PressInBattle("ForwardButton");
		Says("RETIRE_MENU_STR2");
		PressInBattle("ForwardButton");

		Assert.True(BackOnTheMap(), QuestPlay.Screen());
		Assert.StartsWith("fail,", ResultParam());
		Assert.Null(SerializeHelper.Deserialize<CheckBattleExistSaveModel>(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA));
	}

	[Fact]
	public void AResultTheServerRefusesIsOfferedAgainAndGivenUpLeavesForTheTitle()
	{
		Play.Server();
		Play.Answer("quest/result", "{\"error\": [\"" + (int)ErrorCode.ERR_UNKNOWN + "\", \"down\"]}");
		QuestBattle();
		PressInBattle("RetireButton");
		PressInBattle("ForwardButton");
		Says("RETIRE_MENU_STR2");
		PressInBattle("ForwardButton");
		Says("NETWORK_ERROR_YESNO");
		PressInBattle("BackButton");
		Says("NETWORK_ERROR_IMAGE");
		PressInBattle("ForwardButton");

		Assert.True(UnityHost.RunUntil(() => QuestPlay.Lines.Any(l => l.EndsWith("scene Splash")), 10f), QuestPlay.Screen());
	}

	/// <summary>The quest's battle lost: the party struck down falls through its death motions, then the turn is ended
	/// as its timeout ends it, and the battle's own states judge the phase lost.</summary>
	static void Lose()
	{
		QuestBattle();
		var players = StageObjectManager.I.Players.ToArray();
		StrikeDown(players, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
		Assert.True(UnityHost.RunUntil(() => players.All(p => p.IsDead && !p.gameObject.activeInHierarchy), 10f), QuestPlay.Screen());
		BattleManager.I.CurrentCharacter.Operator.ExecuteOperations(new CharacterStateOperation(), new FinishTurnOperation());
		Says("CONTINUE_BODY");
	}

	[Fact]
	public void ALostBattleIsContinuedWithGoldAndThePartyRevives()
	{
		Play.Server();
		Play.Answer("user/myext", "{\"myExt\": {\"gold\": 5}}");
		Lose();
		PressInBattle("ForwardButton");

		Assert.True(UnityHost.RunUntil(() => AtTurn() != null, 30f), QuestPlay.Screen());
		Assert.Contains(QuestPlay.Requests, r => r.StartsWith("quest/continue token=1"));
		Assert.All(StageObjectManager.I.Players, p => Assert.False(p.IsDead));
		Assert.Equal(4, BattleManager.I.BattleData.PrevMyExt.myExt.gold);
	}

	[Fact]
	public void WithoutGoldTheContinueOpensTheBattleShopWhoseStoreLeavesItUnpaid()
	{
		Play.Server();
		Play.Edit("gold/purchaseitemlist", "\"gold\": 5", "\"gold\": 0");
		Native.Calls.Clear();
		Lose();
		PressInBattle("ForwardButton");
		Says("CONTINUE_PURCHASE_BODY");
		PressInBattle("ForwardButton");
		var shop = GUIManager.GetMenu<Menu_ShopInGame>();
		Assert.True(UnityHost.RunUntil(() => shop.CurrentState == EX2D_GUIController.State.Opened, 10f), QuestPlay.Screen());
		PressInBattle("BuyButton");

		Assert.True(UnityHost.RunUntil(() => Native.Calls.Contains("RequestPurchase gold100"), 10f), string.Join(", ", Native.Calls));
		Assert.DoesNotContain(QuestPlay.Requests, r => r.StartsWith("quest/continue"));
		PressInBattle("CloseButton");
		Says("CONTINUE_PURCHASE_BODY");
	}
}

/// <summary>Runs the start to the home screen of a returning player against the server stand-in, taps as a finger
/// would (also on the quest map's globe, whose controller is not a panel), and keeps what the server was asked.</summary>
static class QuestPlay
{
	/// <summary>What the start printed (scene loads, panels, dialogs with their text, API answers), still growing.</summary>
	public static List<string> Lines;

	/// <summary>The API requests the server served since Home: "api field=value ...".</summary>
	public static List<string> Requests { get { return Play.Requests(); } }

	/// <summary>Gives the player the three characters of a party (the quest battle's deck).</summary>
	public static void Party()
	{
		var deck = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/quest/battle.json")))["deck"];
		var login = JsonMapper.ToObject(Read("user/login"));
		login["charas"] = deck;
		Play.Answer("user/login", login.ToJson());
		var list = new JsonData();
		list["charas"] = deck;
		Play.Answer("chara/list", list.ToJson());
	}

	/// <summary>Runs the start to the home screen (after Play.Server and the test's own answers).</summary>
	public static void Home()
	{
		Lines = Play.Start("60", "--returning", "--press", "ButtonNo", "--press-start", "--press", "Close", "--until", "Menu_Home");
		Assert.True(Lines.Last().EndsWith("Menu_Home opened"), string.Join("\n", Lines));
		Play.Record();
	}

	public static string Read(string api)
	{
		return File.ReadAllText(Path.Combine(GameServer.DataFolder, api + ".json"));
	}

	/// <summary>Taps the button of that name (or alias), in menu when given, once its controller takes input; then
	/// runs a second of game time.</summary>
	public static void Tap(string name, EX2D_GUIController menu = null)
	{
		EX2D_Button button = null;
		Assert.True(UnityHost.RunUntil(() => (button = Pressable(name, menu)) != null, 10f), name + " cannot be pressed; " + Screen());
		// A user takes a moment to see the button (and a tween to bring it in).
		UnityHost.RunFor(0.5f);
		var camera = button.CallBackClass.GetComponent<EX2D_GUIController>().GUICamera;
		Vector3 p = camera.WorldToScreenPoint(button.transform.position);
		UnityHost.Tap(new Vector2(p.x, p.y));
		UnityHost.RunFor(1f);
	}

	/// <summary>Runs until the menu T has opened.</summary>
	public static T Wait<T>() where T : EX2D_GUIController
	{
		var menu = GUIManager.GetMenu<T>();
		Assert.True(UnityHost.RunUntil(() => menu.CurrentState == EX2D_GUIController.State.Opened, 15f), typeof(T).Name + " did not open; " + Screen());
		return menu;
	}

	/// <summary>Asserts that a dialog opens whose text holds that (the dialog's line breaks left out).</summary>
	public static void Shown(string text)
	{
		Assert.True(UnityHost.RunUntil(() => Lines.Any(l => l.Contains("open  Dialog: ") && l.Replace(" ", "").Contains(text)), 10f),
			"no dialog says " + text + "; " + Screen());
	}

	/// <summary>The open panels and the last lines printed, for a failure's message.</summary>
	public static string Screen()
	{
		var open = GUIManager.I == null ? new string[0] : GUIManager.I.MenuDict.Where(kv => kv.Value.gameObject.activeInHierarchy).Select(kv => kv.Key);
		return "open: " + string.Join(" ", open) + "\n" + string.Join("\n", Lines.Skip(Math.Max(0, Lines.Count - 15)));
	}

	static EX2D_Button Pressable(string name, EX2D_GUIController menu)
	{
		foreach (EX2D_Button b in UnityEngine.Object.FindObjectsOfType(typeof(EX2D_Button))) {
			var c = (b.name == name || b.GetAliasNameOrObjectName() == name) && b.gameObject.activeInHierarchy && b.ButtonEnable &&
				b.collider != null && b.collider.enabled && b.CallBackClass != null ? b.CallBackClass.GetComponent<EX2D_GUIController>() : null;
			// A panel takes taps once it has opened; the globe's controller, which is no panel, while it is enabled.
			if (c != null && c.ControllerEnabled && (menu == null || c == menu) && c.GUICamera != null &&
					(c.CurrentState == EX2D_GUIController.State.Opened || !GUIManager.I.MenuDict.ContainsValue(c)) &&
					(!Singleton<GUIBgManager>.I.IsFading || c.gameObject.layer == Scenes.DialogLayer))
				return b;
		}
		return null;
	}
}
