/*
 * Fires a blade beam forward that bends away from each enemy it hits and is removed after DURATION
 * seconds. Shoot creates the pooled effect one unit above the user and moves it each frame from an
 * iTween tween that also fills the charge gauge. The collision handler damages the target and
 * changes the shared dir variable that the tween reads. shoot_num holds the sling skill open while
 * any beam is alive.
 */
using UnityEngine;
using System.Collections;

public class SlingSkill_Reflectbeam : SlingSkillBase
{
	const float SPEED = 16.0f;			// 移動スピード
	const float DURATION = 3f;

	readonly string EFFECT_PATH = "Effects/Sling_Skill/prefab/Blade_skilltrail";		// エフェクトのパス :Assets/Resources/以下

	int shoot_num = 0;

	public override SKILL_LAUNCH_TYPE LaunchType{get{return SKILL_LAUNCH_TYPE.CONTINUOUS;}}
    public override SKILL_EFFECT_TYPE EffectType{get{return SKILL_EFFECT_TYPE.DAMAGE;}}
	public override string EFFECT_WORLD_PATH { get { return "Effects/Sling_Skill/prefab/back_ground/background_cosmo_01"; } }		// 背景を入れ替えるならパスを　: Assets/Resouces/以下を指定

    protected override void LoadEffect()
	{
		Singleton<EffectManager>.I.LoadEffect(EFFECT_PATH, 1);		// エフェクトはアプリケーション起動中はキャッシュしておく
	}

	void OnDestroy()
	{
		if (Singleton<EffectManager>.I != null)
	    {
	        Singleton<EffectManager>.I.UnloadEffect(EFFECT_PATH, false);
	    }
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
		this.shoot_num += 1;

		// エフェクト作成
		var effect = Singleton<EffectManager>.I.CreateEffect(EFFECT_PATH);
		SlingSkillBullet bullet = effect.GetComponent<SlingSkillBullet>();
		Vector3 dir = User.CacheTrans.forward;
		effect.CacheTrans.position = User.CacheTrans.position + new Vector3 (0, 1, 0);	// Y位置調整

		bullet.OnCollidedEvent = obj =>
		{
			int damage = Mathf.RoundToInt( GetAttackPower() );
			var enemyStageObject = obj;
			var operation = CreateSkillDamageOperation(enemyStageObject, damage);
			enemyStageObject.Operator.ExecuteOperations(operation);

			bullet.Clear();

			Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_AttackCut);

			// 反射する
			Vector3 surface_normal_vec = effect.CacheTrans.position - obj.CacheTrans.position;
			surface_normal_vec = new Vector3 (surface_normal_vec.x, 0, surface_normal_vec.z);
			surface_normal_vec.Normalize ();
			// The target-to-beam direction serves as the surface normal, and averaging the
			// reflection with the old direction bends the beam half as far as a mirror bounce. For
			// example, dir (0,0,1) with normal (-0.707,0,-0.707) reflects to (-1,0,0), averages to
			// (-0.5,0,0.5) and normalizes to a 45° turn.
			dir = (Vector3.Reflect (dir, surface_normal_vec) + dir) / 2.0f;
			dir.Normalize ();
		};

		var args = new Hashtable ();
		args ["name"] = "shoot";
		args ["from"] = 0.0f;
		args ["to"] = 1.0f;
		args ["time"] = DURATION;
		args ["onupdate"] = new System.Action<float>(t =>
		{
			UpdateChargeGauge(t);

			// Movement uses Time.deltaTime rather than t, so an unredirected beam covers about 16
			// × 3 = 48 units.
			bullet.CachedTransform.position += dir * SPEED * Time.deltaTime;
		});

		args ["easetype"] = iTween.EaseType.linear;
		args ["oncomplete"] = new System.Action (() => {
			// エフェクト非表示
			Singleton<EffectManager>.I.DestroyEffect(effect);
			bullet.Clear();
			this.shoot_num -= 1;
		});

		iTween.ValueTo (bullet.gameObject, args);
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
	}
}
