using UnityEngine;

/// <summary>
/// ソロのスリングスキルが終わった時のプレイヤーの状態。スキルを片付け、待機に戻してターンを終える。
/// </summary>
public class SlingSkillEndState : State<CharacterBase> {
	public new Player Owner { get { return (Player)base.Owner; } }

	public override void OnEnter()
	{
		SlingSkillBase skill = UnityUtils.GetComponent<SlingSkillBase>(Owner, false);
		if (skill) { skill.Finish(); }

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingWait"), false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingPull"), false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingShot"), false);
		Owner.State.Change(Logic_Character_State.STATE.WAIT);

		// Like the end of the all-sling skill, every side ends the turn itself.
		if (Singleton<BattleManager>.I.State.CurrentStateNo != BATTLE_STATE.TURN_END) {
			Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.TURN_END);
		}
	}
}
