/*
 * Manages the frog's visual effects. It lists the effect names to prepare, plays burst, wake and
 * recovery effects, and owns the single sleeping bubble that FrogSleepState begins and ends.
 * BubbleBurst and WakeUp return a wait as long as the effect's longest duration, so a coroutine
 * can yield until the effect finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logic_Frog_Effect : Logic_Character_Effect
{
    SleepingBubble _sleepingBubble;

    #region Overrides

    protected override IEnumerable<string> UniqueEffects
    {
        get
        {
            yield return Parameter.Frog_Idle_Moji;
            yield return Parameter.Frog_Sleeping_Moji;
            yield return Parameter.Frog_Jump_Moji;
            yield return Parameter.Frog_SleepingBubble;
            yield return Parameter.Frog_Drop;
            yield return Parameter.Frog_Damage;
            // The loop yields Frog_Bomb_Bubble ten times, so this sequence holds 21 entries in
            // all.
            for (int i = 0; i < 10; ++i)
            {
                yield return Parameter.Frog_Bomb_Bubble;
            }
            yield return Parameter.Frog_BubbleBurst;
            yield return Parameter.Frog_SleepingBubbleBurst;
            yield return Parameter.Frog_WakeUp_Moji;
            yield return Parameter.Frog_Recover;
            yield return Parameter.Frog_Die;
        }
    }

    #endregion

    #region One shot effects

    /// <summary>
    /// Bubble is burst
    /// </summary>
    public YieldInstruction BubbleBurst(Vector3 position)
    {
        var effect = ActivateEffect(Parameter.Frog_BubbleBurst, position, autodestruct: true);
        return new WaitForSeconds(effect.GetMaxDuration());
    }

    #endregion

    /// <summary>
    /// Sleeping bubble is exists
    /// </summary>
    public bool SleepingBubbleExists
    {
        get
        {
            // The bool conversion reports a missing bubble as false.
            return (bool)_sleepingBubble;
        }
    }


    /// <summary>
    /// Sleeping bubble
    /// </summary>
    public void BeginSleepingBubble()
    {
        // Only one sleeping bubble is kept; calling Begin while one is active does nothing.
        if (_sleepingBubble)
        {
            return;
        }

        _sleepingBubble = Owner.Effect.ActivateEffect<SleepingBubble>(Parameter.Frog_SleepingBubble);
    }

    /// <summary>
    /// Ends the bubble and plays its burst. FrogSleepState calls this only after checking
    /// SleepingBubbleExists.
    /// </summary>
    public void EndSleepingBubble()
    {
        DeactivateEffect(_sleepingBubble);
        _sleepingBubble = null;

        ActivateEffect(Parameter.Frog_SleepingBubbleBurst, autodestruct: true);
    }

    /// <summary>
    /// Awaken
    /// </summary>
    public YieldInstruction WakeUp()
    {
        var effect = ActivateEffect(Parameter.Frog_WakeUp_Moji, autodestruct: true);
        return new WaitForSeconds(effect.GetMaxDuration());
    }

    // Recover

    public void RecoverEffect()
    {
        ActivateEffectOneShot(Parameter.Frog_Recover);
    }

    // Die

    protected override void DieEffect()
    {
        ActivateEffectOneShot(Parameter.Frog_Die);
    }
}
