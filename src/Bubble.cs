/*
 * Spawns a bubble for a Frog owner and runs it until it bursts. Create loads one of three prefabs
 * by type, sets HP to 1 and registers the bubble with the stage object manager. Bomb and poison
 * bubbles also get an effect that follows them, and a bomb bubble gets a red circle of radius 2
 * that stays hidden until the throw ends. Awake hooks the sibling BubbleThrowable so that a
 * finished throw grows the bubble, enables its collider and shows the circle. Start gives
 * non-bumper types a random lifetime, and Kill bursts the bubble and poisons the attacker for
 * poison bubbles. Update keeps the inner sphere turned toward the battle camera.
 */
using UnityEngine;
using System;
using System.Collections;

public class Bubble : StageGimmickBase
{
    /// <summary>
    /// The explicit cast throws InvalidCastException if the base Owner is some other CharacterBase
    /// type; Create only passes a Frog.
    /// </summary>
    public Frog Owner { get { return (Frog)base.Owner; } }
    public const string PREFAB_PATH = "Prefabs/Battle/Other/Bubble";
    public const string BOMB_PREFAB_PATH = "Prefabs/Battle/Other/Bubble_Bomb";
    public const string POISON_PREFAB_PATH = "Prefabs/Battle/Other/Bubble_Poison";
    
    /// <summary>
    /// Create overwrites this after Init runs, so the type still holds this default while Init
    /// executes; Init only reads ShowHPRing, which is false here.
    /// </summary>
    public BUBBLE_TYPE BubbleType = BUBBLE_TYPE.BUMPER;

    /// <summary>
    /// Lifetime range in seconds for non-bumper bubbles, picked in Start.
    /// </summary>
    private const float NON_BUMBER_MIN_LIFETIME = 1f;
    private const float NON_BUMBER_MAX_LIFETIME = 3f;

    /// <summary>
    /// Radius of the red circle drawn under a bomb bubble.
    /// </summary>
    private const float BOMB_RANGE = 2f;
    /// <summary>
    /// Poison applied in Kill: percent-type damage of 14 lasting 2 turns.
    /// </summary>
    private const float POISON_PERCENT_DAMAGE = 14f;
    private const int POISON_TURN_COUNT = 2;

    /// <summary>
    /// Set by Kill so that later calls return at once, for example the timed Kill(null) after the
    /// bubble was already popped by a hit.
    /// </summary>
    private bool _killed = false;
    private Transform _sphere;
    private EffectBase _bombEffect;
    private CircleArea _circleArea;

    protected override bool ShowHPRing { get { return false; } }
    protected override bool ShowDamageNumber { get { return false; } }
    public override bool CanKnockBack { get { return true; } }
    protected override bool IsDestroyable { get { return true; } }

    public BubbleThrowable Throwable { get; private set; }

    public bool IsBumper { get { return BubbleType.IsBumper(); } }
    public CircleArea CircleArea { get { return _circleArea; } }

    /// <summary>
    /// BUMPER and any other unlisted type use the plain prefab.
    /// </summary>
    private static string GetPrefabPath(BUBBLE_TYPE bubbleType) {
        switch (bubbleType) {
            case BUBBLE_TYPE.POISON:
                return POISON_PREFAB_PATH;
            case BUBBLE_TYPE.BOMB:
                return BOMB_PREFAB_PATH;
            default:
                return PREFAB_PATH;
        }
    }

