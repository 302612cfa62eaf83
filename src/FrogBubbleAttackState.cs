/*
 * Runs the bubble attack. Entry freezes the frog and sets the attack step. The next Update starts
 * a coroutine that plays the animation, waits 0.8 seconds and sprinkles bubbles with the seeded
 * scatterer. Once that coroutine finishes, a later Update returns the frog to WAIT and ends the
 * turn.
 */
using System.Collections;
using UnityEngine;
using STATE = Logic_Character_State.STATE;

public class FrogBubbleAttackState : State<CharacterBase>
{
    public int RandomSeed;

    public Frog Owner { get { return (Frog)base.Owner; } }

    enum SUB_STATE { WAIT, ATTACK, FINAL }
    SUB_STATE m_SubState;

    public override void OnEnter()
    {
        base.OnEnter();

        Owner.FreezeRigidbody();
        Owner.StopRigidbody();
        m_SubState = SUB_STATE.ATTACK;
    }

    void Update()
    {
        switch (m_SubState)
        {
        case SUB_STATE.ATTACK:

            StartCoroutine(Attack());
            // Moving to WAIT at once stops later frames from starting the coroutine again.
            m_SubState = SUB_STATE.WAIT;
            break;

        case SUB_STATE.FINAL:

            Owner.State.Change(STATE.WAIT);
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
            m_SubState = SUB_STATE.WAIT;
            break;
        }
    }

    IEnumerator Attack()
    {
        Owner.Animation.BubbleAttack();
        yield return new WaitForSeconds(0.8f);

        Owner.BubbleScatter.RandomSeed = RandomSeed;
        yield return Owner.BubbleScatter.SprinkleChildren();

        m_SubState = SUB_STATE.FINAL;
    }
}
