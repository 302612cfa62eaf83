/*
 * Picks the frog's action for one turn and issues it through the owner's operator. The order of
 * checks is fixed: a sleep in progress continues; a tongue warning from an earlier turn is
 * followed by the tongue attack; and with no bubbles out, the frog scatters bubbles. Otherwise a
 * lottery chooses among actions, and its weights depend on whether HP is at or below half and
 * whether a nearest opponent exists. _warning is the only state kept between turns, and it links
 * the warning and the attack halves of the tongue move.
 */
using System.Linq;
using UnityEngine;

public class FrogAI : MonoBehaviour, ICharacterAI
{
    Frog _owner;

    /// <summary>
    /// Set when a tongue warning is issued. The next Play that is not taken by an ongoing sleep
    /// clears the flag and orders FROG_TONGUE_ATTACK.
    /// </summary>
    bool _warning = false;

    public void Play()
    {
        var sleepState = UnityUtils.GetComponent<FrogSleepState>(this, true);
        // RemainingTurns is non-null from the first sleep turn until the waking turn clears it.
        // Until then the frog keeps choosing FROG_SLEEP, and FrogSleepState counts the turns down.
        if (sleepState.RemainingTurns != null)
        {
            _owner.Operator.ExecuteOperations(
                new CharacterStateOperation { State = Logic_Character_State.STATE.FROG_SLEEP }
                );
        }
        else if (_warning)
        {
            _warning = false;
            _owner.Operator.ExecuteOperations(
                new CharacterStateOperation { State = Logic_Character_State.STATE.FROG_TONGUE_ATTACK }
                );
        }
        else if (!_owner.BubbleScatter.Children.Any())
        {
            _owner.Operator.ExecuteOperations(
                new FrogBubbleAttackOperation { RandomSeed = _owner.GetRandomSeed() }
                );
        }
        else
        {
            var lottery = new UnityRandomLottery();
            var nearest = StageObjectUtils.NearestOpponent(_owner);

            // Sleep is in the pool only at or below half HP, for example at 40 of 100 HP. Above
            // half HP the frog never chooses to sleep.
            if (_owner.Status.NormalizedHP <= 0.5f)
            {
                // The jump attack needs a target, so it is offered only when NearestOpponent found
                // one.
                if (nearest)
                {
                    switch (lottery.ChooseIndex(50.0, 20.0, 20.0, 10.0))
                    {
                    case 0:
                        _owner.Operator.ExecuteOperations(
                            new CharacterStateOperation { State = Logic_Character_State.STATE.FROG_SLEEP }
                            );
                        break;
                    case 1:
                        _owner.Operator.ExecuteOperations(
                            new FrogJumpAttackOperation { Target = nearest }
                            );
                        break;
                    case 2:
                        _owner.Operator.ExecuteOperations(
                            new FrogBubbleAttackOperation { RandomSeed = _owner.GetRandomSeed() }
                            );
                        break;
                    case 3:
                        // The int overload of Random.Range excludes its upper bound, so the
                        // warning faces a whole-degree angle from 0 to 359.
                        _owner.Operator.ExecuteOperations(
                            new FrogTongueAttackWarningOperation { Rotation = Random.Range(0, 360) }
                            );
                        _warning = true;
                        break;
                    default:
                        break;
                    }
                }
                else
                {
                    switch (lottery.ChooseIndex(50.0, 30.0, 20.0))
                    {
                    case 0:
                        _owner.Operator.ExecuteOperations(
                            new CharacterStateOperation { State = Logic_Character_State.STATE.FROG_SLEEP }
                            );
                        break;
                    case 1:
                        _owner.Operator.ExecuteOperations(
                            new FrogBubbleAttackOperation { RandomSeed = _owner.GetRandomSeed() }
                            );
                        break;
                    case 2:
                        _owner.Operator.ExecuteOperations(
                            new FrogTongueAttackWarningOperation { Rotation = Random.Range(0, 360) }
                            );
                        _warning = true;
                        break;
                    default:
                        break;
                    }
                }
            }
            else
            {
                if (nearest)
                {
                    switch (lottery.ChooseIndex(60.0, 20.0, 20.0))
                    {
                    case 0:
                        _owner.Operator.ExecuteOperations(
                            new FrogJumpAttackOperation { Target = nearest }
                            );
                        break;
                    case 1:
                        _owner.Operator.ExecuteOperations(
                            new FrogBubbleAttackOperation { RandomSeed = _owner.GetRandomSeed() }
                            );
                        break;
                    case 2:
                        _owner.Operator.ExecuteOperations(
                            new FrogTongueAttackWarningOperation { Rotation = Random.Range(0, 360) }
                            );
                        _warning = true;
                        break;
                    default:
                        break;
                    }
                }
                else
                {
                    switch (lottery.ChooseIndex(50.0, 50.0))
                    {
                    case 0:
                        _owner.Operator.ExecuteOperations(
                            new FrogBubbleAttackOperation { RandomSeed = _owner.GetRandomSeed() }
                            );
                        break;
                    case 1:
                        _owner.Operator.ExecuteOperations(
                            new FrogTongueAttackWarningOperation { Rotation = Random.Range(0, 360) }
                            );
                        _warning = true;
                        break;
                    default:
                        break;
                    }
                }
            }
        }
    }

    void Awake()
    {
        _owner = UnityUtils.GetComponent<Frog>(this, true);
    }
}
