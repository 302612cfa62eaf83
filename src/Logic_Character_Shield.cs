/*
 * Gives a character a breakable shield with its own HP and max HP, an optional HP ring and an
 * optional shield prefab. Unfolding refills HP, shows the visuals and sets the owner's Muteki
 * status. When HP reaches 0, a fold is requested and carried out in the next Update, which hides
 * the visuals and clears Muteki. OnRestored reapplies the unfolded visuals after the fields are
 * restored.
 */
using System;
using System.Linq;
using UnityEngine;

[RestorableClass]
public abstract class Logic_Character_Shield : Logic_Character_Base, ICharacterStatusObserver, ILived,IBattleCharacter, IRestorationHandler {
	[RestoreField("unfolded")]
	protected bool _unfolded;
	private bool _foldInNextUpdate;

	abstract protected float HPRingScale { get; }

	public event EventHandler MaxHPChanged;
	[RestoreField("max_hp")]
	protected int _maxHP = 1;

	public event EventHandler HPChanged;
	[RestoreField("hp")]		
	protected int _hp = 1;

	public void OnRestored() {
		if (IsUnfolded) {
			// UnfoldImpl resets HP to MaxHP, so the restored value is saved here and put back
			// afterwards.
			var hp = _hp;
			UnfoldImpl();
			HP = hp;
		} else {
			Fold();
		}
	}

	public int MaxHP {
		get {
			return _maxHP;
		}
		set {
			_maxHP = value;
			OnMaxHPChanged(EventArgs.Empty);
		}
	}
	public int HP {
		get {
			return _hp;
		}
		set {
			// Negative values are clamped to 0. Each set raises HPChanged, and a value of 0
			// requests a fold.
			_hp = Mathf.Max(value, 0);
			OnHPChanged(EventArgs.Empty);
		}
	}
	public virtual BattleCharacterStats GetStats() {
		return BattleCharacterStats.Default;
	}

	public bool IsUnfolded {
		get { return _unfolded; }
	}

	public bool IsFolded {
		get { return !_unfolded; }
	}

	public HPRing HPRing { get; private set; }
	public GameObject Shield { get; private set; }

	virtual protected string ShieldPrefabPath { get { return null; } }
	virtual protected bool UseHPRing { get { return true; } }

	public override void Init(CharacterParameter parameter) {
		if (UseHPRing && !HPRing) {
			HPRing = global::HPRing.Create(Owner.CacheTrans, Vector3.zero, HPRingScale, Owner.HPColor);
			HPRing.gameObject.name = "ShieldRing";
			HPRing.FitForCollider = false;
			HPRing.Sync(this);
		}

		if (ShieldPrefabPath != null) {
			var original = Resources.Load(ShieldPrefabPath);
			Shield = (GameObject) GameObject.Instantiate(original);
			Shield.transform.parent = Owner.CacheTrans;
			Shield.transform.localPosition = Vector3.zero;
		}
		
		// The shield starts folded: HP 0, ring and shield hidden, Muteki off.
		FoldImpl();
	}
	
	public virtual void Unfold() {
		if (IsUnfolded) {
			return;
		}

		UnfoldImpl();
	}

	/// <summary>
	/// This only sets a flag. FoldImpl runs in the next Update, and only if the shield is still
	/// unfolded at that point.
	/// </summary>
	public void Fold() {
		_foldInNextUpdate = true;
	}
	
	protected virtual void UnfoldImpl() {
		_unfolded = true;
		HP = MaxHP;
		if (HPRing) {
			HPRing.gameObject.SetActive(true);
		}
		if (Shield) {
			Shield.SetActive(true);
		}
		Owner.Status.Muteki = true;
	}
	
	protected virtual void FoldImpl() {
		_unfolded = false;
		HP = 0;
		// Cleared after HP = 0 above, because OnHPChanged sets this flag again from that
		// assignment.
		_foldInNextUpdate = false;
		if (HPRing) {
			HPRing.gameObject.SetActive(false);
		}
		if (Shield) {
			Shield.SetActive(false);
		}
		Owner.Status.Muteki = false;
	}
	
	public virtual void OnCharacterAttacked(CharacterBase attacker, int attackNumber) {
		if (!_unfolded) {
			return;
		}
		if (HP <= 0) {
			return;
		}
		// Damage is computed against this shield's stats, not the owner's. If HP drops to 0, the
		// fold happens on the next Update.
		var dmg = DamageUtils.CalculateDamage(attacker, this, attacker.GetStats().AttackPowers[attackNumber], null);
		HP -= dmg.Damage;
		Owner.Status.ShowDamageUI(dmg.Damage, false);
	}
	
	public void OnCharacterDamage(CharacterBase target, int damage) {
	}
	
	public void OnCharacterDie(CharacterBase target) {
	}

	protected virtual void OnMaxHPChanged(EventArgs e) {
		if (MaxHPChanged != null) {
			MaxHPChanged(this, e);
		}
	}

	protected virtual void OnHPChanged(EventArgs e) {
		if (HPChanged != null) {
			HPChanged(this, e);
		}
		if (HP <= 0) {
			Fold();
		}
	}
	
	void Update() {
		if (_foldInNextUpdate) {
			_foldInNextUpdate = false;
			if (IsUnfolded) {
				FoldImpl();
			}
		}
	}
}
