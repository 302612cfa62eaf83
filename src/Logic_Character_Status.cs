/*
 * Tracks a character's hit points, defense, death flag, invulnerability and the id of whatever has
 * eaten it, and turns incoming hits into HP changes. The Damage and DamageWithAttack overloads all
 * end in one DirectDamage, which randomizes, caps and applies damage, shows damage numbers and
 * notifies ICharacterStatusObserver components. At zero HP it also disables colliders, runs Die
 * and calls death handlers. Recover and the percent helpers also change HP, and each visible
 * change ends in ApplyHP, which pushes HP/MaxHP to the HP ring. After the RestoreField fields are
 * written back, OnRestored redraws the ring.
 */
using System;
using SmoothMoves;
using System.Linq;
using UnityEngine;

[RestorableClass]
public class Logic_Character_Status : Logic_Character_Base, IRestorationHandler
{
	#region static variable
	/// <summary>
	/// Global switch read inside DirectDamage: when true, every non-dry-run hit is reduced to 0
	/// after randomization, while observers and the damage-state change still run with that 0.
	/// </summary>
	public static bool ZeroDamage = false;
	#endregion
	//##################################################################################################################
	#region serializable field
	[SerializeField]
	[RestoreField("hp")]
	protected int m_HP;

	[RestoreField("muteki")]
	public bool Muteki;

	[RestoreField("status_dead")]
	protected bool m_Die;

	[RestoreField("max_hp")]
	protected int m_MaxHP = 100;

	[RestoreField("defense")]
	protected int m_Defense;

	/// <summary>
	/// -1 means not eaten; UpdateCollider treats any other value as eaten and turns the body
	/// collider off.
	/// </summary>
	[RestoreField("eater", DefaultValue = -1)]
	protected int m_EaterId = -1;
	#endregion

	public int EaterId {
		get {
			return m_EaterId;
		}
		// Setting the id re-evaluates the body collider at once, so being eaten or released
		// toggles hit detection without waiting for the next hit.
		set {
			m_EaterId = value;
			UpdateCollider();
		}
	}

	/// <summary>
	/// Subclasses override these two to keep the body collider, or the SlingSkillCollider-layer
	/// colliders, active after death; both default to disabling.
	/// </summary>
	protected virtual bool DisableColliderIfCharacterDead {
		get {
			return true;
		}
	}

	protected virtual bool DisableSkillColliderIfCharacterDead {
		get {
			return true;
		}
	}

	/// <summary>
	/// m_MaxHP must be written before HP because the HP setter clamps to m_MaxHP; in the other
	/// order a character with 500 max HP would start at the previous max (100 by default). It also
	/// resets the death and invulnerability flags, so a reused component starts alive.
	/// </summary>
	public override void Init(CharacterParameter chara)
	{
		m_MaxHP = chara.GetMaxHP();
		HP = m_MaxHP;
		Defense = chara.GetDefense();
		IsDie = false;
		Muteki = false;
	}

	
	/// <summary>
	/// Runs after the restored fields are written; m_HP and m_MaxHP are already set, so only the HP
	/// ring needs redrawing.
	/// </summary>
	public void OnRestored()
	{
		ApplyHP();
	}


