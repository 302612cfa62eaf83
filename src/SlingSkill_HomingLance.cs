/*
 * A continuous skill that fires four homing lances per shot toward the nearest enemy in front of
 * the user. Shoot picks the target point once, and LaunchLance spawns each lance from a managed
 * effect with a random spread and wires its hit and self-destroy callbacks. shoot_num counts
 * lances in flight, and DontFinishSlingSkill keeps the skill open until each lance has hit or
 * destroyed itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class SlingSkill_HomingLance : SlingSkillBase
{
    readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/arcaneMissileBase";

    int shoot_num;

	public override SKILL_LAUNCH_TYPE LaunchType { get { return SKILL_LAUNCH_TYPE.CONTINUOUS; } }
	public override SKILL_EFFECT_TYPE EffectType { get { return SKILL_EFFECT_TYPE.DAMAGE; } }
    public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }

    public override bool DontFinishSlingSkill { get { return shoot_num > 0; } }

    public override ICurve Curve { get { return null; } }
    public override bool ShowEndPoint { get { return false; } }

    int lance_num = 4;

    protected override void LoadEffect()
    {
        Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 20);
    }

    public override void Pull() { }

    float CalcDot(Vector3 target_pos, Vector3 own_pos, Vector3 own_dir)
    {
        return Vector3.Dot((target_pos - own_pos).normalized, own_dir);
    }

    public override void Shoot(ICurve curve, int? randomSeed)
    {
        Sounds.I.PlayBattleSE(Sounds.I.SEParameter.Skill_3Way);
        const float ANGLE = 15.0f;

        // 自分の向いている方向から近いenemy
        List<CharacterBase> targets = StageObjectManager.I.Characters.Where(c => c.IsEnemy && !c.IsDead && CalcDot(c.CacheTrans.position, User.CacheTrans.position, User.CacheTrans.forward) > Mathf.Cos(Mathf.Deg2Rad * ANGLE)).ToList();

        // Candidates are living enemies whose direction lies within 15 degrees of the user's
        // forward, meaning a dot product above cos 15° ≈ 0.966. Sorting by squared distance puts
        // the nearest candidate first.
        targets.Sort((x, y) => (int)(Vector3.SqrMagnitude(x.CacheTrans.position - User.CacheTrans.position) - Vector3.SqrMagnitude(y.CacheTrans.position - User.CacheTrans.position)));

        CharacterBase targetChara = null;

        if (0 < targets.Count)
        {
            targetChara = targets.First();
        }

		for(int i = 0; i < lance_num; i++){

            // Without a target, the lances aim 10000 units straight ahead. With a target, they aim
            // at its ground position raised to half its MaxBound height. Every lance in a shot
            // shares this point.
            var target_pos = User.CacheTrans.position + User.CacheTrans.forward * 10000;

            if (targetChara != null)
            {
                target_pos = new Vector3(targetChara.CacheTrans.position.x, targetChara.MaxBound.y * 0.5f, targetChara.CacheTrans.position.z);
            }

			LaunchLance(target_pos);
		}
    }

	void LaunchLance(Vector3 pos)
	{
		// The power is taken at launch and captured by the hit callback.
		var attackPower = Mathf.RoundToInt(GetAttackPower());
		var effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH, User.CacheTrans.position, User.CacheTrans.rotation);
		var bullet = effect.GetComponent<HomingBullet>();
		// Only effects that carry a HomingBullet component are counted and launched.
		if (bullet != null) {
			++shoot_num;

			const float ANGLE = 30.0f;

			// Adds a random spread to the user's rotation: pitch between -15 and 0 degrees about
			// the lance's right axis, and yaw between -30 and 30 degrees about its up axis.
			bullet.CachedTransform.localRotation = bullet.CachedTransform.localRotation
				* Quaternion.AngleAxis(UnityEngine.Random.Range(-ANGLE*0.5f, 0.0f), bullet.CachedTransform.right)
				* Quaternion.AngleAxis(UnityEngine.Random.Range(-ANGLE, ANGLE), bullet.CachedTransform.up);

			bullet.CachedTransform.position = User.CacheTrans.position;
			// Lances start at the user's position but at height 1.5.
			bullet.CachedTransform.SetY(1.5f);
			bullet.target = pos;
			// Both the hit callback and the self-destroy callback release the count and destroy
			// the effect through the manager.
			bullet.OnCollidedEvent = (hit_obj) =>
			{
                --shoot_num;

                var hitEnemy = hit_obj.GetComponent<StageObjectBase>();
                Operation damage = CreateSkillDamageOperation(hitEnemy, attackPower);
                hitEnemy.Operator.ExecuteOperations(damage);
                Singleton<EffectManager>.I.DestroyEffect(effect);
            };
			bullet.OnSelfDestroy = () =>
			{
				--shoot_num;
				Singleton<EffectManager>.I.DestroyEffect(effect);
			};
			bullet.Launch();
		}
	}

    void OnDestroy()
    {
        if (Singleton<EffectManager>.I != null)
        {
            Singleton<EffectManager>.I.UnloadEffect(EFFECT_PATH, false);
        }
    }
}
