/*
 * Base for destructible stage objects with an owner and hit points. The HP and MaxHP setters raise
 * change events. Damage turns an attack number into attack power, DamageUtils computes the damage,
 * and DamageByDairectDamage subtracts it and clamps HP at 0. At zero it disables the collider,
 * calls Kill, and shows a damage number. Init sets the owner, the cached rigidbody and the
 * operator.
 */
using System;
using System.Linq;
using UnityEngine;

public abstract class StageGimmickBase : StageObjectBase, ILived {
    public CharacterBase Owner { get; private set; }
    public event EventHandler MaxHPChanged;
    public event EventHandler HPChanged;

    [SerializeField]
    private int m_MaxHP = 1;
    public int MaxHP {
        get { return m_MaxHP; }
        set {
            m_MaxHP = value;
            OnMaxHPChanged(EventArgs.Empty);
        }
    }
    [SerializeField]
    private int m_HP = 1;
    public int HP {
        get { return m_HP; }
        set {
            m_HP = value;
            OnHPChanged(EventArgs.Empty);
        }
    }

    public Rigidbody CacheRigidbody { get; private set; }

    private EffectUIHelper damagenumber_helper;
    /// <summary>
    /// The helper component is added lazily, the first time a damage number is shown.
    /// </summary>
    private EffectUIHelper DamageNumberHelper {
        get {
            if (damagenumber_helper == null) {
                damagenumber_helper = gameObject.AddComponent<EffectUIHelper>();
                damagenumber_helper.Initialize(this);
            }
            return damagenumber_helper;
        }
    }

    protected virtual bool ShowHPRing {
        get { return false; }
    }

    protected virtual bool ShowDamageNumber {
        get { return true; }
    }

    public override bool CanKnockBack {
        get { return false; }
    }

    protected virtual bool IsDestroyable {
        get { return true; }
    }

    public virtual void Init(CharacterBase owner)
    {
        Owner = owner;
        CacheRigidbody = rigidbody;        
        if (ShowHPRing)
        {
            // The HP ring is created only for subclasses that override ShowHPRing to true.
            var hp_gauge = HPRing.Create(transform, new Vector3(0,0.1f,0), 2f, Color.red);
            hp_gauge.SetHP(1f);
            hp_gauge.Sync(this);
        }
        InitOperator(false);
    }

    public virtual void OnStageGimmickCollisionEnter(CharacterBase attacker, CharacterCollisionInfo info)
    {
        return;
    }

    public override int Damage(CharacterBase attacker, int attackNumber)
    {
        // ElementAtOrDefault gives 0 for an out-of-range number, so attack number 5 with three
        // powers means attack 0; the value is then rounded to an int.
        int attack = (int)Mathf.Round(attacker.GetStats().AttackPowers.ElementAtOrDefault(attackNumber));
        return DamageWithAttack(attacker, attack);
    }

	/// <summary>
	/// With dry_run set, this returns the same computed damage without changing HP.
	/// </summary>
	public int DamageWithAttack(CharacterBase attacker, int attack, bool dry_run)
    {
		if (dry_run) {
	        int damage = DamageUtils.CalculateDamage (attacker, this, attack).Damage;
			return damage;
		} else {
			return DamageWithAttack (attacker, attack);
		}
	}
    public override int DamageWithAttack(CharacterBase attacker, int attack)
    {
        int damage = DamageUtils.CalculateDamage(attacker, this, attack).Damage;
        
        DamageByDairectDamage(attacker, damage);

        return damage;
    }
    public int DamageByDairectDamage(CharacterBase attacker, int damage)
    {
        // Killing raises HPChanged twice. For example, HP 1 taking 3 goes to -2 and then to 0.
        HP -= damage;
        if (HP <= 0)
        {
            HP = 0;
            // The collider is disabled before Kill, so the dead object stops colliding.
            CacheCollider.enabled = false;
            // Kill runs each time a hit leaves HP at 0 or below, so overrides such as Bubble's
            // keep their own once-only guard.
            Kill(attacker);
        }

        // A number is shown for any damage, including zero and the killing hit.
        if (ShowDamageNumber)
        {
            var effect = Singleton<EffectManager>.I.CreateEffect(Singleton<EffectManager>.I.EffectParam.Common_DamageNumbers) as DamageNumbers;
            effect.Play(DamageNumberHelper, damage, 0.8f, DamageNumbers.ColorTypes.DAMAGE);
        }

        return damage;
    }
    /// <summary>
    /// Only builds the operation; it does not apply the damage.
    /// </summary>
    public GimmickDamageOperation CreateaDamageOperation( CharacterBase _attacker, int _damage )
    {
        var op = new GimmickDamageOperation ();
        op.attacker = _attacker;
        op.damage = _damage;
        return op;
    }
    
    /// <summary>
    /// The default Kill only removes the object from the stage.
    /// </summary>
    public virtual void Kill( CharacterBase attacker ) 
    {
		StageObjectUtils.Remove(this);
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
    }
}
