/*
 * Runs one slime attack. OnEnter starts the attack animation and, once the animator is in a state
 * tagged ATTACK and at least halfway through it, reports the turn finished. OnExit then deals the
 * damage, plays the attack sound and resets the animation flag. The target arrives through
 * SetAttackTarget and is cleared on every exit.
 */
using UnityEngine;

/// <summary>
/// スライム攻撃
/// </summary>
public class SlimeAttackState : StateWithSession
{
	public Slime Owner { get { return (Slime)base.Owner; } }
    
    /// <summary>
    /// 攻撃対象
    /// </summary>
    private CharacterBase _attackTarget;
    public CharacterBase AttackTarget { get { return _attackTarget; } }

    /// <summary>
    /// 攻撃対象をセットする
    /// </summary>
    /// <param name="attackTarget"></param>
    public void SetAttackTarget(CharacterBase attackTarget)
    {
        _attackTarget = attackTarget;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Without a target the turn ends at once; OnExit still plays the sound but deals no
        // damage.
        if(_attackTarget == null)
        {
            Debug.Log("SlimeAttackState has no attack target!", this);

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

                // A normalizedTime of 0.5 means half of the first loop of the tagged animator
                // state has played.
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

    public override void OnExit()
    {
        // ダメージを与える
        if(_attackTarget != null)
        {
            // Damage is applied when the state is left, not when the animation reaches its halfway
            // point.
            DealDamage(_attackTarget);
        }

        // 音と攻撃終了
        Owner.Sound.AttackSE();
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
        // Attack power is read for the CHARGE attack number. The hit effect is queued after the
        // damage on the target's own operator.
        var damageOpe = Owner.CreateDamageOperation(target, Owner.Parameter.GetAttackPower(Slime.ATTACK_NUMBERS.CHARGE), null,3,0.8f);
        var hitOpe = Owner.Effect.CreateHitEffectParameter();

        target.Operator.ExecuteOperations(
            new Operation[]{
                damageOpe,
                hitOpe,
            }
        );

		// Poison variants also poison the target, with the values below, in a separate batch after
		// the damage.
		if(Owner.Parameter.CharaType == CHARA_TYPE.POISON_SLIME || Owner.Parameter.CharaType == CHARA_TYPE.KING_POISON_SLIME)
		{
			target.Operator.ExecuteOperations(
				new Operation[]{
				new ToBePosionStatusOperation()
				{
					type       = 1,
					damage     = 7f,
					turn_count = 2
				},
				}
			);
		}
    }
}
