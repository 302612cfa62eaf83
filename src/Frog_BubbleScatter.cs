/*
 * Spawns the frog's bubbles for the ChildSprinkler base, which Awake tunes for child radius, grid,
 * randomness, range and count per shot. Each child gets a bubble type from a lottery and one of
 * the three body holes. It is placed at that hole and aimed along the hole's outward direction.
 */
using System;
using UnityEngine;

public class Frog_BubbleScatter : ChildSprinkler
{
    public const float BombPercent = 0f;
    public const float PoisonPercent = 20f;
    /// <summary>
    /// Owner
    /// </summary>
    public Frog Owner { get; private set; }

    protected override GameObject SpawnChild()
    {
        // The seed advances before each child, so a given starting seed always gives the same
        // sequence. With no seed set, null + 1 stays null and the clock's ticks seed the
        // generator.
        var randomSeed = RandomSeed = RandomSeed + 1;
        var random = new System.Random(randomSeed ?? (int)DateTime.Now.Ticks);
        var lottery = new SystemRandomLottery(random);

        // Index 0 gives BOMB, 1 gives POISON and -1 gives BUMPER. BOMB is also the starting value
        // for any other index.
        var index = lottery.ChooseIndex(BombPercent, PoisonPercent);
        var type = BUBBLE_TYPE.BOMB;
        switch (index)
        {
        case 0:
            type = BUBBLE_TYPE.BOMB;
            break;
        case 1:
            type = BUBBLE_TYPE.POISON;
            break;
        case -1:
            type = BUBBLE_TYPE.BUMPER;
            break;
        }

        var holeType = (FROG_BUBBLE_HOLE_TYPE)random.Next(3);
        var position = Owner.GetHolePosition(holeType);

        var bubble = Bubble.Create(Owner, type, position);
        bubble.Throwable.Up = Owner.GetHoleDirection(holeType);
        return bubble.gameObject;
    }

    void Awake()
    {
        Owner = this.GetComponent<Frog>();

        ChildRadius = 0.6f;
        GridSize = 2f;
        Randomness = 1f;

        MaxRange = 8;
        ChildrenPerOneShot = 8;
    }
}
