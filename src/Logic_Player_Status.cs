/*
 * Tracks the player's skill points (0 to 100) and the skill time converted from them when a sling
 * skill starts. It computes the combo multiplier from the weapon, combo count and combo buff. Each
 * change to points or time refreshes the in-game face menu. Revive moves the player off any
 * overlapping object and resets buffs, HP, skill points, state and visuals. At turn start it shows
 * help when HP is at or below half.
 */
using System.Linq;
using UnityEngine;

[RestorableClass]
public class Logic_Player_Status : Logic_Character_Status, ITurnStartHandler
{
    public Logic_Player_Status() : base() { }

    public new Player Owner
    {
        get { return (Player)base.Owner; }
    }

    protected override bool DisableColliderIfCharacterDead
    {
        get { return false; }
    }

    /// <summary>
    /// Seconds of skill time per skill point: a full 100 points gives 10 s.
    /// </summary>
    protected float m_SkillConvEfficiency = 0.1f;
    public override void Init(CharacterParameter param)
    {
        base.Init(param);
        // Skill points start from the player's parameters, after base initialisation.
        m_SkillPoint = Owner.Parameter.SkillPoint;
    }

    // 0-100
    [RestoreField("skill_point")]
    protected float m_SkillPoint = 0;

    /// <summary>
    /// Rounded for display and for the time conversion, so 99.6 reads as 100.
    /// </summary>
    public int SkillPoint
    {
        get { return Mathf.RoundToInt(m_SkillPoint); }
    }

    /// <summary>
    /// 残りスキルタイム(sec)
    /// スキル発動時にスキルポイントから変換し。以後は毎フレームタイム経過分だけ減らしていく
    /// </summary>
    /// <value>残りスキルタイム</value>
    public float SkillTime { get; private set; }

    public float NormalizedSkillTime
    {
        // Divides by the full-gauge time of 10 s, so 5 s remaining gives 0.5.
        get { return SkillTime / (100 * m_SkillConvEfficiency); }
    }

    public float NormalizedSkillPoint
    {
        get { return m_SkillPoint / 100; }
    }

    public override float ComboMultiplier
    {
        get { return GetComboRate(); }
    }

    /// <summary>
    /// Clamps the total to 0 to 100. The max notification turns true only on the call that first
    /// reaches 100 and false on any other call: 95 plus 10 gives 100 and true, and a further add at
    /// 100 gives false.
    /// </summary>
    public void AddSkillPoint(float value)
    {
        var prev = m_SkillPoint;

        m_SkillPoint += value;
        m_SkillPoint = Mathf.Clamp(m_SkillPoint, 0, 100);

        if (prev < 100 && m_SkillPoint >= 100)
        {
            NotifySkillPointMax = true;
        }
        else
        {
            NotifySkillPointMax = false;
        }

        UpdateSkillGauge();
    }

    /// <summary>
    /// スキルポイントを時間に変換する
    /// スキル発動時に呼ばれる
    /// </summary>
    /// 	
    public void ConvertSkillPointToTime()
    {
        // Uses the rounded points, so 99.6 points gives 100 × 0.1 = 10 s.
        SkillTime = SkillPoint * m_SkillConvEfficiency;
    }

    public void TickSkillTime()
    {
        // Stops at zero instead of going negative on the last frame.
        if (SkillTime - Time.deltaTime < 0)
        {
            SkillTime = 0;
        }
        else
        {
            SkillTime -= Time.deltaTime;
        }

        UpdateSkillGauge();
    }

    public bool NotifySkillPointMax { get; set; }

    /// <summary>
    /// With force, points are taken even when too few and floored at zero. The warning from
    /// IsSkillPointConsumable is still logged in that case.
    /// </summary>
    public bool ConsumeSkillPoint(float value, bool force = false)
    {
        if (IsSkillPointConsumable(value) || force)
        {
            m_SkillPoint -= value;
            if (m_SkillPoint < 0)
            {
                m_SkillPoint = 0;
            }
            UpdateSkillGauge();
            return true;
        }
        return false;
    }

