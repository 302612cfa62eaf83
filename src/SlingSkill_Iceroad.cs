/*
 * Launches an ice road that slides along the ground from the user's feet in the facing direction,
 * damaging each enemy its bullet collides with. Shoot spawns a pooled effect and attaches the
 * collision handler. An iTween value tween then drives the road's position, a repeating sound and
 * the charge gauge, and its completion returns the effect to the pool. The shoot_num counter goes
 * up on Shoot and down on completion; while any road is still travelling it blocks pulling and
 * holds the sling skill open.
 */
using UnityEngine;
using System.Collections;

public class SlingSkill_Iceroad : SlingSkillBase
{
	const float ROAD_TIME = 2.7f;
	const float MAX_HEIGHT = 1.5f;				// 放物線の高さ（アニメーション停止時）
	const float MIN_RANGE = 1.0f;
	const float MAX_RANGE = 12.0f;
	const float TARGET_HEIGHT = 0.25f;
	const float SPLASH_ATTACK_RADIUS = 2.5f;	// 飛び散る氷を含む周辺攻撃の半径
	const float SPEED = 9.0f;				// 飛んで行く速度
	const int CACHE_NUM = 4;						// キャッシュ数

	readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/ICE_road";		// エフェクトのパス :Assets/Resources/以下
	EffectBase snowstrom;		// 吹雪エフェクト

	int shoot_num = 0;

	public override SKILL_LAUNCH_TYPE LaunchType { get { return SKILL_LAUNCH_TYPE.CHARGE_WAIT; } }
	public override SKILL_EFFECT_TYPE EffectType { get { return SKILL_EFFECT_TYPE.DAMAGE; } }
	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_Snowstorm_01"; } }

	protected override void LoadEffect()
	{
		// Preloads CACHE_NUM (4) instances so repeated shots can draw from the pool.
		Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, CACHE_NUM);
	}
	public override bool DontFinishSlingSkill { get { return shoot_num > 0; } }

	public override ICurve Curve { get { return null; } }
	public override bool ShowEndPoint { get { return false; } }
	public override bool IsPullEnable()
	{
		return shoot_num == 0;
	}

	public override void Shoot(ICurve curve, int? randomSeed)
	{
		this.shoot_num += 1;

		var effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH);
		var bullet = effect.GetComponent<SlingSkillBullet>();

		bullet.OnCollidedEvent = target =>
		{
			int damage = Mathf.RoundToInt(GetAttackPower());
			var enemyStageObject = target;
			var operation = CreateSkillDamageOperation(enemyStageObject, damage);
			if (enemyStageObject != null && !enemyStageObject.IsDead) {
				enemyStageObject.Operator.ExecuteOperations(operation);
			}
			bullet.Clear();
		};

		var bulletTransform = bullet.transform;
		Vector3 origin_pos = User.CacheTrans.position;
		// Y is zeroed so the road starts on the ground plane rather than at the user's height.
		origin_pos = new Vector3(origin_pos.x, 0, origin_pos.z);
		Vector3 dir_xz = User.CacheTrans.forward;
		bulletTransform.position = origin_pos;
		var args = new Hashtable ();
		float old_se_play_time = 0f;
		args ["name"] = "shoot";
		args ["from"] = 0.0f;
		args ["to"] = ROAD_TIME;
		args ["time"] = ROAD_TIME;
		args ["onupdate"] = new System.Action<float>(t =>
		{
			// t runs from 0 to ROAD_TIME in seconds, so the road moves SPEED units per second and
			// ends 2.7 × 9 = 24.3 units from the origin.
			bulletTransform.position = origin_pos + (dir_xz * t) * SPEED;
			// A hit sound plays on the first update where at least 0.29 of t has passed since the
			// last one, so roughly at t = 0.29, 0.58, 0.87 and so on.
			if(t - old_se_play_time >= 0.29f)
			{
				old_se_play_time = t;
				Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Icicle_edge);
			}
			UpdateChargeGauge(t / ROAD_TIME);
		});
		args ["easetype"] = iTween.EaseType.linear;
		args ["oncomplete"] = new System.Action (() => {
			UpdateChargeGauge(1.0f);
			// エフェクト非表示
			this.shoot_num -= 1;
			effect.Stop();
			Singleton<EffectManager>.I.DestroyEffect(effect);
			bullet.Clear();
		});

		iTween.ValueTo (bullet.gameObject, args);
	}

	public override void Finish()
	{
		Cancel();
	}
}
