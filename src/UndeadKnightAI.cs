/*
 * Chooses the knight's action each time Play is called. A pending resurrection goes first: it
 * switches to the resurrect state and adds back the speed saved when the trigger fired. Otherwise,
 * a knight with no HP or no opponent just finishes its turn. A living knight charges toward a
 * point as far away as its nearest opponent, along the first leg of the path to that opponent.
 */
using UnityEngine;
using System;

public class UndeadKnightAI : MonoBehaviour, ICharacterAI {
    private UndeadKnight _owner;
    private bool _ressurect;
    private int _prevSpeed;

    public void Play () {
        if (_ressurect) {
            _owner.Operator.ExecuteOperations(new CharacterStateOperation {
                State = global::Logic_Character_State.STATE.UNDEAD_KNIGHT_RESURRECT
            });
            // Restores the speed saved when the trigger fired, then clears the flag so this branch
            // runs only once per trigger.
            _owner.SpeedCounter.AddSpeed(_prevSpeed);
            _prevSpeed = 0;
            _ressurect = false;
        } else if (_owner.Status.HP <= 0) {
            _owner.Operator.ExecuteOperations(new CharacterStateOperation(),
                                              new FinishTurnOperation());
        } else {
            var opponent = _owner.NearestOpponent();
            if (opponent == null) {
                _owner.Operator.ExecuteOperations(new CharacterStateOperation(),
                                                  new FinishTurnOperation());
                return;
            }
            var targetPos = GetTargetPos();
            _owner.Operator.ExecuteOperations(new UndeadKnightChargeOperation {
                TargetPoint = targetPos
            });
        }
    }

    private void Awake () {
        _owner = this.GetComponent<UndeadKnight>(true);
        _owner.ResurrectionTrigger.Triggered += ResurrectionTriggered;
    }

    private void ResurrectionTriggered (object sender, EventArgs e) {
        // Sets a priority of 15, clears Immobile, and stores the current speed so Play can add it
        // back.
        _owner.SpeedCounter.Priority = 15;
        _owner.SpeedCounter.Immobile = false;
        _ressurect = true;
        _prevSpeed = _owner.SpeedCounter.CurrentSpeed;
    }

    private Vector3 GetTargetPos () {
        var opponent = _owner.NearestOpponent();
        var points = _owner.FindPath(opponent);
        // Needs a path of at least two points. For example, with the opponent 6 units away and the
        // first leg along +x, the target is 6 units along +x from the knight.
        return _owner.CacheTrans.position + (points[1] - points[0]).normalized * (opponent.CacheTrans.position - _owner.CacheTrans.position).magnitude;
    }
}
