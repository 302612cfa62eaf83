/*
 * Passes the chosen facing angle to FrogTongueAttackWarningState, then switches to
 * FROG_TONGUE_ATTACK_WARNING, which reads the angle when it starts.
 */
using UnityEngine;

public class FrogTongueAttackWarningOperation : Operation
{
    public float Rotation;

    public override void Execute(Operator opr)
    {
        var owner = (Frog)((CharacterOperator)opr).Owner;
        var state = owner.GetComponent<FrogTongueAttackWarningState>();
        state.Rotation = Rotation;

        owner.State.Change(Logic_Character_State.STATE.FROG_TONGUE_ATTACK_WARNING);
    }
}