    public static Bubble Create(Frog owner, BUBBLE_TYPE bubbleType, Vector3 position)
    {
        GameObject prefab = (GameObject)Resources.Load(GetPrefabPath(bubbleType), typeof(GameObject));
        GameObject go     = (GameObject)GameObject.Instantiate(prefab);

        Bubble bubble      = go.GetComponent<Bubble>();

        bubble.Init(owner);
        bubble.BubbleType  = bubbleType;

        // With 1 HP, any hit whose computed damage is at least 1 pops the bubble; each assignment
        // raises the HP change events.
        bubble.MaxHP       = 1;
        bubble.HP          = 1;
        bubble.transform.position = position;
        // Starts at 0.67 scale; the ThrowingCompleted handler in Awake grows it to full size.
        bubble.transform.localScale = Vector3.one*0.67f;

        StageObjectManager.I.AddStageObject(bubble);

        if( bubbleType == BUBBLE_TYPE.BOMB)
        {
            // The effect chases the bubble's transform so it moves with it, and Kill deactivates
            // it.
            bubble._bombEffect = owner.Effect.ActivateEffect( owner.Effect.Parameter.Frog_Bomb_Bubble, false);
            bubble._bombEffect.GetComponent<Chaser>().ChangeTarget( bubble.CacheTrans );

            bubble._circleArea = CircleArea.Create();
            bubble._circleArea.transform.parent = bubble.transform;
            // Lifted 0.01 above the bubble; Update then pins its world height to 0.01.
            bubble._circleArea.transform.localPosition = Vector3.up * 0.01f;
            bubble._circleArea.Radius = BOMB_RANGE;
            bubble._circleArea.Color  = new Color(1f, 0f, 0f, 0.5f);
            bubble._circleArea.ShowingTweenDuration  = 0.5f;
            bubble._circleArea.FadeTweenDuration  = 0.5f;
            
            // Stays hidden until the throw completes and Awake's handler calls Show.
            bubble._circleArea.Hide();
        }
        else if( bubbleType == BUBBLE_TYPE.POISON)
        {
            bubble._bombEffect = owner.Effect.ActivateEffect( owner.Effect.Parameter.Frog_Poison_Bubble, false);
            bubble._bombEffect.GetComponent<Chaser>().ChangeTarget(bubble.CacheTrans);
        }

        // Called again with true after Init already called InitOperator(false).
        bubble.InitOperator(true);

        return bubble;
    }

    public override void OnStageGimmickCollisionEnter(CharacterBase attacker, CharacterCollisionInfo info)
    {
        // Only bumper types pass the collision to the base handler, which in StageGimmickBase
        // returns immediately.
        if(!IsBumper) return;
        
        base.OnStageGimmickCollisionEnter(attacker, info);
    }

    private void Awake() {
        // _sphere is the child named "Transform"; Start, Update and Kill all depend on finding it.
        _sphere = transform.Find("Transform");
        Throwable = GetComponent<BubbleThrowable>();
        // When the throw ends, the bubble tweens from 0.67 to scale 1 over 1.5 seconds and its
        // collider is enabled. CircleArea is null, and so skipped, for every type except bomb.
        Throwable.ThrowingCompleted += (sender, e) => {
            iTween.ScaleTo(gameObject, new Hashtable() {
                { "scale", Vector3.one },
                { "time", 1.5f },
                { "easetype", iTween.EaseType.easeOutElastic },
            });
            collider.enabled = true;
            if (CircleArea)
            {
                CircleArea.Show(false);
            }
        };
    }

    public override void Kill( CharacterBase attacker )
    {
        // Guards against the effect burst and poison running more than once.
        if (_killed) return;
		StageObjectUtils.Remove(this);

        Owner.Effect.BubbleBurst( _sphere.position );
        
        if (_bombEffect)
        {
            Owner.Effect.DeactivateEffect(_bombEffect);
        }

        _killed = true;

        //Poison!
        if (BubbleType == BUBBLE_TYPE.POISON && attacker != null)
        {
            attacker.Operator.ExecuteOperations( new Operation[]
              { new ToBePosionStatusOperation {
                    type       = (byte)POISON_DAMAGE_TYPE.PERCENT,
                    damage     = POISON_PERCENT_DAMAGE,
                    turn_count = POISON_TURN_COUNT
                  }
              }
            );
        }
    }

    private void Start()
    {
        if (!IsBumper)
        {
            // Non-bumpers get a random inner sphere size between 0.6 and 0.8.
            _sphere.Find("Sphere").localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 0.8f);

            float lifetime = UnityEngine.Random.Range(NON_BUMBER_MIN_LIFETIME, NON_BUMBER_MAX_LIFETIME);
            // The timer is scheduled through the Owner, and Kill(null) means no attacker receives
            // poison.
            AIUtil.InvokeAfterSeconds(Owner, () => Kill(null), lifetime);
        }
    }

    private void Update()
    {
        // Direction from the bubble to the camera. The sphere looks along it and is then turned 90
        // degrees about the up axis.
        Vector3 toTarget = (Singleton<BattleManager>.I.BattleCamera.transform.position - CacheTrans.position).normalized;
        _sphere.rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.LookRotation(toTarget);

        if (CircleArea)
        {
            // Keeps the circle at world height 0.01 whatever the bubble's height, for example
            // while it is in flight.
            CircleArea.transform.position = CircleArea.transform.position.YReplacedBy(0.01f);
        }
    }
}
