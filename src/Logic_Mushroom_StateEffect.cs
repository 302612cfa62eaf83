/*
 * Chooses which looping mushroom effects stay on for each state: none while dying, only the idle
 * effect during a skill attack, and idle plus its text effect in every other state.
 */
using System.Collections.Generic;

public class Logic_Mushroom_StateEffect : Logic_Character_StateEffect
{
	public override IEnumerable<string> GetEffectsForState(Logic_Character_State.STATE state)
	{
		// Disable all the effects when the character is dying.
		if (state == Logic_Character_State.STATE.DIE)
		{
			yield break;
		}

		yield return Owner.Effect.Parameter.Mushroom_Idle;

		if (state == Logic_Character_State.STATE.SKILL_ATTACK)
		{
			yield break;
		}

		yield return Owner.Effect.Parameter.Mushroom_Idle_Moji;
	}
}
