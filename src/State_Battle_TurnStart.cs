/*
 * Entering this state runs the current character's turn-change coroutines, then its turn-start
 * hooks and every character's global hooks, and switches to TURN_MAIN once all of that ends.
 * Meanwhile it shows the your-turn prompt to whoever controls an uneaten character, and opens the
 * emote picker for co-op clients watching another player's turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class State_Battle_TurnStart : State_Battle_Base
{
	public State_Battle_TurnStart()
	{
	}

	public override void OnEnter()
	{
		Logging.GetLogger("root.battlemanager.turn-start").LogDebug("TurnStart: {0}", Singleton<BattleManager>.I.TurnNo);

		base.OnEnter();

		// The switch to TURN_MAIN waits for NotifyOfTurnStart to finish rather than happening now.
		var coroutine = StartCoroutine(NotifyOfTurnStart());
		UnityUtils.InvokeAfterCoroutine(this, coroutine, () =>
		{
			Owner.ChangeState(BATTLE_STATE.TURN_MAIN);
		});


		if (Singleton<BattleManager>.I.CurrentCharacter.Status.IsEatenByMonster == false)
		{
			// 自分のターンがスタートする（キャラクターが操作可能になる）瞬間に行う処理
			if (Singleton<DataTransferManager>.I.CoopMode)
			{
				if (Singleton<CoopManager>.I.IsControllablePlayer(Singleton<BattleManager>.I.ActivePlayerId))
				{
					GUIManager.GetMenu<Menu_FaceInGame>().ShowYourTurn(Singleton<BattleManager>.I.CurrentPlayer.Status.IsAvailableSlingSkill());
				}
			}
			else
			{
				if (Singleton<BattleManager>.I.IsUserTurn)
				{
					GUIManager.GetMenu<Menu_FaceInGame>().ShowYourTurn(Singleton<BattleManager>.I.CurrentPlayer.Status.IsAvailableSlingSkill());
				}
			}
		}

		// Opens the emote picker only if its OpenCount is still zero.
		if (Singleton<DataTransferManager>.I.CoopMode
			&& !Singleton<CoopManager>.I.IsControllablePlayer(Singleton<BattleManager>.I.ActivePlayerId)
			&& Singleton<BattleManager>.I.IsUserTurn
			&& GUIManager.GetMenu<Menu_EmoteSelect>().OpenCount == 0)
		{
			GUIManager.GetMenu<Menu_EmoteSelect>().Show();
		}
	}

	void Start()
	{
	}

	private IEnumerator NotifyOfTurnStart()
	{
		// キャラクターからコンポーネントを探して呼び出す
		IEnumerable<ITurnChangeHandler> handlers = Owner.CurrentCharacter.Interfaces<ITurnChangeHandler>();
		// All handler coroutines start at once and are then awaited in order, so they run together
		// and the wait ends with the slowest.
		Coroutine[] coroutines = handlers
			.Select(handler => StartCoroutine(handler.OnTurnStart()))
			.ToArray();
		foreach (Coroutine c in coroutines)
		{
			yield return c;
		}

		if (Owner.CurrentCharacter != null)
		{
			foreach (var handler in Owner.CurrentCharacter.GetComponents(typeof(ITurnStartHandler)))
			{
				(handler as ITurnStartHandler).OnTurnStart();
			}
		}
		// Global hooks run on every character, not only on the one whose turn starts.
		foreach (var character in Singleton<BattleManager>.I.GetCharacters())
		{
			foreach (var handler in character.GetComponents(typeof(IGlobalTurnStartHandler)))
			{
				(handler as IGlobalTurnStartHandler).OnGlobalTurnStart();
			}
		}
	}
}
