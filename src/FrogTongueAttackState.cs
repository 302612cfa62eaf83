/*
 * Carries out the tongue attack that follows a warning turn. It fades out the fan shown during the
 * warning and plays the animation. Half a second later it hits every character inside the fan that
 * passes the active, Alive and Friends filters, dealing direct damage and a percentage poison
 * lasting two turns. After another second it issues a default state change and ends the turn.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class FrogTongueAttackState : State<CharacterBase>
{
    /// <summary>
    /// Poison values passed to ToBePosionStatusOperation with the PERCENT damage type: 14 per
    /// application, lasting two turns.
    /// </summary>
    const float POISON_PERCENT_DAMAGE = 14f;
    const int POISON_TURN_COUNT = 2;

    public Frog Owner { get { return (Frog)base.Owner; } }

    public override void OnEnter()
    {
        base.OnEnter();

        Owner.FreezeRigidbody();

        StartCoroutine(Phase2());
    }

    public override void OnExit()
    {
        Owner.StopRigidbody();
        Owner.UnfreezeRigidbody();

        base.OnExit();
    }

    IEnumerator Phase2()
    {
        if (Owner.FanArea)
        {
            Owner.FanArea.FadeOut(false);
        }

        Owner.Animation.TongueAttack();

        yield return new WaitForSeconds(0.5f);

        if (Owner.FanArea)
        {
            var targets = StageObjectUtils.Friends<CharacterBase>(
                StageObjectUtils.Alive(
                    UnityUtils.GameObjects<StageObjectBase>(
                        AIUtil.StageObjectsIntersectsWith(Owner.FanArea))
                    .Where((go) => go.activeInHierarchy)
                    .Components<CharacterBase>()
                    )).ToArray();
            // ToArray fixes the target list before any damage is dealt, so hits that kill targets
            // do not change the list being looped over.
            foreach (var target in targets)
            {
                // The amount comes from a DRY_RUN call with attack number 3, the TONGUE_ATTACK
                // index. It is then applied through the target's own operator, so overrides such
                // as FrogOperator's bubble routing still take effect.
                var damage = target.Status.Damage(Owner, 3, DAMAGE_FLAGS.DRY_RUN);
                target.Operator.ExecuteOperations(
                    new DirectDamageOperation
                    {
                        Attacker = Owner,
                        Damage = damage,
                        DamageFlags = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE,
                        RandomSeed = Owner.GetRandomSeed(),
                        KnockBackParameter = new KnockBackParameter
                        {
                        },
                    },
                    new ToBePosionStatusOperation
                    {
                        type = (int)POISON_DAMAGE_TYPE.PERCENT,
                        damage = POISON_PERCENT_DAMAGE,
                        turn_count = POISON_TURN_COUNT,
                    });
            }
        }

        yield return new WaitForSeconds(1f);

        Owner.Operator.ExecuteOperations(
            new CharacterStateOperation(),
            new FinishTurnOperation());
    }
}
