/*
 * Extends the blade skill so that a ground hit also spawns a lightning cross beam that keeps
 * damaging whatever touches it. Shoot raises shoot_num before the blade logic runs, and the beam's
 * finish callback lowers it. While shoot_num is above zero, the sling skill stays open and pulling
 * is refused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlingSkill_LightningBigBang : SlingSkill_Blade
{
	readonly string GROUND_HIT_EFFECT_PATH = "Effects/Sling_Skill/prefab/Lightning_BigBang";	// 地面到達エフェクトのパス :Assets/Resources/以下
	readonly string BEAM_OBJECT_PATH = "Effects/Sling_Skill/prefab/Lightning_cross";	// ビームのパス :Assets/Resources/以下
	UnityEngine.Object beam_prefab;

	int shoot_num = 0;

	public override string EFFECT_WORLD_PATH{ get{ return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }		// 背景を入れ替えるならパスを　: Assets/Resouces/以下を指定

    protected override void LoadEffect()
	{
		Singleton<EffectManager>.I.LoadEffect(GROUND_HIT_EFFECT_PATH, 5);		// エフェクトはアプリケーション起動中はキャッシュしておく
		// The beam is instantiated directly from this prefab rather than drawn from the effect
		// pool.
		beam_prefab = Resources.Load(BEAM_OBJECT_PATH, typeof(GameObject));
		base.LoadEffect();
	}

	public override bool DontFinishSlingSkill { get { return shoot_num > 0; } }

	public override bool IsPullEnable()
	{
		return shoot_num == 0;
	}

	public override void Shoot(ICurve curve, int? randomSeed)
    {
    	this.shoot_num += 1;
        base.Shoot(curve, randomSeed);
    }

    protected override void CreateHitGroundEffect(Vector3 hit_pos)
    {
    	Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Lightningcross);
		Singleton<EffectManager>.I.CreateEffect(GROUND_HIT_EFFECT_PATH, hit_pos);

        GameObject beamObject = Instantiate(beam_prefab) as GameObject;
        if (beamObject == null) return;
        var bullet = beamObject.GetComponent<SlingSkillBullet>();
        if (bullet == null) return;
        // Collision-stay makes the handler fire repeatedly while a target overlaps the beam, so
        // hits are throttled below.
        bullet.UseCollisionStay = true;
		bullet.transform.position = hit_pos;

		// Beam hits use half the attack power, so 100 becomes 50.
		int attackPower = Mathf.RoundToInt( GetAttackPower() / 2 );
		var hit_object_dict = new Dictionary<int, int>();

		bullet.OnCollidedEvent = obj =>
		{
			var target = obj;
			bullet.Clear();

			// The frame of each target's last damage is stored by Id, and a target is damaged
			// again only after more than 10 frames. For example, a target hit at frame 100 is
			// ignored through frame 110 and damaged again at 111.
			if(hit_object_dict.ContainsKey(target.Id))
			{
				if(Mathf.Abs(hit_object_dict[target.Id] - Time.frameCount) > 10)
				{
					hit_object_dict[target.Id] = Time.frameCount;
				}
				else
				{
					return;
				}
			}
			else
			{
				hit_object_dict[target.Id] = Time.frameCount;
			}

			var operation = CreateSkillDamageOperation(target, attackPower);
			target.Operator.ExecuteOperations(operation);
		};

		LightningBeamController beam_controller = bullet.GetComponent<LightningBeamController>();
		if(beam_controller == null) return;

		beam_controller.StartBeam(() =>
		{
			this.shoot_num -= 1;
		});
    }

    protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
    {
    	// Direct blade hits use full attack power through the user's own damage operation, not
    	// CreateSkillDamageOperation.
    	int attackPower = Mathf.RoundToInt( GetAttackPower() );
		foreach(var enemy in hitEnemies)
		{
			var damage = User.CreateDamageOperation(enemy, attackPower);
			enemy.Operator.ExecuteOperations(damage);
		}
    }

	void OnDestroy()
	{
		if (Singleton<EffectManager>.I != null)
	    {
	        Singleton<EffectManager>.I.UnloadEffect(GROUND_HIT_EFFECT_PATH, false);
	    }
    }
}
