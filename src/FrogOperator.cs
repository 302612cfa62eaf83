/*
 * While FrogSleepState reports a bubble, direct damage goes to the bubble. Every other operation,
 * and any damage once no bubble is up, goes to the base operator.
 */
using UnityEngine;

public class FrogOperator : CharacterOperator
{
    Frog _owner;

    FrogSleepState sleep_state;

    FrogSleepState SleepState
    {
        get
        {
            if (sleep_state == null)
            {
                sleep_state = GetComponent<FrogSleepState>();
            }
            return sleep_state;
        }
    }

    private bool isSleeping()
    {
        if (_owner == null)
        {
            _owner = GetComponent<Frog>();
        }
        // Bubble stays true from the start of sleep until the bubble's HP reaches zero or the frog
        // wakes.
        return _owner.GetComponent<FrogSleepState>().Bubble;
    }

    protected override bool ExecuteOperation(Operation operation)
    {
        if (operation is DirectDamageOperation &&
            isSleeping())
        {
            var state = (DirectDamageOperation)operation;
            SleepState.DamageToBubble(state.Attacker, state.Damage);
            // The base operator is skipped, so the frog itself takes none of this damage.
            return true;
        }
        return base.ExecuteOperation(operation);
    }
}
