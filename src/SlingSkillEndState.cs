using UnityEngine;

/// <summary>
/// ソロのスリングスキルが終わった時のプレイヤーの状態。スキルを片付け、待機に戻してターンを終える。
/// </summary>
public class SlingSkillEndState : AllSlingSkillEndState {
	public override void OnEnter()
	{
		base.OnEnter();

		// Like the end of the all-sling skill, every side ends the turn itself.
		if (Singleton<BattleManager>.I.State.CurrentStateNo != BATTLE_STATE.TURN_END) {
			Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.TURN_END);
		}
	}
}
