/*
 * Runs one undead knight attack along the same path as the slime's attack. OnEnter raises the
 * Attack animator flag and ends the turn once an ATTACK-tagged state is half played, and OnExit
 * applies the damage. Unlike the slime, it plays a shared player cut sound, shows AttackEffect at
 * the target and sends only a damage operation. The target is set through the public AttackTarget
 * property and cleared on every exit.
 */
using UnityEngine;

/// <summary>
/// UndeadKnight攻撃
/// </summary>
public class UndeadKnightAttackState : StateWithSession
{
	public UndeadKnight Owner { get { return (UndeadKnight)base.Owner; } }
    
    /// <summary>
    /// 攻撃対象
    /// </summary>
    private CharacterBase _attackTarget;
    public CharacterBase AttackTarget
    {
        get { return _attackTarget; }
        set { _attackTarget = value; }
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // With no target the turn ends immediately, and OnExit still plays the cut sound.
        if(_attackTarget == null)
        {
            Debug.Log("UndeadKnightAttackState has no attack target!", this);

            // 次のステートへ
            Owner.Operator.ExecuteOperations(
                new Operation[]{
                    new CharacterStateOperation(),
                    new FinishTurnOperation()
                }
            );
            return;
        }

        // 攻撃アニメへ移行
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

        // 攻撃が始まるまで待機
        InvokeAfterCoroutineWithinSession(
            UnityUtils.WaitUntil(this, () =>
            {
                var stateInfo = Owner.Animation.AnimatorStateInfo;

                return (stateInfo.tagHash == AnimatorHashes.GetHash("ATTACK")) &&
                       (stateInfo.normalizedTime >= 0.5f);
            }),
            () =>
            {
                // 終了を報告
                Owner.Operator.ExecuteOperations(
                    new Operation[]{
                        new CharacterStateOperation(),
                        new FinishTurnOperation()
                    }
                );

            });
    }

    /// <summary>
    /// Deals damage and plays effects at the target's position when a target is set.
    /// </summary>
    public override void OnExit()
    {
        // ダメージを与える
        if (_attackTarget != null)
        {
            DealDamage(_attackTarget);
        }

        // 音と攻撃終了
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);
        
        // The target's position is read here, before _attackTarget is cleared below; the sound
        // above plays even without a target.
        if (_attackTarget != null)
        {
            Owner.Effect.AttackEffect(_attackTarget.CacheTrans.position);
        }
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
        
        // ターゲットを削除
        _attackTarget = null;

        base.OnExit();
    }

    /// <summary>
    /// ダメージを与える
    /// </summary>
    private void DealDamage(CharacterBase target)
    {
        // Attack power index 0 is read directly. Only a damage operation is sent, so the hit
        // visuals come from AttackEffect.
        var damageOpe = Owner.CreateDamageOperation(target, Owner.Parameter.GetAttackPower(0),null,3,0.8f);

        target.Operator.ExecuteOperations(
            new Operation[]{
                damageOpe,
            }
        );
    }
}
