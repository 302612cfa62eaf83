/*
 * A continuous skill that throws sticky bombs along a bounce curve; the bombs stick to what they
 * hit and explode only when Finish runs. Pull spawns a bomb on the user's hand, Update rebuilds
 * the aiming curve from that bomb on every frame, and Shoot hands the bomb to an iTween that moves
 * it until it sticks or fails. Bombs that have been shot wait in _bombsWaitingDetonation. Finish
 * detonates each stuck bomb, misfires the rest, and gives each target damage in proportion to the
 * number of bombs stuck to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SlingSkill_Hammer : SlingSkillBase
{
    const float THROWING_TIME = 2.0f;
    const float MAX_HEIGHT = 1.5f;
    const float MAX_RANGE = 10.0f;            // ボールの最大射程
    const int BOUNCE_COUNT = 4;               // 跳躍数
    const float BOUNCINESS = 0.25f;           // バウンドでの減衰量
    const float BOMB_RADIUS = 0.25f;          // ボムの半径
    const float RANDOM_ERROR = 1.0f;          // ランダムにずれ幅
    const float MAX_ROTATION_SPEED = 720f;    // ボムの最大回転数 (度/秒)

    // Fields

    BounceCurve _currentCurve;
    /// <summary>
    /// The bomb held in the hand. It is null between a shot or cancel and the next Pull.
    /// </summary>
    StickyBomb _currentBomb;

    /// <summary>
    /// Bombs that have already been shot, kept here until Finish detonates or misfires them.
    /// </summary>
    List<StickyBomb> _bombsWaitingDetonation = new List<StickyBomb>();
    /// <summary>
    /// Sticking effects, added when a bomb first sticks and deactivated in Finish.
    /// </summary>
    List<EffectBase> _stickingEffects = new List<EffectBase>();

    // Main

    public override SKILL_LAUNCH_TYPE LaunchType { get { return SKILL_LAUNCH_TYPE.CONTINUOUS; } }
    public override SKILL_EFFECT_TYPE EffectType { get { return SKILL_EFFECT_TYPE.DAMAGE; } }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }

    StickyBomb CurrentBomb
    {
        get
        {
            return _currentBomb;
        }

        set
        {
            _currentBomb = value;
        }
    }

    public override ICurve Curve { get { return _currentCurve; } }
    public override bool DontFinishSlingSkill { get { return false; } }

    public override void Pull()
    {
        // Only one bomb is held at a time. A new bomb grows from scale zero to one over 0.3 s
        // while following the hand, raised by the bomb radius.
        if (CurrentBomb)
            return;

        CurrentBomb = (StickyBomb)Instantiate(Resources.Load("Effects/bullet/new_bullet/bullet_02", typeof(StickyBomb)));
        CurrentBomb.CachedTransform.localScale = Vector3.zero;
        CurrentBomb.CachedChaser.Position = Vector3.up * BOMB_RADIUS;
        CurrentBomb.CachedChaser.Rotation = Vector3.zero;
        CurrentBomb.CachedChaser.ChangeTarget(User.PrimaryHand);
        iTween.ScaleTo(CurrentBomb.gameObject, Vector3.one, 0.3f);
    }

    public override void Shoot(ICurve curve, int? randomSeed)
    {
        if (!CurrentBomb)
            return;

        BounceCurve bounceCurve = (BounceCurve)curve;

        StickyBomb bomb = CurrentBomb;
        // Clearing the held bomb lets the next Pull create a new one and stops Update from
        // rebuilding the curve from this bomb.
        CurrentBomb = null;

        _bombsWaitingDetonation.Add(bomb);

        System.Random rng = new System.Random(randomSeed.HasValue ? randomSeed.Value : (int)System.DateTime.Now.Ticks);

        // The jitter is half of RANDOM_ERROR, so the landing point moves at most 0.5 units
        // horizontally.
        bounceCurve.Point2 += Vector3Utils.ProjectOnPlane(AIUtil.onUnitSphere(rng), Vector3.up) * 0.5f * RANDOM_ERROR;

        bomb.CachedChaser.ChangeTarget(null);
        bomb.Forward = (bounceCurve.Point2 - bounceCurve.Point1).normalized;
        // The spin axis is perpendicular to both the world up direction and the throw direction.
        bomb.RotationAxis = Vector3.Cross(Vector3.up, bomb.Forward);

        EffectBase stickingEffect = null;
		var args = new Hashtable();
        args["name"] = "shoot";
		args["from"] = 0.0f;
		args["to"] = 1.0f;
		args["time"] = THROWING_TIME;
		args["onupdate"] = (Action<float>)((t) =>
        {
            if (bomb.HasSticked)
            {
                // めり込んだ時
                if (!stickingEffect)
                {
                    // Only the first update after sticking creates the effect and stops the tween,
                    // so the bomb's position is no longer driven along the curve.
                    stickingEffect = User.Effect.SticklyBombSticking();
                    stickingEffect.GetComponent<Chaser>().ChangeTarget(bomb.CachedTransform);
                    iTween.StopByName(bomb.gameObject, "shoot");
                    _stickingEffects.Add(stickingEffect);
                }
            }
            else if (bomb.HasFailed)
            {
                iTween.StopByName(bomb.gameObject, "shoot");
                // The misfire effect and the destruction of the bomb happen 1 s after the failure
                // is seen.
                AIUtil.InvokeAfterSeconds(this, () =>
                {
                    User.Effect.StickyBombMisfire(bomb.CachedTransform.position);
                    Destroy(bomb.gameObject);
                }, 1.0f);
            }
            else
            {
                bomb.CachedTransform.position = bounceCurve.Evaluate(t);

                const float MAX_ROTATION_SPEED = 240f;

                // Spin slows in steps as t rises: t = 0 gives 4, clamped to 3, so 720 deg/s; t =
                // 0.6 gives 1, so 240 deg/s; above t = 0.75 the step is 0. The local 240 is the
                // step size here, not the class-level 720.
                int i = (int)((1.0f - t) * BOUNCE_COUNT);
                i = Mathf.Min(i, BOUNCE_COUNT - 1);
                bomb.RotationSpeed = i * MAX_ROTATION_SPEED;                
            }
        });
		args["easetype"] = iTween.EaseType.linear;
		args["oncomplete"] = (Action)(() =>
        {
            // A bomb that is still not stuck when the 2 s tween completes misfires and is
            // destroyed here.
            if (!bomb.HasSticked)
            {
                User.Effect.StickyBombMisfire(bomb.CachedTransform.position);
                Destroy(bomb.gameObject);
            }
        });
		iTween.ValueTo(bomb.gameObject, args);
    }

    /// <summary>
    /// Shrinks the held bomb to zero over 0.3 s and then destroys it. Bombs that have already been
    /// shot are left for Finish.
    /// </summary>
    public override void Cancel()
    {
        if (CurrentBomb)
        {
            StickyBomb bomb = CurrentBomb;
            CurrentBomb = null;

			var args = new Hashtable();
			args["scale"] = Vector3.zero;
			args["time"] = 0.3f;
			args["oncomplete"] = (Action)(() =>
			{
				Destroy(bomb.gameObject);
			});
			iTween.ScaleTo(bomb.gameObject, args);
        }
    }

    public override void Finish()
    {
        // Hits are counted per target so that each enemy receives a single operation. For example,
        // two bombs stuck to one enemy with attack power 50.4 give RoundToInt(100.8) = 101 damage.
        Dictionary<StageObjectBase, int> hitCountMap = new Dictionary<StageObjectBase, int>();

        foreach (StickyBomb bomb in _bombsWaitingDetonation.Existing())
        {
            if (bomb.HasSticked)
            {
                if (hitCountMap.ContainsKey(bomb.StickingTarget))
                {
                    hitCountMap[bomb.StickingTarget]++;
                }
                else
                {
                    hitCountMap[bomb.StickingTarget] = 1;
                }
                User.Effect.StickyBombExplosion(bomb.CachedTransform.position);
                Destroy(bomb.gameObject);
            }
            else
            {
                User.Effect.StickyBombMisfire(bomb.CachedTransform.position);
                Destroy(bomb.gameObject);
            }
        }
        // Emptied so that a later Finish does not handle these bombs again.
        _bombsWaitingDetonation.Clear();

        foreach (var item in hitCountMap)
        {
            var hitEnemy = item.Key;
            int count = item.Value;
            int attackPower = Mathf.RoundToInt(GetAttackPower() * count);
            Operation damage = CreateSkillDamageOperation(hitEnemy, attackPower);
            hitEnemy.Operator.ExecuteOperations(damage);
        }

        foreach (var effect in _stickingEffects)
            User.Effect.DeactivateEffect(effect);
        _stickingEffects.Clear();
    }

    void Update()
    {
        if (CurrentBomb)
        {
            // The curve starts at the held bomb. It ends MAX_RANGE × sling power ahead of the
            // firing point, for example 5 units at Power 0.5, with its height set to the bomb
            // radius.
            Vector3 start = CurrentBomb.transform.position;
            Vector3 end = User.WeaponControl.BulletFiringPoint + User.CacheTrans.forward * MAX_RANGE * User.Sling.Power;
            end.y = BOMB_RADIUS;
            _currentCurve = new BounceCurve(start, end,  MAX_HEIGHT * User.Sling.Power, 5, BOUNCINESS);
        }
    }
}
