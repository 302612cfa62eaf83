/*
 * Picks the dragon's action each turn in Play, by priority: a pending tail attack, then a pending
 * fly-down after a meteor, then a meteor, and otherwise a fireball. Awake subscribes to
 * TailAttackTrigger's event, which arms the tail attack, raises speed priority and records the
 * current speed to restore afterwards. MeteorCounter, when set, counts down every turn, blocks
 * meteors until it reaches zero, and then forces one.
 */
using System;
using System.Linq;
using UnityEngine;

public class DragonAI : MonoBehaviour, ICharacterAI
{
    private Dragon _owner;
    private bool _tailAttackNextTurn;
    private bool _flyingDownNextTurn;
    private int _prevSpeed;
    /// <summary>
    /// Null means no countdown is running. Other code may set it to delay and then force a meteor.
    /// </summary>
    public int? MeteorCounter;

    public TailAttackTrigger TailAttackTrigger
    {
        get { return _owner.ComponentCache.GetComponent<TailAttackTrigger>(true); }
    }

    public void Play()
    {
        if (MeteorCounter.HasValue)
        {
            // The counter is decremented before the meteor check and on every turn, even tail
            // attack or fly-down turns. Starting from 2: the first Play makes it 1 and the meteor
            // is blocked; the next Play makes it 0 and the meteor may be forced.
            MeteorCounter--;
        }
        if (_tailAttackNextTurn)
        {
            _owner.Operator.ExecuteOperations(new DragonTailAttackOperation
            {
                Targets = this.TailAttackTrigger.Targets.ToArray()
            });
            // Gives back the speed captured in TailAttackTriggered when the attack was armed.
            _owner.SpeedCounter.AddSpeed(_prevSpeed);
            _tailAttackNextTurn = false;
        }
        else if (_flyingDownNextTurn)
        {
            _owner.Operator.ExecuteOperations(new DragonFlyingDownOperation());
            _flyingDownNextTurn = false;
        }
        else if (GetMeteorCondition())
        {
            // One seed drives both the grid point generation and the shuffle, and it is also
            // handed to the operation.
            int randomSeed = _owner.GetRandomSeed();
            System.Random random = new System.Random(randomSeed);
            // Shuffles the placeable grid points by random sort keys and takes up to six; fewer
            // are taken if fewer points exist.
            var meteorPositions = Singleton<Stage>.I.GridPointsSpherePlacable(1f, 1f, 1f, random)
                .OrderBy(point => random.Next())
                .Take(6)
                .ToArray();
            _owner.Operator.ExecuteOperations(new DragonMeteorOperation
            {
                RandomSeed = randomSeed,
                MeteorPositions = meteorPositions
            });
            // A meteor turn is followed by a fly-down turn, unless a tail attack was armed in the
            // meantime; the tail attack branch is checked first and delays the fly-down.
            _flyingDownNextTurn = true;
        }
        else
        {
            _owner.Operator.ExecuteOperations(new DragonFireBallOperation
            {
                RandomSeed = _owner.GetRandomSeed(),
            });
        }
    }

    void Awake()
    {
        // Requires a Dragon component on the same GameObject, since TailAttackTrigger is reached
        // through _owner.
        _owner = GetComponent<Dragon>();
        TailAttackTrigger.Triggered += TailAttackTriggered;
    }

    /// <summary>
    /// Meteors are blocked while the counter is 1 or more. They also need at most one live
    /// MiniDragon and at most three live DragonStones. A counter at 0 or below then forces the
    /// meteor and clears the counter; with no counter, a lottery with argument 50 decides.
    /// </summary>
    private bool GetMeteorCondition()
    {
        if (MeteorCounter.HasValue && MeteorCounter >= 1)
        {
            return false;
        }

        var miniDragons = StageObjectManager.I.StageObjects.OfType<MiniDragon>().Alive().ToArray();
        var dragonStones = StageObjectManager.I.StageObjects.OfType<DragonStone>().Alive().ToArray();
        if (miniDragons.Length <= 1 && dragonStones.Length <= 3)
        {
            if (MeteorCounter.HasValue && MeteorCounter <= 0)
            {
                MeteorCounter = null;
                return true;
            }

            return new UnityRandomLottery().TrueOrNot(50);
        }

        return false;
    }

    void TailAttackTriggered(object sender, EventArgs e)
    {
        // Triggers while the dragon is airborne are dropped entirely, not deferred.
        if(_owner.IsFlying) return;

        // Priority 10 is set when the attack is armed; the speed is saved so Play can add it back
        // after the tail attack.
        _owner.SpeedCounter.Priority = 10;
        _tailAttackNextTurn = true;
        _prevSpeed = _owner.SpeedCounter.CurrentSpeed;
    }
}
