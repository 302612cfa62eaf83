/*
 * Generic wait state. On entry it stops and freezes the owner's rigidbody and clears a player's
 * pending input. On exit it unfreezes only characters that can be knocked back, then plays Idle.
 */
using UnityEngine;

[StationaryState]
public class State_Character_Wait : State<CharacterBase>
{
    public override void OnEnter()
    {
        base.OnEnter();

        Owner.StopRigidbody();
        Owner.FreezeRigidbody();

        var player = Owner as Player;
        if (player != null)
        {
            var input = player.GetComponent<Logic_Player_Input>();
            if (input != null)
            {
                input.ClearInput();
            }
        }
    }

    public override void OnExit()
    {
        if (Owner.CanKnockBack)
        {
            Owner.UnfreezeRigidbody();
        }

        Owner.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
    }
}