	/*--------------------------------------------------------------------------------------------------------*\
	|* Damage
	\*--------------------------------------------------------------------------------------------------------*/
	public int DirectDamage(int damage, int? randomSeed, DAMAGE_FLAGS flags, int comboDamage = 0)
	{
		// Negative input is logged and treated as 0, so a hit never heals.
		if (damage < 0)
		{
			Debug.LogError("damage is less than 0!");
			damage = 0;
		}

		bool dryRun = (flags & DAMAGE_FLAGS.DRY_RUN) == DAMAGE_FLAGS.DRY_RUN;
		bool dontShowDamage = (flags & DAMAGE_FLAGS.DONT_SHOW_DAMAGE) == DAMAGE_FLAGS.DONT_SHOW_DAMAGE;
		bool changeIntoDamageState = (flags & DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE) == DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE;
		bool dontDie = (flags & DAMAGE_FLAGS.DONT_DIE) == DAMAGE_FLAGS.DONT_DIE;

		// If character is already dead, do nothing.
		if (IsDie)
		{
			// This return, and the Muteki one below, come before the dry-run check, so a dry run
			// against a dead or invulnerable target also reports 0.
			return 0;
		}
		// If character is muteki, do nothing.
		if (Muteki)
		{
			return 0;
		}
		// Check if this is a dry-run.
		if (dryRun)
		{
			// A dry run reports the raw input, before randomization, ZeroDamage and the DONT_DIE
			// cap, and changes nothing.
			return damage;
		}
		// Apply randomness to the damage.
		if (randomSeed != null)
		{
			// One random value r in [0,1) scales both damage and combo damage by 0.94 + 0.12 * r
			// (±6%). For example, 200 damage with r = 0.25 gives 200 * 0.97 = 194. A given seed
			// always yields the same r, so repeating a hit with its seed repeats its damage.
			var effectiveSeed = (int)randomSeed;
			var random = new System.Random (effectiveSeed);
			double r = random.NextDouble ();
			damage = Mathf.RoundToInt(damage * (float)(0.94f + (1.06f - 0.94f) * r));
			if (comboDamage > 0) {
				comboDamage = Mathf.RoundToInt(comboDamage * (float)(0.94f + (1.06f - 0.94f) * r));
			}
		}

//		Damage for Debug
		if (ZeroDamage)
		{
			damage = 0;
		}

		// トロフィー用
		if (Owner.PlayerType == PLAYER_TYPE.PLAYER)
		{
			// Player hits accumulate into UserDamage; enemy hits overwrite MaxDamage with this
			// hit's value. Both record the damage before the DONT_DIE cap below.
			Singleton<BattleManager>.I.achievementParams.UserDamage += damage;
		}
		else if (Owner.PlayerType == PLAYER_TYPE.ENEMY)
		{
			Singleton<BattleManager>.I.achievementParams.MaxDamage = damage;
		}

		// DONT_DIE trims the hit so exactly 1 HP remains: HP 30 and damage 50 give damage 29 and
		// HP 1. The return value and the observers see the trimmed amount.
		if (dontDie && HP - damage <= 0)
		{
			damage = HP - 1;
		}
		// The HP setter clamps to 0..MaxHP, so overkill leaves HP at 0 while damage keeps the full
		// amount: 40 HP hit for 100 returns and reports 100.
		HP -= damage;

		 // Hits below 1 show no number. With combo damage the popup splits the total: 120 damage
		 // with 20 combo shows a base of 100 plus 20.
		 if (!dontShowDamage && damage >= 1)
		{
			if (comboDamage > 0) {
				ShowDamageUIWithCombo(damage - comboDamage, (flags & DAMAGE_FLAGS.SHOW_AS_CRITICAL) == DAMAGE_FLAGS.SHOW_AS_CRITICAL, comboDamage);
			} else {
				ShowDamageUI(damage, (flags & DAMAGE_FLAGS.SHOW_AS_CRITICAL) == DAMAGE_FLAGS.SHOW_AS_CRITICAL);
			}
		}

		// Update character face image's HP.
		GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();

		// Post process.
		var statusObservers = Owner.Interfaces<ICharacterStatusObserver>().ToArray();
		// Observers hear about every applied hit, including 0, before the death check. The array
		// is taken once, so the same set also receives OnCharacterDie.
		foreach (var observer in statusObservers)
		{
			observer.OnCharacterDamage(Owner, damage);
			// Update observers.
		}
		if (HP <= 0)
		{
			// Colliders are updated once HP is already at or below 0. Die then sets HP to 0 and
			// IsDie, so observers and ICharacterDeathHandler components (found separately with
			// GetComponents) run on a character already marked dead.
			UpdateCollider();
			UpdateSkillCollider();
			Die();
			foreach (var observer in statusObservers)
			{
				observer.OnCharacterDie(Owner);
			}
			foreach (ICharacterDeathHandler handler in Owner.GetComponents(typeof(ICharacterDeathHandler)))
			{
				handler.OnCharacterDie(Owner);
			}
		}

		// Change into Damage state.
		if (changeIntoDamageState)
		{
			// The state change runs even when the hit killed the character, after the death
			// callbacks.
			Owner.State.Change(Logic_Character_State.STATE.DAMAGE);
		}

		return damage;
	}

	/// <summary>
	/// Update the collider based on EaterId and IsDie.
	/// </summary>
	private void UpdateCollider()
	{
		// The body collider is off while the character is dead (if the subclass allows it) or held
		// by an eater. It comes back on only when both clear, e.g. EaterId reset to -1 while HP >
		// 0.
		if ((HP <= 0 && DisableColliderIfCharacterDead) || EaterId != -1)
		{
			Owner.CacheCollider.enabled = false;
		}
		else
		{
			Owner.CacheCollider.enabled = true;
		}
	}

