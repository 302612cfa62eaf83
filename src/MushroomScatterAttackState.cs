/*
 * Runs the small-mushroom scatter attack as one coroutine. It freezes the body, plays a swing
 * effect, and starts the attack animation and anger effect. After 0.2 seconds it plays the sound
 * and waits for the scatter component to sprinkle its children. It then ends the animation and
 * anger and finishes the turn. IsSmallMushroomAttacking is true for that span and is what
 * Mushroom.IsSmallMushroomAttacking reports.
 */
using System.Collections;

using UnityEngine;

public class MushroomScatterAttackState : State< CharacterBase >
{
    public Mushroom Owner
    {
        get { return ( Mushroom )base.Owner; }
    }

    public Mushroom_SmallMushroomScatter SmallMushroomScatter { get; private set; }

    public bool IsSmallMushroomAttacking { get; private set; }

    //
    // Implementation of State
    //

    public override void OnEnter()
    {
        StartCoroutine( Phase1() );
    }

    //
    // Implementation of MonoBehaviour
    //

    private void Awake()
    {
        SmallMushroomScatter = GetComponent< Mushroom_SmallMushroomScatter >();
    }

    //
    // Member methods
    //

    private IEnumerator Phase1()
    {
        Owner.FreezeRigidbody();
        Owner.Effect.ActivateEffect(
            Owner.Effect.Parameter.Mushroom_Swing,
            Owner.CacheTrans.position,
            false
        );
        IsSmallMushroomAttacking = true;

        Owner.Animation.BeginSmallMushroomAttack();
        Owner.Effect.BeginAnger();

        yield return new WaitForSeconds( 0.2f );
        Owner.Sound.SmallMushroomAttackSound();
        // Yielding the sprinkle's instruction makes the steps below wait until the sprinkle
        // finishes.
        yield return SmallMushroomScatter.SprinkleChildren();

        Owner.Effect.EndAnger();
        Owner.Animation.EndSmallMushroomAttack();
        IsSmallMushroomAttacking = false;

        // Returning to the default state and finishing the turn in one call ends the mushroom's
        // action.
        Owner.Operator.ExecuteOperations(
            new CharacterStateOperation(),
            new FinishTurnOperation()
        );
    }

    private void OnExplosionHit( CharacterBase target  )
    {
        var damage = target.Status.Damage(
            Owner,
            1,                          // (´・ω・`)
            DAMAGE_FLAGS.DRY_RUN        // ダメージは適用しない
        );
        var damageOpr =
            target.CreateDirectDamageOperation(
                target,
                damage,
                0.0f,
                0.0f,
                DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
            );

        target.Operator.ExecuteOperations(
            damageOpr
        );
    }
}
