/*
 * Starts quest 2 from the home screen and checks that its battle waits in SUSPEND with the combo
 * help open, and that one tap closes the help, moves the battle on to TURN_MAIN and records the
 * help as seen.
 */
using UnityEngine;
using Xunit;

// The in-battle help (J23): the battle of quests 1 to 4 stops at its setup for the help on what the quest teaches, which
// a tap puts away for good.
public class BattleHelpTests
{
	[Fact]
	public void TheBattleOfQuestTwoShowsTheComboHelpUntilATapThatMarksItSeen()
	{
		Play.Server();
		// Turns the first listed quest's id into 2, so the quest the buttons start is quest 2.
		Play.Edit("quest/normallist", "\"quests\": [{\"id\": 1,", "\"quests\": [{\"id\": 2,");
		Play.Home();
		Play.Press("QuestButton");
		var quest = Play.Wait<Menu_Quest>();
		Play.Press("ButtonDungeon");
		Play.Press("ButtonBalloon");
		Play.Press("ButtonQuest");
		Assert.True(UnityHost.RunUntil(() => quest.CurrentPage == Menu_Quest.Page.CONFIRM, 5f), quest.CurrentPage.ToString());
		Play.Press("ButtonQuestStart");

		var help = GUIManager.GetMenu<Menu_HelpInGame>();
		var window = GUIManager.I.BattleHelpWindow;
		// Waits for the help panel to be open, its image loaded and no talk running, so that the
		// tap below reaches the help.
		Assert.True(UnityHost.RunUntil(() => help.CurrentState == EX2D_GUIController.State.Opened && window.helpImageLoaded && !window.IsTalking, 40f),
			Play.Screen());
		Assert.True(Play.Field<GameObject>(window, "help2").activeInHierarchy && !Play.Field<GameObject>(window, "help1").activeSelf);
		Assert.Equal(BATTLE_STATE.SUSPEND, BattleManager.I.State.CurrentStateNo);

		// Any point of the screen closes the help.
		UnityHost.Tap(new Vector2(10f, 10f));

		Assert.True(UnityHost.RunUntil(() => BattleManager.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN, 20f), Play.Screen());
		Assert.Equal(EX2D_GUIController.State.Closed, help.CurrentState);
		Assert.False(Play.Field<Transform>(window, "dialogRoot").gameObject.activeSelf);
		Assert.True(PlayerPrefs.HasKey(TutorialManager.QuestHelpImg_Combo));
		// After the key is saved, asking for quest 2's help again leaves the tutorial off.
		TutorialManager.I.SetHelp(2);
		Assert.False(TutorialManager.I.TutorialEnabled);
	}
}
