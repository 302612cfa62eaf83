/*
 * Manages a demon's skill attack as sub-states, each mapped to a coroutine. ENERGY_BALL shoots at
 * the nearest opponent. The rod scatter levels turn the demon and scatter rods from two or three
 * scatterers, collecting lines between each scatter's rods. LIGHTNING raycasts along those lines,
 * damages friendly characters, then destroys the rods. Awake registers transitions from both
 * scatter levels to LIGHTNING, and exhaustion forces EXHAUSTED at any time. Collected lines are
 * drawn as gizmos in play mode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(DarkLightDemon_LightningRodScatter))]
public class State_DarkLightDemon_SkillAttack : State_Character_SubStateManager<State_DarkLightDemon_SkillAttack.SUB_STATE>
{
    public enum SUB_STATE
    {
        NONE,
        ENERGY_BALL,
        ROD_SCATTER_LEVEL1,
        ROD_SCATTER_LEVEL2,
        LIGHTNING,
        EXHAUSTED,
    }

    /// <summary>
    /// One segment between the targets of two rods from the same scatter.
    /// </summary>
    private class LightningLine
    {
        public Vector3 Point1;
        public Vector3 Point2;

        public LightningLine(Vector3 point1, Vector3 point2)
        {
            Point1 = point1;
            Point2 = point2;
        }
    }

    /// <summary>
    /// RodScatter reads _rodScatters by index, so level + 1 must not exceed this count; level 2
    /// uses three scatterers.
    /// </summary>
    private const int MAX_ROD_SCATTERS = 4;
    private const float ROTATION_MIN_ANGLE = 75f;
    private const float ROTATION_MAX_ANGLE = 105f;
    private const int RODS_PER_ONESHOT = 4;
    private const float ROD_RADIUS = 0.5f;
    private const float ROD_MIN_RANGE = 3f;
    private const float ROD_MAX_RANGE = 15f;
    private const float ROD_CENTRAL_ANGLE = 90f;

    /// <summary>
    /// _lines accumulates over every scatter step until Lightning clears it.
    /// </summary>
    private List<DarkLightDemon_LightningRodScatter> _rodScatters = new List<DarkLightDemon_LightningRodScatter>();
    private List<LightningLine> _lines = new List<LightningLine>();

    public DarkLightDemon Owner
    {
        get { return (DarkLightDemon) base.Owner; }
    }

    public DarkLightDemon_EnergyBallShooter EnergyBallShooter { get; private set; }

    protected override SUB_STATE GetDefaultTransition()
    {
        return SUB_STATE.NONE;
    }

    protected override bool TryGetForcedTransition(out SUB_STATE nextState)
    {
        // Checked on each transition, so exhaustion overrides any other sub-state.
        if (Owner.Status.IsExhausted)
        {
            nextState = SUB_STATE.EXHAUSTED;
            return true;
        }

        nextState = SUB_STATE.NONE;
        return false;
    }

    protected override IEnumerator OnSubStateEnter(SUB_STATE subState)
    {
        switch (subState)
        {
            case SUB_STATE.ENERGY_BALL:
                return EnergyBall();
            case SUB_STATE.ROD_SCATTER_LEVEL1:
                return RodScatter(1);
            case SUB_STATE.ROD_SCATTER_LEVEL2:
                return RodScatter(2);
            case SUB_STATE.LIGHTNING:
                return Lightning();
            case SUB_STATE.EXHAUSTED:
                return Exhausted();
            default:
                // NONE and unknown sub-states get an empty enumerator, which completes
                // immediately.
                return Enumerable.Empty<object>().GetEnumerator();
        }
    }

    void Awake()
    {
        EnergyBallShooter = GetComponent<DarkLightDemon_EnergyBallShooter>();

        // Every scatterer gets the same settings: four rods per shot, spread 3 to 15 units away
        // within a 90-degree sector.
        for (int i = 0; i < MAX_ROD_SCATTERS; i++)
        {
            var scatter = gameObject.AddComponent<DarkLightDemon_LightningRodScatter>();
            scatter.ChildrenPerOnShot = RODS_PER_ONESHOT;
            scatter.ChildRadius = ROD_RADIUS;
            scatter.MinRange = ROD_MIN_RANGE;
            scatter.MaxRange = ROD_MAX_RANGE;
            scatter.CentralAngle = ROD_CENTRAL_ANGLE;
            _rodScatters.Add(scatter);
        }

        AddTransition(SUB_STATE.ROD_SCATTER_LEVEL1, SUB_STATE.LIGHTNING);
        AddTransition(SUB_STATE.ROD_SCATTER_LEVEL2, SUB_STATE.LIGHTNING);
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying) return;

        Gizmos.color = Color.blue;
        foreach (LightningLine line in _lines)
        {
            Gizmos.DrawLine(line.Point1, line.Point2);
        }
    }

    IEnumerator EnergyBall()
    {
        // If no opponent is found, the coroutine ends without shooting.
        CharacterBase target = StageObjectUtils.NearestOpponent(Owner);
        if (target)
        {
            yield return EnergyBallShooter.ShootAt(target.CacheTrans.position);
        }
    }

    IEnumerator RodScatter(int level)
    {
        // Level 1 uses two scatterers and level 2 uses three.
        int count = level + 1;
        float angle = Random.value * 360f;
        // Random.Range with integers excludes the upper bound, so this gives 0 or 1, mapped to -1
        // or +1. The whole sequence turns one way: from 10 degrees with sign -1 and a step of 90,
        // the next angle is -80.
        int sign = Random.Range(0, 2) * 2 - 1;

        for (int i = 0; i < count; i++)
        {
            yield return Owner.RotateTo(Quaternion.Euler(0f, angle, 0f), 1f);
            yield return _rodScatters[i].ScatterChildren();

            // Takes every ordered pair of distinct rods, so four rods give 12 lines, and each pair
            // is covered twice.
            _lines.AddRange(
                from a in UnityUtils.Components<Throwable>(_rodScatters[i].Children)
                from b in UnityUtils.Components<Throwable>(_rodScatters[i].Children)
                where a != b
                select new LightningLine(a.CurrentTarget, b.CurrentTarget));

            angle += Random.Range(ROTATION_MIN_ANGLE, ROTATION_MAX_ANGLE) * sign;
        }
    }

    IEnumerator Lightning()
    {
        foreach (LightningLine line in _lines)
        {
            Vector3 origin = line.Point1;
            Vector3 direction = (line.Point2 - line.Point1).normalized;
            float distance = (line.Point2 - line.Point1).magnitude;
            // The ray covers exactly the segment and hits only the StageObject layer. RaycastAll
            // returns every hit, not just the first.
            RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance, 1 << Layers.GetLayer("StageObject"));

            // Only friendly characters take damage. A character crossed by several lines is
            // damaged once per line.
            var hitPlayers = from hit in hits
                             let chara = hit.collider.GetComponent<CharacterBase>()
                             where chara
                             where chara.PlayerType == PLAYER_TYPE.FRIEND
                             select chara;

            foreach (CharacterBase player in hitPlayers)
            {
                player.Status.Damage(Owner, 1, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE);
            }
        }

        // Only scatterers that have rods are cleaned up; _lines is cleared inside the loop, so it
        // is emptied only when at least one scatterer has children.
        var usingScatters = _rodScatters.Where(scatter => scatter.Children.Any());
        foreach (DarkLightDemon_LightningRodScatter scatter in usingScatters)
        {
            _lines.Clear();
            foreach (GameObject child in scatter.Children)
            {
                Destroy(child.gameObject);
            }
            scatter.Children.Clear();
        }

        yield return new WaitForSeconds(1f);
    }

    IEnumerator Exhausted()
    {
        yield return new WaitForSeconds(1f);
    }
}