	/// <summary>
	/// Update the skill colliders.
	/// </summary>
	private void UpdateSkillCollider()
	{
		// Only colliders on the SlingSkillCollider layer are touched; with the default override
		// they follow alive/dead, otherwise they are forced on.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (var collider in colliders)
		{
			var layer = collider.gameObject.layer;
			if (layer != LayerMask.NameToLayer("SlingSkillCollider"))
			{
				continue;
			}

			if (DisableSkillColliderIfCharacterDead)
			{
				collider.enabled = HP > 0;
			}
			else
			{
				collider.enabled = true;
			}
		}

	}

	/// <summary>
	/// Cause damage to <c>Owner</c>. <c>Attack</c> is already modified.
	/// </summary>
	/// <param name="damage">Damage.</param>
	/// <param name="flags">Damage flags.</param>
	public int DirectDamage(int damage, DAMAGE_FLAGS flags)
	{
		// Passes no seed and no combo damage, so no ±6% spread is applied.
		return DirectDamage(damage, null, flags);
	}

	/// <summary>
	/// Cause damage to <c>Owner</c> with specified attack. Defense and multiplier will be applied.
	/// </summary>
	/// <param name="attacker">カリエに対する攻撃の場合に必要</param>
	/// <param name="attack">Base attack of the character who attack based on attack rate in motion.</param>
	/// <param name="attackDirection">攻撃されたキャラクター側から見た攻撃してきた方向</param>
	/// <param name="flags">Damage flags.</param>
	public int DamageWithAttack(CharacterBase attacker, float attack, Vector3 attackDirection, int? randomSeed, DAMAGE_FLAGS flags)
	{
		var outFlags = DAMAGE_FLAGS.NONE;
		return DamageWithAttack(attacker, attack, attackDirection, randomSeed, flags, out outFlags);
	}

	public int DamageWithAttack(CharacterBase attacker, float attack, Vector3 attackDirection, int? randomSeed, DAMAGE_FLAGS flags, out DAMAGE_FLAGS out_flags)
	{
		out_flags = DAMAGE_FLAGS.NONE;

		// A critical result is added both to the caller's out_flags and to the flags passed on, so
		// DirectDamage draws the critical popup and weakness label.
		var damageResult = DamageUtils.CalculateDamage(attacker, Owner, attack, attackDirection);

		if (damageResult.IsCritical)
		{
			out_flags |= DAMAGE_FLAGS.SHOW_AS_CRITICAL;
			flags |= DAMAGE_FLAGS.SHOW_AS_CRITICAL;
		}

		return DirectDamage(damageResult.Damage, randomSeed, flags, damageResult.ComboDamage);
	}

	public int DamageWithAttack(CharacterBase attacker, float attack, int? randomSeed, DAMAGE_FLAGS flags, out DAMAGE_FLAGS out_flags)
	{
		// When no direction is given, it is derived from the attacker's and target's positions.
		Vector3 direction = StageObjectUtils.DirectionForTarget(attacker, Owner);
		return DamageWithAttack(attacker, attack, direction, randomSeed, flags, out out_flags);
	}

	public int DamageWithAttack(CharacterBase attacker, float attack, DAMAGE_FLAGS flags)
	{
		DAMAGE_FLAGS out_flags;
		// No seed, so no random spread.
		return DamageWithAttack(attacker, attack, null, flags, out out_flags);
	}

	public int DamageWithAttack(CharacterBase attacker, float attack, DAMAGE_FLAGS flags, out DAMAGE_FLAGS out_flags)
	{
		return DamageWithAttack(attacker, attack, null, flags, out out_flags);
	}

