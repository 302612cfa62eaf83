/*
 * Holds the frog still between sleep turns by stopping and freezing its rigidbody.
 */
using UnityEngine;

[StationaryState]
public class FrogSleepWaitState : State<CharacterBase>
{
    public override void OnEnter()
    {
        base.OnEnter();

        Owner.StopRigidbody();
        Owner.FreezeRigidbody();
    }
}
