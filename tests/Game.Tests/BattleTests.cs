using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The first battle (J03 with J19 and J20): a new device goes from the title through the intro text into the tutorial
// battle of the Battle scene, where a finger pulls the sling of each player at turn.
public class BattleTests
{
	/// <summary>The tutorial battle at its first turn, reached from the title as a new device does; the start's finger
	/// pulls the slings when told to.</summary>
	static BattleManager FirstTurn(bool sling = false)
	{
		Play.Server();
		Play.Start(new[] { "60", "--press-start", "--until", "Menu_FirstEvent" }.Concat(sling ? new[] { "--sling" } : new string[0]).ToArray());
		Assert.True(UnityHost.RunUntil(() => Monitor.AtTurn() != null, 30f), "no first turn");
		return BattleManager.I;
	}

	[Fact]
	public void TheTutorialBattleIsPlayedWithTheSlingUntilItsSixthTurnEndsItAndTheStoryGoesOn()
	{
		var battle = FirstTurn(sling: true);
		var first = Monitor.AtTurn();
		var start = first.CacheTrans.position;
		var turns = new List<string>();

		bool ended = UnityHost.RunUntil(() => {
			if (battle.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN && turns.Count < battle.TurnNo - 1)
				turns.Add(battle.CurrentCharacter is Player ? battle.CurrentCharacter.name : battle.CurrentCharacter.GetType().Name);
			return battle.State.CurrentStateNo == BATTLE_STATE.BATTLE_END;
		}, 120f);

		Assert.True(ended, string.Join(", ", turns.ToArray()));
		// The slimes (speed 30 a turn) are faster than the players (25), but the phase start gives the players priority
		// 18 until each has had its turn; the lower id goes first at equal priority and speed.
		Assert.Equal(new[] { "Player#0", "Player#1", "Slime", "Player#0", "Player#1" }, turns);
		var slimes = battle.StageObjectManager.NonPlayers.ToArray();
		Assert.Equal(2, slimes.Length);
		Assert.True(slimes.Sum(s => s.Status.HP) < 2 * 300, "the slimes took no damage");
		Assert.True(battle.achievementParams.MaxDamage > 0 && battle.achievementParams.MaxComboNum >= 1);
		Assert.NotEqual(start, first.CacheTrans.position);
		Assert.Contains(battle.StageObjectManager.Players, p => p.Status.HP < p.Status.MaxHP);	// the slimes' turn
		Assert.True(UnityHost.RunUntil(() => Monitor.Opened("Menu_Talk"), 30f), "no talk after the battle");
		Assert.False(DataTransferManager.I.IsFirstBattle);
	}

	[Fact]
	public void AtTurnEndTheReserveHealsFivePercentAndAPoisonedPlayerTakesItsTickAtItsTurnStart()
	{
		var battle = FirstTurn();
		var second = battle.StageObjectManager.GetPlayer(1);
		var reserve = battle.StageObjectManager.ReservePlayers.Single();
		reserve.Status.HP = 500;
		// A second poison of the same kind lengthens the first and keeps the stronger tick.
		second.Operator.ExecuteOperations(new ToBePosionStatusOperation { type = (int)POISON_DAMAGE_TYPE.ABSOLUTE, damage = 7, turn_count = 2 });
		second.Operator.ExecuteOperations(new ToBePosionStatusOperation { type = (int)POISON_DAMAGE_TYPE.ABSOLUTE, damage = 9, turn_count = 1 });

		Monitor.Pull(Monitor.AtTurn());

		Assert.True(UnityHost.RunUntil(() => Monitor.AtTurn() == second, 30f), "no second turn");
		Assert.Equal(550, reserve.Status.HP);
		Assert.Equal(991, second.Status.HP);
		Assert.Equal(2, second.GetComponent<PoisonStatus>().PoisonTurnCount);
	}
}