	/// <summary>
	/// Cause damage from attacker. Auto generate face.
	/// </summary>
	/// <param name="attacker">Attacker.</param>
	/// <param name="attackNumber">Attack number.</param>
	/// <param name="attackDirection"> 攻撃されたキャラクター側から見た攻撃してきた方向</param>
	/// <param name="flags">Flags.</param>
	/// <param name="out_flags">Out flags.</param>
	public int Damage(CharacterBase attacker, int attackNumber, Vector3 attackDirection, int? randomSeed, DAMAGE_FLAGS flags, out DAMAGE_FLAGS out_flags)
	{
		// A null attacker deals nothing and notifies no observers.
		if (attacker == null)
		{
			out_flags = DAMAGE_FLAGS.NONE;
			return 0;
		}

		// Observers hear of the attack before damage is computed, so they see it even if
		// DirectDamage then returns 0 for a dead or invulnerable target.
		var statusObservers = Owner.Interfaces<ICharacterStatusObserver>().ToArray();
		foreach (var observer in statusObservers)
		{
			observer.OnCharacterAttacked(attacker, attackNumber);
		}

		// ElementAtOrDefault yields 0 for an attackNumber outside AttackPowers, so an out-of-range
		// index becomes a 0-power attack instead of an exception.
		float attack = attacker.GetStats().AttackPowers.ElementAtOrDefault(attackNumber);
		return DamageWithAttack(attacker, attack, attackDirection, randomSeed, flags, out out_flags);
	}

	public int Damage(CharacterBase attacker, int attackNumber, Vector3 attackDirection, int? randomSeed, DAMAGE_FLAGS flags)
	{
		DAMAGE_FLAGS out_flags;
		return Damage(attacker, attackNumber, attackDirection, randomSeed, flags, out out_flags);
	}

	public int Damage(CharacterBase attacker, int attackNumber, Vector3 attackDirection, DAMAGE_FLAGS flags, out DAMAGE_FLAGS out_flags)
	{
		return Damage(attacker, attackNumber, attackDirection, null, flags, out out_flags);
	}

	public int Damage(CharacterBase attacker, int attackNumber, Vector3 attackDirection, DAMAGE_FLAGS flags)
	{
		DAMAGE_FLAGS out_flags;
		return Damage(attacker, attackNumber, attackDirection, null, flags, out out_flags);
	}

	public int Damage(CharacterBase attacker, int attackNumber, DAMAGE_FLAGS flags)
	{
		Vector3 attackDirection = StageObjectUtils.DirectionForTarget(attacker, Owner);
		return Damage(attacker, attackNumber, attackDirection, flags);
	}

	/// <summary>
	/// Cause damage from attacker with some rate, etc. 20 percent HP damage.
	/// </summary>
	/// <param name="percent">Percent.</param>
	/// <param name="flags">Flags.</param>
	public int PercentDamage(float percent, DAMAGE_FLAGS flags)
	{
		// Percent is clamped to 0..100 and the result truncated: MaxHP 200 at 12.3% gives 24.6,
		// dealt as 24. It goes through DirectDamage, so the dead, Muteki and DONT_DIE rules still
		// apply.
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		return DirectDamage((int)(Owner.Status.MaxHP * percent / 100.0f), flags); 
	}

	/// <summary>
	///	Recover HP.
	/// </summary>
	/// <param name="value">Value.</param>
	public virtual void Recover(int value, bool showNumber = true)
	{
		// HP is clamped to MaxHP, but the popup shows the requested value: 90/100 HP recovering 20
		// ends at 100 yet shows 20.
		HP += value;

		if(showNumber)
		{
			DamageNumbers damageNumbers = Singleton<EffectManager>.I.CreateEffect(
				Singleton<EffectManager>.I.EffectParam.Common_DamageNumbers,
				Owner.CacheTrans.position.MergeY(Owner.MaxBound.y)) as DamageNumbers;

			damageNumbers.Play(Owner.UI.EffectUIHelper, value, 0.8f, DamageNumbers.ColorTypes.RECOVER);	
		}

		ApplyHP();
	}
	
	/// <summary>
	/// Update displayed HP.
	/// </summary>
	private void ApplyHP() {
		// Ratio in 0..1 for the ring; 45 of 180 HP gives 0.25.
		float ratio = (float)HP / (float)MaxHP;
		Owner.UI.HpRing.SetHP(ratio); // Update displayed HP.
	}


	/// <summary>
	///	Percent recover from max hp. 20 percent HP recover.
	/// </summary>
	/// <param name="percent">Percent.</param>
	public void PercentRecover(float percent, bool showNumber = true)
	{
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		// Unlike PercentDamage, this rounds: MaxHP 200 at 12.3% recovers 25.
		Recover(Mathf.RoundToInt(MaxHP * percent / 100.0f), showNumber);
	}

	/// <summary>
	/// On this character's die.
	/// </summary>
	protected virtual void Die()
	{
		// HP = 0 and set IsDie.
		HP = 0;
		// Overrides call this first, so HP is 0 and IsDie is set before their own work.
		IsDie = true;


	}

