/*
 * Throws a lance straight ahead that explodes on its first collision, damaging every live enemy
 * within SPLASH_ATTACK_RADIUS of the object it struck. Pull and Update keep a pulling effect on
 * the user's hand while IsReadyToShoot holds, and end it through Cancel otherwise. Shoot places
 * the pooled lance at the user and starts BulletImpl on the bullet to move it and fill the charge
 * gauge. The collision handler runs the explosion and releases the effect. shoot_num counts
 * launched lances and holds the sling skill open while above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SlingSkill_Lancebirst : SlingSkillBase
{
	const float ROAD_TIME = 3.0f;
	const float MAX_HEIGHT = 1.5f;
	const float MIN_RANGE = 1.0f;
	const float MAX_RANGE = 12.0f;
	const float TARGET_HEIGHT = 0.25f;
	const float SPLASH_ATTACK_RADIUS = 2.5f;		// 飛び散る氷を含む周辺攻撃の半径
	const float SPEED = 14.0f;						// 飛んで行く速度

	readonly string BIGBANG_EFFECT_PATH = "Effects/Sling_Skill/prefab/Lance_BigBang";		// エフェクトのパス :Assets/Resources/以下
	readonly string LANCE_EFFECT_PATH = "Effects/Sling_Skill/prefab/Throw_Lance";			// ランスのエフェクトのパス :Assets/Resources/以下

	int shoot_num = 0;

	public override SKILL_LAUNCH_TYPE LaunchType{get{return SKILL_LAUNCH_TYPE.CONTINUOUS;}}
    public override SKILL_EFFECT_TYPE EffectType{get{return SKILL_EFFECT_TYPE.DAMAGE;}}
	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_lance_01"; } }		// 背景を入れ替えるならパスを　: Assets/Resouces/以下を指定

    protected override void LoadEffect()
	{
		// Five instances of each effect are pooled so several lances and explosions can exist at
		// once.
		Singleton<EffectManager>.I.LoadEffect(BIGBANG_EFFECT_PATH, 5);		// エフェクトはアプリケーション起動中はキャッシュしておく
		Singleton<EffectManager>.I.LoadEffect(LANCE_EFFECT_PATH, 5);		// エフェクトはアプリケーション起動中はキャッシュしておく
	}

    public override ICurve Curve{get{return null;}}
	public override bool DontFinishSlingSkill{get{return shoot_num > 0;}}
	public override bool ShowEndPoint{get{return false;}}

	public override void Pull()
	{
		if (IsReadyToShoot)
		{
			User.Effect.BladePulling.Begin();
			User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		}
	}

	public override void Shoot(ICurve curve, int? randomSeed)
    {
    	Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Burst);
		this.shoot_num += 1;

		var effect = Singleton<EffectManager>.I.CreateEffect(LANCE_EFFECT_PATH);
		var bullet = effect.GetComponent<SlingSkillBullet>();

		bullet.OnCollidedEvent = obj =>
		{
			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_BombExpose);

			Singleton<EffectManager>.I.CreateEffect(BIGBANG_EFFECT_PATH, obj.CacheTrans.position, Quaternion.identity);
			int damage = Mathf.RoundToInt( GetAttackPower() );
			// The explosion is centred on the struck object, not on the lance, with a 2.5 unit
			// radius.
			var sphere = new Sphere(obj.CacheTrans.position, SPLASH_ATTACK_RADIUS);

			var enemies = StageObjectUtils.StageObjectsIntersectsWith(sphere).Where(o => o.IsEnemy && !o.IsDead);
			foreach (var enemy in enemies) {
				var enemyStageObject = enemy;
				var operation = CreateSkillDamageOperation(enemyStageObject, damage);
				enemyStageObject.Operator.ExecuteOperations(operation);
			}

			Singleton<EffectManager>.I.DestroyEffect(effect);
			effect = null;

			bullet.Clear();
			this.shoot_num -= 1;
		};

		var trans = bullet.transform;
		Vector3 dir = User.CacheTrans.forward;
		// The lance copies the user's position and local rotation, and its travel direction is
		// fixed to the user's forward at this moment.
		trans.position = User.CacheTrans.position;
		trans.localRotation = User.CacheTrans.localRotation;

		bullet.StartCoroutine (BulletImpl (trans, dir, effect));

		bullet.Clear();
    }

    /// <summary>
    /// Moves the lance by SPEED × deltaTime each frame for ROAD_TIME seconds, about 14 × 3 = 42
    /// units in total, and reports time / ROAD_TIME to the charge gauge.
    /// </summary>
    IEnumerator BulletImpl(Transform trans, Vector3 dir, EffectBase effect)
    {
    	float time = 0.0f;
    	while (time < ROAD_TIME)
		{
			UpdateChargeGauge(time / ROAD_TIME);

    		time += Time.deltaTime;
			trans.position += dir * Time.deltaTime * SPEED;

			yield return null;
		}

		if (effect != null)
		{
			UpdateChargeGauge(0);

			// エフェクト非表示
			this.shoot_num -= 1;
			Singleton<EffectManager>.I.DestroyEffect(effect);
		}
    }

    public override void Cancel()
    {
    	User.Effect.BladePulling.End();
    }

    public override void Finish()
    {
        Cancel();
    }

    void Update()
	{
		// Polled every frame so the hand effect appears as soon as the skill becomes ready and
		// ends when it is not.
		if (IsReadyToShoot)
		{
			User.Effect.BladePulling.Begin();
			User.Effect.BladePulling.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		}
		else
		{
			Cancel();
		}
	}

	void OnDestroy()
	{
		// Unloading is skipped when the EffectManager singleton no longer exists.
		if (Singleton<EffectManager>.I != null)
		{
			Singleton<EffectManager>.I.UnloadEffect(BIGBANG_EFFECT_PATH, false);
			Singleton<EffectManager>.I.UnloadEffect(LANCE_EFFECT_PATH, false);
		}
	}
}
