/*
 * A blade-skill variant whose landing spawns a ground effect and damages each enemy that was hit
 * once. LoadEffect preloads the ground and bullet effects before the base loading, and OnDestroy
 * unloads both. Subclasses such as SlingSkill_Wind supply the ground effect path and add a sound.
 * The same file also holds TerminatableSlingSkill, which tracks in-flight work as contexts with
 * finalizers, so that the skill can only finish once all contexts are gone and no lock is held.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// スキル『投擲オブジェクト投げ』
/// </summary>
public class SlingSkill_ThrowObject : SlingSkill_Blade
{
	protected virtual string EFFECT_PATH {
		// Empty in this class; subclasses override it with their ground effect path.
		get { return string.Empty; }
	}
	
	protected override string EFFECT_BULLET_PATH {
		get { return "Effects/bullet/new_bullet/bullet_01"; }
	}

	protected override void LoadEffect()
	{
		// Both effects are loaded before base.LoadEffect runs, each with the argument 5.
		Singleton<EffectManager>.I.LoadEffect (EFFECT_PATH, 5);
		Singleton<EffectManager>.I.LoadEffect (EFFECT_BULLET_PATH, 5);
		base.LoadEffect ();
	}

	protected override void CreateHitGroundEffect(Vector3 hit_pos)
	{
		Singleton<EffectManager>.I.CreateEffect (EFFECT_PATH, hit_pos);
	}
	
	protected override void GiveDamage(IEnumerable<StageObjectBase> hitEnemies)
	{
		// Attack power is computed and rounded once and shared by every enemy in this hit, so each
		// one gets an operation built from the same value.
		int attackPower = Mathf.RoundToInt(this.GetAttackPower());
		foreach(var enemy in hitEnemies) {
			var op = this.CreateSkillDamageOperation(enemy, attackPower);
			enemy.Operator.ExecuteOperations(op);
		}
	}

	void OnDestroy()
	{
		// Both effects are unloaded only when the manager instance is not null.
		if (Singleton<EffectManager>.I != null) {
			Singleton<EffectManager>.I.UnloadEffect (EFFECT_PATH, false);
			Singleton<EffectManager>.I.UnloadEffect (EFFECT_BULLET_PATH , false);
		}
	}
}
public class SlingSkill_Wind : SlingSkill_ThrowObject
{
	public override string EFFECT_WORLD_PATH {
		get { 
			return "Effects/Sling_Skill/prefab/back_ground/background_wind_01";
		}
	}
	protected override string EFFECT_PATH {
		get { return "Effects/Sling_Skill/prefab/WindBase"; }
	}

	public override void Shoot (ICurve curve, int? randomSeed)
	{
		// Only forwards to the base shot.
		base.Shoot (curve, randomSeed);
	}

	protected override void CreateHitGroundEffect (Vector3 hit_pos)
	{
		Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Skill_Tornado);
		base.CreateHitGroundEffect (hit_pos);
	}
}

/// <summary>
/// m_Contexts maps each in-flight context to its finalizer; an entry is removed only after its
/// finalizer has run.
/// </summary>
public abstract class TerminatableSlingSkill : SlingSkillBase
{
	/// <summary>
	/// 途中で強制的に終了させられることがあるスリングスキル向けの基本クラス。
	/// 
	/// 継続が必要な部分を GetContinuer や GetAborter で取得したものに置き換える。
	/// 処理の中断が発生しうる場合は RegisterFinalizer で処理の中断処理を登録する。
	/// </summary>

	private Dictionary<object, System.Action<bool>> m_Contexts = new Dictionary<object, System.Action<bool>>();
	private System.Action<bool> m_Finalizers = x => {};

	/// <summary>
	/// LockFinish and UnlockFinish must be paired: after two locks, finishing needs two unlocks.
	/// </summary>
	private int m_dontFinishLock = 0;
	
	public override SKILL_LAUNCH_TYPE LaunchType {
		get { return SKILL_LAUNCH_TYPE.CONTINUOUS; }
	}

	/// <summary>
	/// スリングスキル本体の終了を許可する条件。
	/// </summary>
	protected virtual bool IsReadyForFinish {
		get { return m_Contexts.Count == 0 && m_dontFinishLock == 0; }
	}

	protected void LockFinish()
	{
		m_dontFinishLock++;
	}

	protected void UnlockFinish()
	{
		m_dontFinishLock--;
	}
	
	public override void Terminate()
	{
		// The keys are copied to an array first, because FinishChild removes entries and the
		// dictionary cannot be changed while it is being enumerated.
		foreach(var context in m_Contexts.Keys.ToArray()) {
			FinishChild(context, true);
		}
	}
	
	protected void RegisterFinalizer(object context, System.Action<bool> finalizer)
	{
		Debug.LogWarning("start");
		// The indexer replaces any finalizer already stored for the same context instead of
		// throwing.
		m_Contexts[context] = finalizer;
	}
	
	static System.Action<bool> bes;
	private void FinishChild(object context, bool aborted)
	{
		System.Action<bool> finalizer = null;
		// An unknown or already finished context does nothing, so a completer that fires after an
		// abort has no effect.
		if (m_Contexts.TryGetValue(context, out finalizer)) {
			finalizer(aborted);
			m_Contexts.Remove(context);
		}
	}
	
	protected System.Action GetAborter(object context)
	{
		// The returned action captures the context, so calling it later finishes only that one
		// entry.
		return new System.Action(() => {
			FinishChild(context, true);
		});
	}

	protected System.Action GetCompleter(object context)
	{
		return new System.Action(() => {
			FinishChild(context, false);
		});
	}
}
