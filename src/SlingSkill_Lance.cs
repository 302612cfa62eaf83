/*
 * Fires an instant ice lance laser whose strength depends on how long the sling was held. Pull
 * records the start time and attaches tip and hand particles. Update fills the charge gauge and
 * adds a looping hand effect once the hold reaches STRONG_LASER_TIME. Shoot first calls Cancel to
 * end those hold effects and clear the pulling flag. It then sizes the laser effect, damages every
 * live enemy found by one sphere cast, and tweens the effect forward before returning it to the
 * pool.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SlingSkill_Lance : SlingSkillBase
{
    const float THROWING_TIME = 0.75f;		// 何秒かけて上に上げるか
	const float MAX_HEIGHT = 1.5f;			// 最大の高さ（画面上下の限界ギリギリ）
	const float MAX_RANGE = 20.0f;			// 最大の範囲（画面左右の限界ギリギリ）
	const float LARGE_LASER_RADIUS = 1.0f;	// ICEFLASH径の大きさ
	const float SMALL_LASER_RADIUS = 0.5f;	// ICEFLASH径の小ささ
	const float STRONG_LASER_TIME = 1.2f;	// 威力が増す時間
	const float ICEFLASH_PARTICLE_STARTSIZE = 2.0f;		// iceFlashのEffectParticleSystemのスタートサイズ（LARGE_LASER_RADIUSだと補正する）
	const float ICESTARTS_PARTICLE_STARTSIZE = 0.2f;		// iceStartsのEffectParticleSystemのスタートサイズ（LARGE_LASER_RADIUSだと補正する）
	const float TRAIL_STARTS_WIDTH = 1.0f;			// 軌跡の幅
	const float TRAIL_END_WIDTH = 0.25f;			// 軌跡の幅

	readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Lance_skilltrail";		// エフェクトのパス :Assets/Resources/以下

	GameObject		_laser;
	bool			_pulling = false;
	float			_pullingStartTime;

    public override SKILL_LAUNCH_TYPE LaunchType{get{return SKILL_LAUNCH_TYPE.CHARGE_BONUS;}}
    public override SKILL_EFFECT_TYPE EffectType{get{return SKILL_EFFECT_TYPE.DAMAGE;}}
    public override string EFFECT_WORLD_PATH{ get{ return "Effects/Sling_Skill/prefab/back_ground/background_lance_01"; } }
    public override ICurve Curve{get{return null;}}
    public override bool DontFinishSlingSkill{get{return false;}}
    public override bool ShowEndPoint{get{return false;}}

	public override void Pull()
	{
		_pulling = true;
		// Shoot and Update measure the hold time against this value.
		_pullingStartTime = Time.time;

		// エフェクト作成
		if (User.WeaponControl.TopLocator)
		{
			// The tip effect follows the weapon's top locator, so it is only started when the
			// weapon has one.
			User.Effect.LanceTipParticles.Begin();
			User.Effect.LanceTipParticles.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.WeaponControl.TopLocator);
		}

		User.Effect.LanceHandParticles.Begin();
		User.Effect.LanceHandParticles.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
	}

	public override void Shoot(ICurve curve, int? randomSeed)
    {
		Cancel();

		// エフェクト作成
		var laser = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH);
		Transform gun = User.WeaponControl.Weapon.transform;
		Transform laserTransform = laser.transform;
		// A hold of 1.2 seconds or more gives the strong laser; anything shorter halves both the
		// hit radius and the damage.
		bool isStrongLaser = (Time.time - _pullingStartTime) >= STRONG_LASER_TIME;

		if (User.WeaponControl.TopLocator)
		{
			laserTransform.position = User.WeaponControl.TopLocator.position;
		}
		else
		{
			laserTransform.position = gun.position;
		}

		laserTransform.rotation = User.transform.rotation;
		
		// ダメージエフェクト大きさ設定
		float damageSizeRate = isStrongLaser ? 1.0f : 0.5f;
		ParticleSystem[] damageEffects = laser.GetComponentsInChildren<ParticleSystem>();
		foreach(var damageEffect in damageEffects)
		{
			if(damageEffect == null) continue;
			
			// Particle systems are matched by child object name; children with other names keep
			// their prefab start size.
			if(damageEffect.gameObject.name == "iceFlash")
			{
				damageEffect.startSize = ICEFLASH_PARTICLE_STARTSIZE * damageSizeRate;
			}
			else if(damageEffect.gameObject.name == "iceStarts")
			{
				damageEffect.startSize = ICESTARTS_PARTICLE_STARTSIZE * damageSizeRate;
			}
		}

		// 軌跡大きさ設定
		TrailRenderer trail = laser.GetComponentInChildren<TrailRenderer>();
		if(trail != null)
		{
			trail.startWidth = TRAIL_STARTS_WIDTH;
			trail.endWidth = TRAIL_END_WIDTH;
		}

		// 当たり判定
		RaycastHit[] hits = Physics.SphereCastAll(Vector3Utils.YReplacedBy(laserTransform.position, 0f), damageSizeRate, laserTransform.forward, float.PositiveInfinity, AIUtil.PLAYER_LAYER_MASK);
		var enemyStageObjects = hits.Select(h=>h.collider.gameObject).Components<StageObjectBase>().Alive().Enemies().ToArray();

		// For example, an attack power of 100 deals 100 to each hit enemy on a strong shot and 50
		// on a weak one.
		int damage = Mathf.RoundToInt(GetAttackPower() * (isStrongLaser ? 1.0f : 0.5f));
		foreach(var enemyStageObject in enemyStageObjects)
		{
			var operation = CreateSkillDamageOperation(enemyStageObject, damage);
			enemyStageObject.Operator.ExecuteOperations(operation);
		}

		Vector3 start_pos = laserTransform.position;

		var args = new Hashtable ();
		Vector3 dir = User.CacheTrans.forward;
		dir = new Vector3 (dir.x, 0, dir.z).normalized;

		args ["from"] = Vector3.zero;
		// The visual flies 30 units along the flattened forward over 0.25 seconds; damage was
		// already applied above, so this movement only affects the effect.
		args ["to"] = dir * 30.0f;
		args ["time"] = TRAIL_END_WIDTH;
		args ["onupdate"] = new System.Action<Vector3> (val => {
			laser.transform.position = start_pos + val;
		});
		args ["oncomplete"] = new System.Action (() => {
			Singleton<EffectManager>.I.DestroyEffect(laser);
		});

		iTween.ValueTo (laser.gameObject, args);
    }

    public override void Cancel()
    {
    	_pulling = false;

    	User.Effect.LanceTipParticles.End();
    	User.Effect.LanceHandParticles.End();
    	User.Effect.LanceHandLoopParticles.End();
    }

    public override void Finish()
    {
        Cancel();
    }

    void Awake()
	{
		// Loaded in Awake with one cached instance, not through LoadEffect.
		Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 1);		// エフェクトはアプリケーション起動中はキャッシュしておく
	}

    void Update()
	{
		// Once the hold passes 1.2 seconds, Begin is called on every frame for as long as the pull
		// continues.
		if(_pulling && (Time.time - _pullingStartTime) >= STRONG_LASER_TIME)
		{
			User.Effect.LanceHandLoopParticles.Begin();
			User.Effect.LanceHandLoopParticles.EffectInstance.GetComponent<Chaser>().ChangeTarget(User.PrimaryHand);
		}

		if(_pulling)
		{
			// The ratio is not clamped: a 0.6 second hold gives 0.5, 1.2 seconds gives 1.0, and
			// longer holds pass values above 1.
			UpdateChargeGauge((Time.time - _pullingStartTime) / STRONG_LASER_TIME);
		}
		else
		{
			UpdateChargeGauge(0);
		}
	}
}