    public bool IsSkillPointConsumable(float value)
    {
        if (m_SkillPoint >= value)
        {
            return true;
        }
        Debug.LogWarning("Not Enough SkillPoints");
        return false;
    }

    public const int MAX_SKILL_POINT = 100;

    public const int MIN_REQUIRE_SLINGSKILL_POINT = 100;

    /// <summary>
    /// Only a full gauge of 100 points allows the sling skill.
    /// </summary>
    public bool IsAvailableSlingSkill()
    {
        if (m_SkillPoint >= MAX_SKILL_POINT)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// COMBO数加算の倍率計算 (BUFFは含まない)
    /// </summary>
    /// <returns>The combo rate.</returns>
    private float GetComboRate()
    {
        // Example: a parameter rate of 0.2 with a 50 combo-rate buff gives 0.2 × 150 / 100 = 0.3,
        // returned as 1.3.
        var counter = Owner.ComponentCache.GetComponent<ComboCounter>(false);

        if (counter)
        {
            WeaponParameter.TYPE type = Owner.WeaponControl.Parameter.GetWeaponType();
            float rate = Owner.Parameter.GetComboRate (type, counter.ComboCount);
            // コンボ倍率BUFFを適用
            rate *= (100f + Owner.Buff.GetBuffValue(BUFF_TYPE.COMBO_RATE)) / 100f;


            return 1.0f + rate;
        }

        // Without a ComboCounter this returns 1, so the combo multiplier stays neutral.
        return 1.0f;
    }
    protected override void Die()
    {
        base.Die();

        Logging.GetLogger("root.player").LogDebug("The player `{0}' dead.", this);

        // Only an active player is added to the battle's dead-player list.
        if (Owner.gameObject.activeSelf)
        {
            Singleton<BattleManager>.I.CurrentDiePlayerList.Add(Owner);
        }
    }

    private void UpdateSkillGauge()
    {
		GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
    }

    public void Revive()
    {
        // If the player's sphere overlaps another stage object, it moves to the placeable grid
        // point nearest its current position by squared distance. With no placeable point,
        // FirstOrDefault gives the zero vector.
        if ((from obj in StageObjectUtils.StageObjectsIntersectsWith(Owner.GetSphere())
             where obj != Owner
             select obj).Any())
        {
            var pos = (from point in AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, 1, Owner.Radius)
                       select new { point, sqrDistance = (point - Owner.CacheTrans.position).sqrMagnitude }
                           into a
                           orderby a.sqrDistance
                           select a.point).FirstOrDefault();
            Owner.CacheTrans.position = pos;
	    }
        Owner.Buff.ClearBuff();
        // Restores full HP and a full skill gauge, and returns to WAIT with the dead animator flag
        // cleared.
        Owner.Status.HP = Owner.Status.MaxHP;
        Owner.Status.IsDie = false;
		Owner.Status.AddSkillPoint(MAX_SKILL_POINT);
		Owner.UI.HpRing.SetHPImmediate(1.0f);
		Owner.State.Change (Logic_Character_State.STATE.WAIT);
		Owner.CacheAnimator.SetBool( AnimatorHashes.GetHash( "Dead" ), false );

        // Friend players with an id above the second stay hidden after revival; others are shown
        // again and play the recovery effect.
        if (Owner.PlayerType == PLAYER_TYPE.FRIEND && Owner.Id > PlayerConstants.PLAYER_ID_2nd)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive (true);
            Owner.Effect.ContinueRecovery();
        }
        Owner.UI.SetAttackBaseEffect(false);
        Owner.CacheCollider.enabled = true;
    }

    #region ITurnStartHandler メンバ

    public void OnTurnStart()
    {
        // Help appears only when HP is at or below half, outside co-op and outside the first
        // battle.
        if (HP > MaxHP / 2)
        {
            return;
        }

        if( !Singleton<DataTransferManager>.I.CoopMode && !Singleton<DataTransferManager>.I.IsFirstBattle )
        {
            Singleton<TutorialManager>.I.SetHelp(0);
        }
    }

    #endregion
}
