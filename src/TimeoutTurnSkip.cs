/*
 * Ends the owner's turn after it idles in attack hold. During TURN_MAIN or
 * MANUAL_EXCHANGE_PLAYERS, while the owner is the current character in ATTACK_HOLD, it shows a
 * countdown while 10 to 1 seconds of a 20-second limit remain, and at zero issues a state
 * operation and a finish-turn operation, once per turn.
 */
using UnityEngine;

public class TimeoutTurnSkip : MonoBehaviour, ITurnMainHandler {
	const float timeout = 20f;
	/// <summary>
	/// The skip fires only while the current turn number exceeds this, so at most once per turn.
	/// </summary>
	int _turnNumberLastSkipped;
	CharacterBase _owner;

	public float TimeRemaining {
		// Example: a turn time of 12.5 leaves 7.5, which the countdown shows.
		get { return timeout - Singleton<BattleManager>.I.TurnTime; }
	}

	public void OnTurnMain() {
	}

	void Awake() {
		_owner = GetComponent<CharacterBase>();
	}

	void Update() {
		if ((Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN || Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS) &&
			Singleton<BattleManager>.I.CurrentCharacter == _owner && _owner.State.Current == Logic_Character_State.STATE.ATTACK_HOLD) {
			if (TimeRemaining >= 1f && TimeRemaining <= 10f) {
				Singleton<CountDownUI>.I.UpdateCountDown(TimeRemaining);
			}
			else if (Singleton<CountDownUI>.I.IsPlaying) {
				Singleton<CountDownUI>.I.Stop();
			}
			if (Singleton<BattleManager>.I.TurnNo > _turnNumberLastSkipped &&
				Singleton<BattleManager>.I.CurrentCharacter == _owner && TimeRemaining <= 0f) {
				_turnNumberLastSkipped = Singleton<BattleManager>.I.TurnNo;

				Singleton<CountDownUI>.I.PlayCountFinishAnim();

				_owner.Operator.ExecuteOperations(
					new CharacterStateOperation(),
					new FinishTurnOperation()
				);
			}
		}
		else {
			// Outside those battle states the countdown stops once the owner, as current
			// character, leaves attack hold.
			if (Singleton<BattleManager>.I.CurrentCharacter == _owner && _owner.State.Current != Logic_Character_State.STATE.ATTACK_HOLD && Singleton<CountDownUI>.I.IsPlaying) {
				Singleton<CountDownUI>.I.Stop();
			}
		}
	}
}
