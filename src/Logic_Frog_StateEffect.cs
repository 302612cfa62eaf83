using System.Collections.Generic;
using UnityEngine;
using STATE = Logic_Character_State.STATE;

public class Logic_Frog_StateEffect : Logic_Character_StateEffect
{
    /// <summary>
    /// Shows the sleeping label in FROG_SLEEP_WAIT and the idle label in NONE or WAIT; other states show
    /// none.
    /// </summary>
    public override IEnumerable<string> GetEffectsForState(STATE state)
    {
        if (state == STATE.FROG_SLEEP_WAIT)
        {
            yield return Owner.Effect.Parameter.Frog_Sleeping_Moji;
        }
        else if (state == STATE.NONE || state == STATE.WAIT)
        {
            yield return Owner.Effect.Parameter.Frog_Idle_Moji;
        }
    }
}
