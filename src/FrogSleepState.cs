/*
 * Runs the frog's multi-turn sleep and is entered once per sleep turn. The first entry starts a
 * two-turn countdown, raises a shield bubble worth half the frog's max HP with a green ring, plays
 * the sleep animation, then parks the frog in FROG_SLEEP_WAIT. Each later entry ticks the
 * countdown, and the entry that reaches zero removes any bubble, wakes the frog and returns it to
 * WAIT. While the bubble lasts, FrogOperator routes direct damage to DamageToBubble.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using STATE = Logic_Character_State.STATE;

public class FrogSleepState : State<CharacterBase>, ICharacterStatusObserver, IComponentInterface
{
    #region ICharacterStatusObserver implementations

    public void OnCharacterAttacked(CharacterBase attacker, int attackNumber)
    {
        if (!_bubble)
        {
            return;
        }
    }

    public void DamageToBubble(CharacterBase attacker, int damage)
    {
        if (!_bubble)
        {
            return;
        }

        // A lance wielder breaks the bubble in one hit whatever the damage. The full remaining
        // bubble HP is shown as a critical hit, and the countdown is set to 1 so the next sleep
        // turn wakes the frog.
        if (attacker is Player &&
            ((Player)attacker).Parameter.WeaponParam.GetWeaponType() == WeaponParameter.TYPE.LANCE)
        {
            // Weakness
            Owner.UI.EffectUIHelper.ShowWeaknessLabel(Owner);
            Owner.Status.ShowDamageUI(_bubbleHP, critical: true);
            _bubbleHP = 0;
            // immediately, bubble is destroyed
            _remainingTurns = 1;
        }
        else
        {
            Owner.Status.ShowDamageUI(damage, false);
            _bubbleHP -= damage;
        }

        // Example: a bubble at 50 HP taking 70 damage drops to -20, is clamped to 0 and is
        // destroyed. The countdown is left unchanged, so the frog keeps sleeping without a shield.
        if (_bubbleHP <= 0)
        {
            _bubbleHP = 0;
            DestroyBubble();
        }

        // DestroyBubble nulls the ring, so the ring is updated only while the bubble survives.
        if (_bubbleHPRing != null)
        {
            _bubbleHPRing.SetHP((float)_bubbleHP / (float)BubbleMaxHP);
        }
    }

    public void OnCharacterDamage(CharacterBase target, int damage)
    {

    }

    public void OnCharacterDie(CharacterBase target)
    {

    }

    #endregion

    bool _bubble;
    HPRing _bubbleHPRing;
    int _bubbleHP;

    int? _remainingTurns;
    public int? RemainingTurns { get { return _remainingTurns; } }
    public bool Bubble { get { return _bubble; } }
    /// <summary>
    /// Rounded with Mathf.RoundToInt. For example, max HP 101 gives 50.5, which rounds to 50.
    /// </summary>
    public int BubbleMaxHP { get { return Mathf.RoundToInt(Owner.Status.MaxHP * 0.5f); } }

    public Frog Owner { get { return (Frog)base.Owner; } }

    void DestroyBubble()
    {
        if (_bubbleHPRing)
        {
            Destroy(_bubbleHPRing.gameObject);
            _bubbleHPRing = null;
        }

        if (Owner.Effect.SleepingBubbleExists)
        {
            Owner.Effect.EndSleepingBubble();
        }

        _bubble = false;
    }

    IEnumerator PlaySleepAnimation(Action completionHandler)
    {
        try
        {
            Owner.Animation.BeginSleep();
            yield return new WaitForSeconds(1.2f);
        }
        finally
        {
            // The handler is called from finally, so it also runs if the animation step throws.
            completionHandler();
        }
    }

    IEnumerator RecoverAndExit(Logic_Character_State.STATE nextState)
    {
        // The frog heals only while the bubble is intact. On the waking turn DestroyBubble has
        // already cleared the flag, so that turn gives no heal. The amount is the SLEEP entry of
        // AttackPowers, or 0 if that list is shorter.
        if (_bubble)
        {
            // Recover HP by the sleep attack power
            Owner.Status.Recover(Mathf.RoundToInt(Owner.GetStats().AttackPowers.ElementAtOrDefault((int)Frog.ATTACK_NUMBERS.SLEEP)), showNumber: true);
            Owner.Effect.RecoverEffect();
        }

        yield return new WaitForSeconds(1f);

        Owner.State.Change(nextState);
        Owner.Operator.ExecuteOperations(new FinishTurnOperation());
    }

    public override void OnEnter()
    {
        Owner.FreezeRigidbody();
        Owner.StopRigidbody();

        if (_remainingTurns != null)
        {
            // Example: the first entry sets 2. The next entry lowers it to 1 and the frog stays
            // asleep. The entry after that lowers it to 0 and the frog wakes.
            _remainingTurns -= 1;

            if (_remainingTurns <= 0)
            {
                _remainingTurns = null;
                DestroyBubble();
                Owner.Effect.WakeUp();
                // awaken animation
                Owner.Animation.EndSleep();
                // recover and exit
                StartCoroutine(RecoverAndExit(STATE.WAIT));
            }
            else
            {
                // stationary
                StartCoroutine(RecoverAndExit(STATE.FROG_SLEEP_WAIT));
            }
        }
        else
        {
            // initialize remaining turn
            _remainingTurns = 2;
            // start bubble
            _bubble = true;
            _bubbleHPRing = HPRing.Create(parent: Owner.CacheTrans, position: Vector3.zero, scale: 6f, color: Color.green);
            _bubbleHPRing.FitForCollider = false;
            Owner.Effect.BeginSleepingBubble();
            _bubbleHP = BubbleMaxHP;
            _bubbleHPRing.SetHP(1f);

            // play animation
            StartCoroutine(PlaySleepAnimation(() =>
            {
                // stationary
                StartCoroutine(RecoverAndExit(STATE.FROG_SLEEP_WAIT));
            }));
        }
    }
}
