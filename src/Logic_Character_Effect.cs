/*
 * Manages a character's visual effects through the EffectManager singleton. Init runs once: it
 * builds a poison session plus two level sessions for each attack, defense and speed buff or
 * debuff, and preloads the run effect; activation requires Init to have run. Activated effects
 * have auto-destroy turned off, follow the owner if they have a Chaser, and stay tracked until
 * DeactivateEffect destroys them. That happens on request, on a timer for one-shot use, or in bulk
 * from ClearEffects and OnDestroy. Virtual members let subclasses supply extra paths, the default
 * position, a death effect and hit effect parameters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public abstract class Logic_Character_Effect : Logic_Character_Base, ICharacterStatusObserver, IComponentInterface
{
	private bool _initialized;

	private Dictionary<BUFF_EFFECT_TYPE, Dictionary<BUFF_EFFECT_LEVEL, EffectSession>> _buffEffects;

	private List<EffectBase> _effectInstances = new List<EffectBase>();

	private HashSet<string> _loadedEffects = new HashSet<string>();

	public EffectParameter Parameter {
		get { return Singleton<EffectManager>.I.EffectParam; }
	}

	public IEnumerable<EffectBase> ActiveEffects {
		get { return UnityUtils.Existing<EffectBase>(_effectInstances); }
	}

	public virtual string RunEffect {
		get { return null; }
	}

	protected virtual Vector3 DefaultEffectPosition {
		// Read at call time, so effects without an explicit position start at the owner's current
		// position.
		get { return Owner.CacheTrans.position; }
	}

	public EffectSession PoisonEffect { get; private set; }

	public EffectSession GetBuffEffect (BUFF_EFFECT_TYPE effectType, BUFF_EFFECT_LEVEL effectLevel)
	{
		// Throws KeyNotFoundException when the type has no session at that level; any type other
		// than the six filled in Init has an empty inner dictionary.
		return _buffEffects[effectType][effectLevel];
	}

	public void ClearBuffEffects ()
	{
		// Flattens both levels of every type into one sequence of sessions and ends each one;
		// PoisonEffect is not included.
		var players = _buffEffects.Values.SelectMany (value => value.Values, (value, effect) => effect);
		foreach (var player in players)
			player.End ();
	}

	protected virtual IEnumerable<string> UniqueEffects {
		// Empty by default; subclasses yield their own paths, which AllEffects appends after the
		// common ones.
		get { yield break; }
	}

	// 各キャラクター共通のエフェクト
	private IEnumerable<string> CommonEffects {
		get {
			yield return Parameter.Common_Poison;
			yield return Parameter.Common_PoisonDamage;
			yield return Parameter.Common_FireDamage;
			yield return Parameter.Common_AttackBuff_Level1;
			yield return Parameter.Common_AttackBuff_Level2;
			yield return Parameter.Common_AttackDebuff_Level1;
			yield return Parameter.Common_AttackDebuff_Level2;
			yield return Parameter.Common_DefenseBuff_Level1;
			yield return Parameter.Common_DefenseBuff_Level2;
			yield return Parameter.Common_DefenseDebuff_Level1;
			yield return Parameter.Common_DefenseDebuff_Level2;
			yield return Parameter.Common_SpeedBuff_Level1;
			yield return Parameter.Common_SpeedBuff_Level2;
			yield return Parameter.Common_SpeedDebuff_Level1;
			yield return Parameter.Common_SpeedDebuff_Level2;
		}
	}
	
	private IEnumerable<string> AllEffects {
		get { return CommonEffects.Concat (UniqueEffects); }
	}

	public static BUFF_EFFECT_TYPE GetEffectType (BUFF_TYPE buffType, bool positive)
	{
		switch (buffType) {
		case BUFF_TYPE.ATTACK:
			return positive ? BUFF_EFFECT_TYPE.ATTACK_BUFF : BUFF_EFFECT_TYPE.ATTACK_DEBUFF;
		case BUFF_TYPE.DEFENSE:
			return positive ? BUFF_EFFECT_TYPE.DEFENSE_BUFF : BUFF_EFFECT_TYPE.DEFENSE_DEBUFF;
		case BUFF_TYPE.SPEED:
			return positive ? BUFF_EFFECT_TYPE.SPEED_BUFF : BUFF_EFFECT_TYPE.SPEED_DEBUFF;
		}
		// Reached for any buff type other than attack, defense and speed.
		throw new System.InvalidOperationException ();
	}

	public static BUFF_EFFECT_LEVEL GetBuffEffectLevel (BUFF_TYPE buffType, float buffValue)
	{
		switch (buffType) {
		case BUFF_TYPE.ATTACK:
		case BUFF_TYPE.DEFENSE:
			// For example, attack 50 gives level TWO and 49.9 gives ONE; any value below the
			// threshold, negatives included, gives ONE.
			return (buffValue >= 50f) ? BUFF_EFFECT_LEVEL.TWO : BUFF_EFFECT_LEVEL.ONE;
		case BUFF_TYPE.SPEED:
			// Speed uses a lower threshold: 10 or more gives TWO.
			return (buffValue >= 10f) ? BUFF_EFFECT_LEVEL.TWO : BUFF_EFFECT_LEVEL.ONE;
		}
		throw new System.InvalidOperationException ();
	}

	public override void Init (CharacterParameter parameter)
	{
		// Makes repeated Init calls no-ops, so the sessions are created only once.
		if (_initialized)
			return;

		PoisonEffect = new EffectSession (this, Parameter.Common_Poison);

		_buffEffects = new Dictionary<BUFF_EFFECT_TYPE, Dictionary<BUFF_EFFECT_LEVEL, EffectSession>> ();
		foreach (BUFF_EFFECT_TYPE buffType in System.Enum.GetValues(typeof(BUFF_EFFECT_TYPE))) {
			_buffEffects [buffType] = new Dictionary<BUFF_EFFECT_LEVEL, EffectSession> ();
		}

		_buffEffects [BUFF_EFFECT_TYPE.ATTACK_BUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_AttackBuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.ATTACK_BUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_AttackBuff_Level2));
		_buffEffects [BUFF_EFFECT_TYPE.ATTACK_DEBUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_AttackDebuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.ATTACK_DEBUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_AttackDebuff_Level2));
		_buffEffects [BUFF_EFFECT_TYPE.DEFENSE_BUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_DefenseBuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.DEFENSE_BUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_DefenseBuff_Level2));
		_buffEffects [BUFF_EFFECT_TYPE.DEFENSE_DEBUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_DefenseDebuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.DEFENSE_DEBUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_DefenseDebuff_Level2));
		_buffEffects [BUFF_EFFECT_TYPE.SPEED_BUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_SpeedBuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.SPEED_BUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_SpeedBuff_Level2));
		_buffEffects [BUFF_EFFECT_TYPE.SPEED_DEBUFF].Add (BUFF_EFFECT_LEVEL.ONE, new EffectSession (this, Parameter.Common_SpeedDebuff_Level1));
		_buffEffects [BUFF_EFFECT_TYPE.SPEED_DEBUFF].Add (BUFF_EFFECT_LEVEL.TWO, new EffectSession (this, Parameter.Common_SpeedDebuff_Level2));

		// Preloaded only when a subclass overrides RunEffect with a non-empty path.
		if (!string.IsNullOrEmpty (RunEffect))
			Singleton<EffectManager>.I.LoadEffect (RunEffect, 1);

		_initialized = true;
	}

	public void LoadEffect (string effectPath)
	{
		if (string.IsNullOrEmpty (effectPath)) {
			// Null or empty paths are logged and skipped without touching _loadedEffects.
			Debug.LogError ("Null or empty effect path found in the character!", this);
			return;
		}
		Singleton<EffectManager>.I.LoadEffect (effectPath, 1);
		_loadedEffects.Add (effectPath);
	}

	/// <summary>
	/// Activate an effect until it is deactivated.
	/// </summary>
	/// <returns>
	/// The instantiated and activated effect; otherwise, <c>null</c>.
	/// </returns>
	/// <param name="effectPath">Effect path.</param>
	public EffectBase ActivateEffect (string effectPath, Vector3 position, bool autodestruct=false)
	{
		if (!_initialized) {
			Debug.LogError (string.Format ("Effect `{0}' cannot be activated (the effect class has never been initialized).", effectPath), this);
			return null;
		}
		
		var effect = Singleton<EffectManager>.I.CreateEffect (effectPath, position);
		// Returns null when the manager could not create the effect, so callers must check the
		// result.
		if (!effect)
			return null;
		// Turned off so the effect stays until DeactivateEffect removes it, which also drops it
		// from the tracked list.
		effect.EnableAutoDestroy = false;

		if (autodestruct) {
			// The timer runs on the owner and fires after the effect's longest duration.
			AIUtil.InvokeAfterSeconds (Owner, () => {
				DeactivateEffect (effect);
			}, effect.GetMaxDuration ());
		}

		var chaser = effect.GetComponent<Chaser> ();
		// An effect with a Chaser follows the owner's transform.
		if (chaser) {
			chaser.Target = Owner.CacheTrans;
		}

		_effectInstances.Add (effect);
		return effect;
	}

	/// <summary>
	/// Activate an effect until it is deactivated.
	/// </summary>
	/// <returns>
	/// The instantiated and activated effect; otherwise, <c>null</c>.
	/// </returns>
	/// <param name="effectPath">Effect path.</param>
	public EffectBase ActivateEffect (string effectPath, bool autodestruct = false)
	{
		return ActivateEffect (effectPath, DefaultEffectPosition, autodestruct);
	}

	public T ActivateEffect<T> (string effectPath, Vector3 position, bool autodestruct = false) where T : EffectBase
	{
		// A null result casts to null, while an effect of another type throws
		// InvalidCastException.
		return (T)ActivateEffect (effectPath, position, autodestruct);
	}
	
	public T ActivateEffect<T> (string effectPath, bool autodestruct = false) where T : EffectBase
	{
		return ActivateEffect<T> (effectPath, DefaultEffectPosition, autodestruct);
	}

	/// <summary>
	/// Activates the effect for once.
	/// </summary>
	/// <returns>
	/// The delay in seconds, that you must stop coroutine until it finishes playing effect; otherwise, <c>null</c>.
	/// </returns>
	/// <param name="effectPath">Effect path.</param>
	public YieldInstruction ActivateEffectOneShot (string effectPath, Vector3 position)
	{
		// Passes autodestruct as true, so the effect removes itself after its longest duration.
		var effect = ActivateEffect (effectPath, position, true);
		if (effect == null)
			return null;
		// Waits the same span as the auto-deactivation timer, so a coroutine yielding it resumes
		// at about the time the effect is removed.
		return new WaitForSeconds (effect.GetMaxDuration ());
	}
	
	public YieldInstruction ActivateEffectOneShot (string effectPath)
	{
		return ActivateEffectOneShot (effectPath, DefaultEffectPosition);
	}

	/// <summary>
	/// 複数のエフェクトを順序通りに発生させる
	/// </summary>
	public EffectBase[] ActivateEffects (params string[] effectPaths)
	{
		// ToArray forces creation in path order. A failed activation leaves null at its index,
		// which keeps the array aligned with the paths.
		return effectPaths.Select (path => ActivateEffect (path, false)).ToArray ();
	}

	public void DeactivateEffect (EffectBase effect)
	{
		if (!effect)
			return;
		// Destruction is skipped when the manager is gone, but the effect is still removed from
		// tracking.
		if (Singleton<EffectManager>.I)
			Singleton<EffectManager>.I.DestroyEffect (effect);
		_effectInstances.Remove (effect);
	}

	public void DeactivateEffects (IEnumerable<EffectBase> effects)
	{
		foreach (var effect in effects)
			DeactivateEffect (effect);
	}

	public void ClearEffects ()
	{
		// Iterates a copy because DeactivateEffect removes entries; Clear then drops any destroyed
		// entries the loop skipped.
		foreach (var effect in _effectInstances.ToArray()) {
			if (effect)
				DeactivateEffect (effect);
		}
		_effectInstances.Clear ();
	}

	public virtual void OnCharacterAttacked (CharacterBase attacker, int attackNumber)
	{
	}
	
	public virtual void OnCharacterDamage (CharacterBase target, int damage)
	{
	}
	
	public virtual void OnCharacterDie (CharacterBase target)
	{
		// Death triggers the DieEffect hook, which is empty here.
		DieEffect ();
	}

	public YieldInstruction PoisonDamageEffect ()
	{
		return ActivateEffectOneShot (Parameter.Common_PoisonDamage);
	}

	public YieldInstruction FireDamageEffect ()
	{
		return ActivateEffectOneShot (Parameter.Common_FireDamage);
	}

	protected virtual void OnDestroy ()
	{
		ClearEffects ();
	}

	protected virtual void DieEffect ()
	{
	}
	
	public virtual HitEffectOperation CreateHitEffectParameter ()
	{
		// The default hit effect uses the slime hit path with the owner as attacker; subclasses
		// override this to supply their own.
		return new HitEffectOperation () {
			Attacker = Owner,
			EffectPath = Parameter.Slime_Hit,
		};
	}
}
