/*
 * Picks the mushroom's action for a turn, in priority order. If any small mushrooms have a living
 * player within 5 units, it orders the explosion attack on them. Otherwise, with a chance of about
 * one half, it jump-attacks the nearest opponent, or ends the turn if there is none. In the
 * remaining case it orders the scatter attack with a fresh random seed from the owner.
 */
using System.Linq;

using UnityEngine;

public class MushroomAI : MonoBehaviour, ICharacterAI
{
    private Mushroom _owner;

    //
    // Member methods
    //

    public void Play()
    {
        // Computed once here and handed to the explosion state; the scatter component re-checks
        // each mushroom before it explodes.
        var smallMushrooms = _owner.SmallMushroomScatter.GetSmallMushroomsNearPlayer();
        if ( smallMushrooms.Any() )
        {
            _owner.Operator.ExecuteOperations(
                new MushroomExplosionAttackOperation
                {
                    SmallMushrooms = smallMushrooms,
                }
            );
        }
        else if ( Random.value <= 0.5f )
        {
            var target = _owner.NearestOpponent();
            if ( target )
            {
                _owner.Operator.ExecuteOperations(
                    new MushroomJumpAttackOperation
                    {
                        Target = target,
                    }
                );
            }
            else
            {
                // With no opponent, the turn is simply closed.
                _owner.Operator.ExecuteOperations(
                    new CharacterStateOperation(),
                    new FinishTurnOperation()
                );
            }
        }
        else
        {
            _owner.Operator.ExecuteOperations(
                new MushroomScatterAttackOperation()
                {
                    RandomSeed = _owner.GetRandomSeed(),
                }
            );
        }
    }

    private void Awake()
    {
        _owner = GetComponent< Mushroom >();
    }
}
