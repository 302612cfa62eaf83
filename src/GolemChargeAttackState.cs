/*
 * Runs the golem's melee hit after a charge. It sets the Attack flag and waits until the animation
 * tagged ATTACK is half done. It then deals damage, plays the sound, returns to WAIT and ends the
 * turn. The target comes from SetAttackTarget before entry and is cleared on exit.
 */
using UnityEngine;

public class GolemChargeAttackState : StateWithSession
{
    CharacterBase _attackTarget;
    
    public Golem Owner { get { return (Golem)base.Owner; } }
    public CharacterBase AttackTarget { get { return _attackTarget; } }
    
    public void SetAttackTarget(CharacterBase attackTarget)
    {
        _attackTarget = attackTarget;
    }
    
    public override void OnEnter()
    {
        // Without a target, the state drops straight back to WAIT and still ends the turn, so the
        // turn does not stall.
        if (!_attackTarget)
        {
            Debug.Log("GolemChargeAttackState has no attack target!", this);
            Owner.State.Change(Logic_Character_State.STATE.WAIT);
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
            return;
        }
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
        var wait = this.WaitUntil(() =>
                {
            var info = Owner.Animation.AnimatorStateInfo;
            return (info.tagHash == AnimatorHashes.GetHash("ATTACK") && info.normalizedTime >= 0.5f);
        });
        InvokeAfterCoroutineWithinSession(wait, () => {
            DealDamage(_attackTarget);
            Owner.Sound.AttackSound();
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
            Owner.State.Change(Logic_Character_State.STATE.WAIT);
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
        });
    }
    
    public override void OnExit()
    {
        // Clearing the target on exit keeps a stale target from being reused on a later entry.
        _attackTarget = null;
    }
    
    void DealDamage(CharacterBase target)
    {
        Owner.Effect.AttackEffect( target.CacheTrans.position );
        // Attack index 0 is ATTACK_NUMBERS.CHARGE; the damage and the hit effect run in a single
        // call on the target's operator.
        var dmgOpr = Owner.CreateDamageOperation(target, Owner.Parameter.GetAttackPower(0), null, 3.0f, 0.8f );
        var hitOpr = Owner.Effect.CreateHitEffectParameter();
        target.Operator.ExecuteOperations(dmgOpr, hitOpr);
    }
}
