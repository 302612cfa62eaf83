/*
 * Closes out a turn. It heals living reserve players by 5 percent, resets the lower UI start
 * button and may clear a combo count. It also runs the turn-end notifications and switches to
 * TURN_SETUP once they finish. NotifyOfTurnEnd runs the current character's coroutine handlers,
 * then its plain turn-end handlers, then the global turn-end handlers on every character.
 */
using System.Collections;
using System.Linq;

/// <summary>
/// ターンが終わったステート
/// </summary>
public class State_Battle_TurnEnd : State_Battle_Base
{
	public State_Battle_TurnEnd()
	{
	}

	public override void OnEnter()
	{
		Logging.GetLogger("root.battlemanager.turn-end").LogDebug("TurnEnd: {0}", BattleManager.I.TurnNo);

		base.OnEnter();

        // リザーブパーティーの回復
        foreach (Player player in StageObjectUtils.Alive(StageObjectManager.I.ReservePlayers))
        {
            // HP is measured before and after the recovery, so the label shows the change actually
            // applied.
            int prevHP = player.Status.HP;
            player.Status.PercentRecover(5.0f, false);
            int diffHP = player.Status.HP - prevHP;

            GUIManager.GetMenu<Menu_FaceInGame>().ShowReserveRecoverEffectLabel(player, diffHP);
        }

        //ターンエンドの通知を行い、ステートを変更する
		var coroutine = StartCoroutine(NotifyOfTurnEnd());
		// The state change waits on the coroutine, so every handler finishes before TURN_SETUP.
		this.InvokeAfterCoroutine(coroutine, () => {

			Owner.ChangeState(BATTLE_STATE.TURN_SETUP);
        });

        if (AllSlingUI.I.LowerUI.Mode == AllSlingLowerUIMode.StartButton)
        {
            AllSlingUI.I.LowerUI.StartButton.Finish(() =>
            {
                AllSlingUI.I.LowerUI.ResetUI();
            });
        }

        // コンボカウントのクリア
        Player currentPlayer = BattleManager.I.CurrentPlayer;
        // If the current player attacked this turn, the first other living non-reserve player has
        // its combo count cleared. If no such player exists, nothing is cleared.
        if (currentPlayer && (currentPlayer.TurnNumberLastAttacked == BattleManager.I.TurnNo))
        {
            Player nextPlayer = StageObjectUtils.Alive<Player>(StageObjectManager.I.NonReservePlayers).Where(player => player != currentPlayer).FirstOrDefault();
            if (nextPlayer)
            {
                nextPlayer.ComboCounter.ClearComboCount();
            }
        }
    }

    void Start()
    {
    }

	IEnumerator NotifyOfTurnEnd()
	{
        // With no current character, none of the handlers run, including the global ones.
        if (Owner.CurrentCharacter == null)
        {
            yield break;
        }
		var handlers = Owner.CurrentCharacter.Interfaces<ITurnChangeHandler>();
		// All handler coroutines start at once and are then awaited in order, so they run together
		// and the loop ends when the last one finishes.
		var coroutines = handlers.Select(handler => StartCoroutine(handler.OnTurnEnd())).ToArray();

		foreach(var c in coroutines)
		{
			yield return c;
		}

        foreach (ITurnEndHandler handler in Owner.CurrentCharacter.GetComponents(typeof(ITurnEndHandler)))
        {
            handler.OnTurnEnd();
        }

        //プレイヤーに対してのターンエンド処理を行なう(バフ処理等)
        foreach (CharacterBase character in Singleton<BattleManager>.I.GetCharacters(GetCharactersPlayerType.Any, GetCharactersTeamType.Any, GetCharactersLifeState.Any))
        {
            foreach (IGlobalTurnEndHandler handler in character.GetComponents(typeof(IGlobalTurnEndHandler)))
            {
                handler.OnGlobalTurnEnd();
            }
        }
    }
}
