/*
 * Chooses the golem's action each turn. Awake finds the owning Golem and subscribes to the static
 * exhaust event. Once this golem's own trigger fires, the next two calls to Play knock it down and
 * then stand it up with its parts restored. Otherwise, Play carries out a pending smash or chooses
 * between a charge toward the nearest opponent and starting a smash.
 */
using System;
using UnityEngine;

public class GolemAI : MonoBehaviour, ICharacterAI
{
    Golem _owner;
    bool _exausted;
    
    public GolemExhaustTrigger Trigger { get { return _owner.ComponentCache.GetComponent<GolemExhaustTrigger>(true); } }
    
    void Awake()
    {
        _owner = UnityUtils.GetComponent<Golem>(this, true);
        // The event is static, so the handler is removed in OnDestroy; otherwise the event would
        // keep calling this component after it is gone.
        GolemExhaustTrigger.ExhaustTriggered += GolemExhaustTriggered;
    }
    
    void OnDestroy()
    {
        GolemExhaustTrigger.ExhaustTriggered -= GolemExhaustTriggered;
    }
    
    void GolemExhaustTriggered(object sender, EventArgs e)
    {
        // The event is shared by all triggers; only this golem's own trigger counts.
        if( !ReferenceEquals(sender, Trigger) ) return;
        _owner.SpeedCounter.Priority = 10;
        _exausted = true;
    }
    
    public void Play()
    {
        // Exhausted turns alternate on the Down flag. The first turn sets Down, cancels the smash
        // and ends after 2 seconds. The next turn clears Down, restores the parts, ends exhaustion
        // and finishes after 3 seconds.
        if( _exausted ){
            if( _owner.CacheAnimator.GetBool( AnimatorHashes.GetHash("Down") ) ){
                _owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Down"), false);
                _exausted = false;
                _owner.SetDestructionLevel(Golem.DESTRUCTION_LEVEL.ZERO);
                _owner.Operator.ExecuteOperations( new CharacterStateOperation());
                UnityUtils.InvokeAfterSeconds(this, 3f, () =>
                {
                    _owner.Operator.ExecuteOperations(new FinishTurnOperation());
                });
            }else{
                _owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("SmashStart"), false);
                _owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Down"), true);
                _owner.AbortStoneAttack();
                _owner.Operator.ExecuteOperations( new CharacterStateOperation());
                UnityUtils.InvokeAfterSeconds(this, 2f, () =>
                {
                    _owner.Operator.ExecuteOperations( new FinishTurnOperation() );
                });
            }
            return;
        }

        // A smash started on the previous turn is carried out now.
        if (_owner.State.Current == Logic_Character_State.STATE.GOLEM_SMASH_WAIT) {
            _owner.Operator.ExecuteOperations(new CharacterStateOperation() {
                State = Logic_Character_State.STATE.GOLEM_SMASH_ATTACK
            });
        } else {
            var lottery = new UnityRandomLottery();
            // The lottery picks between a charge, in this branch, and starting a smash, in the
            // else branch.
            if (lottery.TrueOrNot(70)) {
                var targetChara = StageObjectUtils.NearestOpponent( _owner );
                if( targetChara == null ){
                    _owner.Operator.ExecuteOperations( new CharacterStateOperation() , new FinishTurnOperation());
                    return;
                }
                // The charge goes only to the second point of the path, so the path must hold at
                // least two points.
                var path = StageObjectUtils.FindPath( _owner , targetChara );
                var move = new GolemChargeMoveOperation()
                {
                    TargetPoint = path[ 1 ]
                };
                _owner.Operator.ExecuteOperations(move);
            } else {
                _owner.Operator.ExecuteOperations(new CharacterStateOperation() {
                    State = Logic_Character_State.STATE.GOLEM_SMASH_START
                });
            }
        }
    }
}
