/*
 * On entry, finishes any SlingSkillBase component on the owning player, clears the SlingWait,
 * SlingPull and SlingShot animator flags, then switches the owner's state machine to WAIT.
 */
using UnityEngine;

public class AllSlingSkillEndState : State<CharacterBase> {
	public new Player Owner { get { return (Player)base.Owner; } }

	public override void OnEnter()
	{
		SlingSkillBase skill = UnityUtils.GetComponent<SlingSkillBase>(Owner, false);
		if (skill) { skill.Finish(); }

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingWait"), false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingPull"), false);
		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SlingShot"), false);
		Owner.State.Change(Logic_Character_State.STATE.WAIT);
	}
}
