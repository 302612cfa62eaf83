/*
 * Raises the static ExhaustTriggered event when a global turn ends for any character other than
 * the Golem on the same GameObject. It fires only if that Golem is alive, its animator's Down flag
 * is off and its DestructionLevel is TWO. Awake must run first so _owner is set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Exhaust発生を検知するためのトリガー
/// </summary>
public class GolemExhaustTrigger : MonoBehaviour,
    IGlobalTurnEndHandler,
    IGlobalTurnStartHandler
{
    void Awake()
    {
        this._owner = GetComponent<Golem>();
    }

    public void OnGlobalTurnStart()
    {
        this._triggeredTargets.Remove(BattleManager.I.CurrentCharacter);
    }

    public void OnGlobalTurnEnd()
    {
        if (BattleManager.I.CurrentCharacter == _owner) return;
        if (!_owner.IsDead && !_owner.CacheAnimator.GetBool(AnimatorHashes.GetHash("Down")) && _owner.DestructionLevel == Golem.DESTRUCTION_LEVEL.TWO)
           this.OnTriggered(EventArgs.Empty);
    }

    /// <summary>
    /// Static, so subscribers hear from every trigger instance; the sender argument tells them
    /// which trigger fired.
    /// </summary>
    public static event EventHandler ExhaustTriggered;

    protected virtual void OnTriggered(EventArgs e)
    {
        if (GolemExhaustTrigger.ExhaustTriggered != null)
        {
            GolemExhaustTrigger.ExhaustTriggered(this, e);
        }
    }

    private Golem _owner;
    private HashSet<CharacterBase> _triggeredTargets = new HashSet<CharacterBase>();
}
