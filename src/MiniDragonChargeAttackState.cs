/*
 * Performs the charge hit against a target set beforehand through SetAttackTarget. Without a
 * target it logs, returns to WAIT and ends the turn. Otherwise it sets Attack and, once the
 * ATTACK-tagged animation is half played, damages the target with the first attack power plus a
 * hit effect, then returns to WAIT and ends the turn.
 */
using UnityEngine;

public class MiniDragonChargeAttackState : State<CharacterBase>
{
	private CharacterBase _attackTarget;

	public new MiniDragon Owner
	{
		get { return (MiniDragon)base.Owner; }
	}

	public CharacterBase AttackTarget
	{
		get { return _attackTarget; }
	}

	public void SetAttackTarget(CharacterBase attackTarget)
	{
		_attackTarget = attackTarget;
	}

	public override void OnEnter()
	{
		// The bool cast uses Unity's object test, so a destroyed target also counts as missing.
		if (!(bool)_attackTarget)
		{
			Debug.Log("MiniDragonAttackState has no attack target!", this);
			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());

			return;
		}

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

		var wait = UnityUtils.WaitUntil(this, () => {
			var state = Owner.Animation.AnimatorStateInfo;
			return state.tagHash == AnimatorHashes.GetHash("ATTACK") && state.normalizedTime >= 0.5f;
		});
		AIUtil.InvokeAfterCoroutine(this, () => {
			DealDamage(_attackTarget);
			Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
			Owner.State.Change(Logic_Character_State.STATE.WAIT);
			Owner.Operator.ExecuteOperations(new FinishTurnOperation());
		}, wait);
	}

	public override void OnExit()
	{
		// Clearing the target on exit means a later entry without SetAttackTarget takes the
		// no-target path.
		_attackTarget = null;
	}

	private void DealDamage(CharacterBase target)
	{
		var atk = Owner.Parameter.AttackPowers[0];
		// The 3 and 0.8 sit in the positions where the tail attack passes its knockback speed and
		// duration; no damage flags are passed.
		var dmgOpe = Owner.CreateDamageOperation(target, atk, null, 3, 0.8f);
		var hitEffectOpe = Owner.Effect.CreateHitEffectParameter();
		target.Operator.ExecuteOperations(new Operation[] { dmgOpe, hitEffectOpe });
	}
}
