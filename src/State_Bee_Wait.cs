/*
 * Bee idle state that freezes the owner's rigidbody on entry.
 */
using UnityEngine;

public class State_Bee_Wait : State<CharacterBase>
{
    public override void OnEnter()
    {
        Owner.FreezeRigidbody();
    }
}
