/*
 * Spawns, finds and explodes the mushroom's small mushrooms, building on the base sprinkler with
 * settings fixed in Awake. SpawnChild creates each small mushroom at a spawn-point child, with HP
 * and defense from the mushroom's parameter. GetSmallMushroomsNearPlayer lets the AI find existing
 * children that have a living, active player within 5 units. ExplodeSmallMushrooms explodes
 * qualifying children one at a time, removing each from Children, the stage object manager and the
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class Mushroom_SmallMushroomScatter : ChildSprinkler
{
    //
    // const SMALL_MUSHROOM_SPAWN_POINT_NAME
    //
    private const string SMALL_MUSHROOM_SPAWN_POINT_NAME = "SmallMushroomSpawnPoint";

    //
    // Member vars
    //

    private Transform _spawnPointTrans;

    public Mushroom Owner { get; private set; }

    //
    // Member methods
    //

    public SmallMushroom[] GetSmallMushroomsNearPlayer()
    {
        const float RADIUS = 5.0f;

        // For each existing child with a SmallMushroom component, a 5-unit sphere around it is
        // tested against stage objects. The Player components on active objects it touches are
        // filtered to living ones, and the mushroom is kept if any remain.
        return UnityUtils.Components< SmallMushroom >( UnityUtils.Existing( Children ) )
            .Select( smallMushroom => new
            {
                smallMushroom = smallMushroom,
                sphere = new Sphere( smallMushroom.CacheTrans.position, RADIUS ),
            } )
            .Where( a => StageObjectUtils.Alive(
                             UnityUtils.Components< Player >(
                                 UnityUtils.GameObjects( StageObjectUtils.StageObjectsIntersectsWith( a.sphere ) )
                                     .Where( go => go.activeInHierarchy ) ) )
                             .Any() )
            .Select( a => a.smallMushroom )
            .ToArray();
    }

    public YieldInstruction ExplodeSmallMushrooms(
        SmallMushroom[] smallMushrooms,
        System.Action< CharacterBase > onExplosionHit )
    {
        return StartCoroutine( _ExplodeSmallMushrooms(
           smallMushrooms,
           onExplosionHit ) );
    }

    private IEnumerator _ExplodeSmallMushrooms(
        SmallMushroom[] smallMushrooms,
        System.Action< CharacterBase > onExplosionHit )
    {
        // The same radius as in GetSmallMushroomsNearPlayer, so both checks agree.
        const float RADIUS = 5.0f;

        // 爆発前に「プレイヤーの近くにある」かどうかを判定する。
        // 「プレイヤーの近くにある」小茸だけを爆発させる。
        foreach ( var smallMushroom in smallMushrooms )
        {
            // The check is repeated when each mushroom's turn comes, after earlier explosions have
            // finished, so a player killed or moved by an earlier blast no longer counts;
            // mushrooms that fail are left in place.
            var sphere = new Sphere( smallMushroom.CacheTrans.position, RADIUS );
            if ( StageObjectUtils.Alive(
                     UnityUtils.Components< Player >(
                         UnityUtils.GameObjects( StageObjectUtils.StageObjectsIntersectsWith( sphere ) )
                             .Where( go => go.activeInHierarchy ) ) )
                     .Any() )
            {
                // Waits for this explosion to finish before testing the next mushroom.
                yield return smallMushroom.Explode( onExplosionHit );

                // Removing the mushroom from Children and the stage object manager before
                // destroying it keeps later searches from returning it.
                Children.Remove( smallMushroom.gameObject );
                StageObjectManager.I.RemoveStageObject( smallMushroom );
                Destroy( smallMushroom.gameObject );
            }
        }
    }

    //
    // Implementation of ChildSprinkler
    //

    protected override GameObject SpawnChild()
    {
        var pos = _spawnPointTrans.position;
        var hp = Owner.Parameter.SmallMushroomHP;
        var defense = Owner.Parameter.SmallMushroomDefense;
        return SmallMushroom.Create( Owner, hp, defense, pos ).gameObject;
    }

    //
    // Implementation of MonoBehaviour
    //

    private void Awake()
    {
        Owner = GetComponent< Mushroom >();
        // transform.Find with a plain name looks only at direct children and returns null if none
        // matches; SpawnChild reads this transform's position.
        _spawnPointTrans = transform.Find( SMALL_MUSHROOM_SPAWN_POINT_NAME );
        // These sprinkle settings apply to every shot the base sprinkler makes.
        GridSize = 3.0f;
        ChildRadius = 0.8f;
        Randomness = 1.0f;
        ChildrenPerOneShot = 8; // 小茸８個
        MaxRange = 12.0f;
    }
}
