/*
 * Counts the turns left before the knight resurrects; null means none is pending, and the count is
 * set through the property. At each global turn start the count drops by one if the current
 * character has a different PlayerType. At turn end, once the count is zero or less, Triggered
 * fires and the count is reset to null, so each countdown fires only once. For example, starting
 * from 2, it fires at the end of the second opposing turn.
 */
using UnityEngine;

public class UndeadKnightResurrectionTrigger : MonoBehaviour, IGlobalTurnEndHandler, IGlobalTurnStartHandler {
    private UndeadKnight _owner;
    private int? _remainingTurnsToResurrect = null;

    public event System.EventHandler Triggered;

    public int? RemainingTurnsToResurrect {
        get { return _remainingTurnsToResurrect; }
        set { _remainingTurnsToResurrect = value; }
    }

    public void OnGlobalTurnStart () {
        if (Singleton<BattleManager>.I.CurrentCharacter &&
            Singleton<BattleManager>.I.CurrentCharacter.PlayerType != _owner.PlayerType &&
            _remainingTurnsToResurrect != null) {
            _remainingTurnsToResurrect--;
        }
    }

    public void OnGlobalTurnEnd () {
        if (_remainingTurnsToResurrect != null && _remainingTurnsToResurrect <= 0) {
            Logging.GetLogger("root.undead-knight-resurrection").LogDebug("The undead knight `{0}' resurrected.", _owner);
            OnTriggered(System.EventArgs.Empty);
            _remainingTurnsToResurrect = null;
        }
    }

    protected virtual void OnTriggered (System.EventArgs e) {
        if (Triggered != null) {
            Triggered(this, e);
        }
    }

    private void Awake () {
        _owner = this.GetComponent<UndeadKnight>(true);
    }
}