	/// <summary>
	/// Spawns the damage-number effect at the height of the owner's top bound. Critical hits use
	/// the critical color and also show the weakness label. It ends with ApplyHP so the ring
	/// matches the new HP.
	/// </summary>
	public void ShowDamageUI(int damage, bool critical)
	{
		DamageNumbers damageNumbers = Singleton<EffectManager>.I.CreateEffect(
			Singleton<EffectManager>.I.EffectParam.Common_DamageNumbers,
			Owner.CacheTrans.position.MergeY(Owner.MaxBound.y)) as DamageNumbers;


		if (critical) {
			damageNumbers.Play(Owner.UI.EffectUIHelper, damage, 0.8f, DamageNumbers.ColorTypes.CRITICAL);
			Owner.UI.EffectUIHelper.ShowWeaknessLabel (Owner);
		} else {
			damageNumbers.Play(Owner.UI.EffectUIHelper, damage, 0.8f, DamageNumbers.ColorTypes.DAMAGE);
		}	

		ApplyHP();
	}

	/// <summary>
	/// Same placement as ShowDamageUI, but the combo effect receives the combo and base amounts
	/// separately.
	/// </summary>
	public void ShowDamageUIWithCombo(int baseDamage, bool critical, int comboDamage)
	{
		ComboDamageEffect damageNumbers = Singleton<EffectManager>.I.CreateEffect(
			Singleton<EffectManager>.I.EffectParam.Common_ComboDamageEffect,
			Owner.CacheTrans.position.MergeY(Owner.MaxBound.y)) as ComboDamageEffect;

		if (critical) {
			damageNumbers.Play(Owner.UI.EffectUIHelper, comboDamage, baseDamage, 0.8f, DamageNumbers.ColorTypes.CRITICAL);
			Owner.UI.EffectUIHelper.ShowWeaknessLabel (Owner);
		} else {
			damageNumbers.Play(Owner.UI.EffectUIHelper, comboDamage, baseDamage, 0.8f, DamageNumbers.ColorTypes.DAMAGE);
		}	

		ApplyHP();
	}


	/*--------------------------------------------------------------------------------------------------------*\
	|* Accessor
	\*--------------------------------------------------------------------------------------------------------*/
	public bool IsDie
	{
		get
		{
			return m_Die;
		}
		set
		{
			m_Die = value;
		}
	}

	public int HP
	{
		get
		{
			return m_HP;
		}
		set
		{
			// Every write through HP is clamped to 0..m_MaxHP: 120 with max 100 stores 100, and -5
			// stores 0.
			m_HP = value;
			//＜＝入れると体力が一定値でないと死ねなくなるバグを君は知っているか?
			m_HP = Mathf.RoundToInt(Mathf.Clamp((float)m_HP, 0, m_MaxHP));
		}
	}

	public int MaxHP
	{
		get
		{
			return m_MaxHP;
		}
		// Changing MaxHP does not re-clamp the current HP.
		set
		{
			m_MaxHP = value;
		}
	}
	
	/// <summary>
	/// Gets the normalized HP. (0.0 ~ 1.0)
	/// </summary>
	/// <value>The normalized hp.</value>
	public float NormalizedHP
	{
		get
		{
			return (float)HP / (float)MaxHP;
		}
	}
	
	public int Defense
	{
		get
		{
			return m_Defense;
		}
		set
		{
			m_Defense = value;
		}
	}

	public virtual float AttackMultiplier
	{
		get
		{
			// Buff values are percentages added to 1: an ATTACK buff of 25 gives 1.25, and -50
			// gives 0.5. DefenseMultiplier follows the same form.
			return 1.0f + Owner.Buff.GetBuffValue(BUFF_TYPE.ATTACK) / 100.0f;
		}
	}
	
	public virtual float DefenseMultiplier
	{
		get
		{
			return 1.0f + Owner.Buff.GetBuffValue(BUFF_TYPE.DEFENSE) / 100.0f;
		}
	}

	public virtual float ComboMultiplier
	{
		get {
			// Base characters get no combo scaling; subclasses may override.
			return 1.0f;
		}
	}

	public CharacterBase Eater
	{
		get
		{
			// Resolves EaterId through StageObjectManager on every read. IsEatenByMonster is true
			// only when that lookup finds a character.
			return StageObjectManager.I.GetCharacter(EaterId);
		}
	}

	public bool IsEatenByMonster
	{
		get
		{
			return Eater != null;
		}
	}
	
}
