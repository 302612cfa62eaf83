/*
 * Runs the small-mushroom explosion attack. OnEnter starts Phase2, which adds the small mushrooms
 * to the camera targets and waits for the scatter component to explode them one by one. It then
 * pauses a second and ends the turn. Each explosion hit becomes a damage operation on the struck
 * character. SmallMushrooms is set by the operation before entry and cleared on exit.
 */
using System.Collections;

using UnityEngine;

public class MushroomExplosionAttackState : State< CharacterBase >
{
    public SmallMushroom[] SmallMushrooms;

    public Mushroom Owner
    {
        get { return ( Mushroom )base.Owner; }
    }

    public Mushroom_SmallMushroomScatter SmallMushroomScatter { get; private set; }

    //
    // Implementation of State
    //

    public override void OnEnter()
    {
        base.OnEnter();
        
        if ( SmallMushrooms == null ||
                SmallMushrooms.Length <= 0 )
        {
            Owner.Operator.ExecuteOperations(
                new CharacterStateOperation(),
                new FinishTurnOperation()
            );
        }

        StartCoroutine( Phase2() );
    }

    public override void OnExit()
    {
        // Clearing drops references to small mushrooms destroyed during the attack.
        SmallMushrooms = null;

        base.OnExit();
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

    private IEnumerator Phase2()
    {
        // カメラのターゲットに小茸を加える
        Owner.CameraController.UpdateCameraTargets( SmallMushrooms );

        yield return SmallMushroomScatter.ExplodeSmallMushrooms(
            SmallMushrooms,
            OnExplosionHit );

        // 小茸の爆発による攻撃が完了するまで１秒たっぷり待つ。
        yield return new WaitForSeconds( 1.0f );

        Owner.Operator.ExecuteOperations(
            new CharacterStateOperation(),
            new FinishTurnOperation()
        );
    }

    private void OnExplosionHit( CharacterBase target )
    {
        // Damage is computed as a dry run, so nothing is applied here. The amount then goes into a
        // direct damage operation, run by the target's own operator, that carries the flag to
        // enter its damage state.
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
