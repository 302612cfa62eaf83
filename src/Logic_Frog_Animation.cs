/*
 * Drives the frog's Animator through three parameters. Rotate picks a left or right turn,
 * AttackType picks the action clip, and the Attack bool starts or ends it. AttackType 0 is the
 * jump, 1 the bubbles, 2 sleep and 3 the tongue, matching Frog.ATTACK_NUMBERS.
 */
using UnityEngine;

public class Logic_Frog_Animation : CharacterAnimation
{
    /// <summary>
    /// Rotation
    /// </summary>
    public void RotateToward(Vector3 point)
    {
        // Rotate is 1 for a point on the left and 2 otherwise. It is set back to 0 half a second
        // later, so the turn is not triggered again.
        if (Owner.IsPointInLeft(point))
        {
            CacheAnimator.SetInteger(AnimatorHashes.GetHash("Rotate"), 1);
        }
        else
        {
            CacheAnimator.SetInteger(AnimatorHashes.GetHash("Rotate"), 2);
        }

        AIUtil.InvokeAfterSeconds(this, () =>
        {
            CacheAnimator.SetInteger(AnimatorHashes.GetHash("Rotate"), 0);
        }, 0.5f);
    }

    /// <summary>
    /// Jump Attack
    /// </summary>
    public void BeginJumpAttack()
    {
        CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 0);
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
    }

    public void EndJumpAttack()
    {
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
    }

    /// <summary>
    /// Bubble Attack
    /// </summary>
    public void BubbleAttack()
    {
        CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 1);
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);

        // Attack is cleared through InvokeAfterSeconds with no delay. Jump and sleep, by contrast,
        // keep it set until EndJumpAttack or EndSleep is called.
        AIUtil.InvokeAfterSeconds(Owner, () =>
        {
            CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
        }, 0f);
    }

    /// <summary>
    /// Sleep
    /// </summary>
    public void BeginSleep()
    {
        CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 2);
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
    }

    public void EndSleep()
    {
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
    }

    /// <summary>
    /// Warning, tongue attack
    /// </summary>
    public YieldInstruction TongueAttack()
    {
        CacheAnimator.SetInteger(AnimatorHashes.GetHash("AttackType"), 3);
        CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), true);
        // Returns the YieldInstruction from InvokeAfterSeconds. FrogTongueAttackState calls this
        // without waiting on the result.
        return AIUtil.InvokeAfterSeconds(Owner, () =>
        {
            CacheAnimator.SetBool(AnimatorHashes.GetHash("Attack"), false);
        }, 0f);
    }
}
