/*
 * Runs one sub-state per skill attack from a small transition table. Entry goes through
 * CheckCoopMode to MainLogic, which starts a coroutine. The coroutine picks the next sub-state,
 * runs OnSubStateEnter for it to completion, remembers it and returns the owner to WAIT. Leaving
 * the state sends FinishTurnOperation. Subclasses register pairs with AddTransition and may
 * override the default or forced choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class State_Character_SubStateManager<TSubState> : State_Monster_SkillAttack
{
    protected State_Character_SubStateManager() { }

    public TSubState LastSubState
    {
        get
        {
            return _lastSubState;
        }
    }

    public override void OnEnter()
    {
        CheckCoopMode();
    }

    public override void MainLogic()
    {
        StartCoroutine(OnEnterImpl());
    }

    public override void OnExit()
    {
        Owner.Operator.ExecuteOperations(new FinishTurnOperation());
    }

    protected void AddTransition(TSubState subState, TSubState nextSubState)
    {
        _transitions[subState] = nextSubState;
    }

    protected virtual TSubState GetDefaultTransition()
    {
        return default(TSubState);
    }

    protected virtual bool TryGetForcedTransition(out TSubState nextState)
    {
        nextState = default(TSubState);
        return false;
    }

    protected virtual IEnumerator OnSubStateEnter(TSubState subState)
    {
        yield break;
    }

    private IEnumerator OnEnterImpl()
    {
        TSubState next;
        var forced = TryGetForcedTransition(out next);
        if (!forced)
        {
            // The null check guards reference-type sub-states. For an enum it always passes, so
            // the first pass looks up the entry for default(TSubState), such as value 0, before
            // falling back to GetDefaultTransition.
            if (_lastSubState != null && _transitions.ContainsKey(_lastSubState))
            {
                next = _transitions[_lastSubState];
            }
            else
            {
                next = GetDefaultTransition();
            }
        }

        yield return StartCoroutine(OnSubStateEnter(next));

        _lastSubState = next;

        Owner.State.Change(Logic_Character_State.STATE.WAIT);
    }
    
    private TSubState _lastSubState;

    private Dictionary<TSubState, TSubState> _transitions = new Dictionary<TSubState, TSubState>();
}
