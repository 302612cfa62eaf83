/*
 * The player character. It exposes typed views of the base logic components, skeleton bone lookups
 * and weapon-dependent hand choices. Init resolves the generator, weapon control and sling, hooks
 * the combo-link display, builds the model through UpdateWeapon, then finds bones in the generated
 * skeleton. UpdateWeapon loads body, head and weapon assets and sets the reflection behaviour of
 * attack trajectories by weapon type. On its turn the player plays the activation sound and enters
 * ATTACK_HOLD, or the eaten state if swallowed. LateUpdate clears vertical velocity every frame.
 * Squash and Unsquash share a flag so that each tween runs once per change.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Player : CharacterBase, ITurnMainHandler, IAttackAttributeEffectivenessProvider
{
    protected CharacterGenerator m_CharacterGenerator;
    protected WeaponControl m_WeaponControl;

    [SerializeField]
    private float m_ReflectJudgeRate = 0.95f;
    private Sling _sling;

    public PlayerParameter Parameter
    {
        get { return (PlayerParameter)base.Parameter; }
    }

    public Logic_Player_Effect Effect
    {
        get { return (Logic_Player_Effect)base.Effect; }
    }

    public Logic_Player_Status Status
    {
        get { return (Logic_Player_Status)base.Status; }
    }

    public Logic_Player_Sound Sound
    {
        get { return (Logic_Player_Sound)base.Sound; }
    }

    public override bool AIRequired
    {
        get { return false; }
    }

    public Sling Sling
    {
        get
        {
            return _sling;
        }
    }

    public PlayerEffectPlayer EffectPlayer
    {
        get
        {
            return ComponentCache.GetComponent<PlayerEffectPlayer>( true );
        }
    }

	public Logic_Player_Shield Shield { get; private set; }

    public bool IsAppear
    {
        get { return gameObject.activeSelf; }
    }

    public bool CanReserve
    {
        get
        {
            // Only a hidden player who is not dead can be reserved.
            return !IsAppear && !Status.IsDie;
        }
    }

    public CharacterGenerator CharacterGenerator
    {
        get
        {
            return m_CharacterGenerator;
        }
    }

    public WeaponControl WeaponControl
    {
        get
        {
            return m_WeaponControl;
        }
    }

    public float ReflectJudgeRate
    {
        get { return m_ReflectJudgeRate; }
    }

    public Transform Hip
    {
        get;
        private set;
    }

    public Transform RightHand
    {
        get;
        private set;
    }

    public Transform LeftHand
    {
        get;
        private set;
    }

    public Transform PrimaryHandNull
    {
        get
        {
            // Gloves are held on the left, so the left weapon null is primary; every other weapon
            // uses the right.
            if ( Parameter.WeaponParam.GetWeaponType() == WeaponParameter.TYPE.GLOVE )
            {
                return CharacterGenerator.LeftWeaponNull;
            }
            else
            {
                return CharacterGenerator.RightWeaponNull;
            }
        }
    }

    public Transform PrimaryHand
    {
        get
        {
            if ( Parameter.WeaponParam.GetWeaponType() == WeaponParameter.TYPE.GLOVE )
            {
                return LeftHand;
            }
            else
            {
                return RightHand;
            }
        }
    }

    public Transform SecondaryHand
    {
        // Always the hand that PrimaryHand did not pick.
        get { return PrimaryHand == RightHand ? LeftHand : RightHand; }
    }

    public override Vector3 MaxBound
    {
        get
        {
            // While swallowed, the bounds and camera distance follow the eater instead of the
            // player.
            if (Status.IsEatenByMonster)
            {
                return Status.Eater.MaxBound;
            }

            return new Vector3(1.2f, 1.8f, 1.2f);
        }
    }

    public override float CameraDistance
    {
        get
        {
            if (Status.IsEatenByMonster)
            {
                return Status.Eater.CameraDistance;
            }
            else
            {
                return base.CameraDistance;
            }
        }
    }

	public ComboCounter ComboCounter
	{
		get { return ComponentCache.GetComponent<ComboCounter>(true); }
	}

    #region CharacterBase

    public override BattleCharacterStats GetStats()
    {
        var stats = base.GetStats();

        // Replaces the attack powers with the single weapon attack power and makes this object
        // answer attribute effectiveness.
        stats.AttackPowers = new[] { Parameter.WeaponParam.AttackPower };

		stats.AttackAttributeEffectivenessProvider = this;

        return stats;
    }

	// 炎属性を半減（仮）
	public float GetEffectiveness( AttackAttributes attributes )
	{
		// Fire attacks deal half when a FireResistance component is present; every other case
		// gives 1.
		if ((attributes & AttackAttributes.Fire) == AttackAttributes.Fire && GetComponent<FireResistance>())
		{
			return 0.5f;
		}
		return 1.0f;
	}

    protected override void Init( CharacterParameter chara )
    {
        // These references must be set before UpdateWeapon, which uses the generator and weapon
        // control.
        m_CharacterGenerator = GetComponentInChildren<CharacterGenerator>();
        m_WeaponControl = GetComponent<WeaponControl>();
        _sling = GetComponent<Sling>();

		// On a combo link the counter already holds the new count, so the menu counts up from
		// count minus inherited to count: 12 with 5 inherited runs from 7 to 12.
		ComboCounter.ComboCountInheritFrom += ( object sender, ComboCountInheritEventArgs e ) =>
		{
			UI.EffectUIHelper.ShowComboLinkLabel( this );
			UI.ComboUI.InheritBulletEffectTo( e.OtherCounter.GetComponent<Player>(), e.InheritCount );

			int before = ComboCounter.ComboCount - e.InheritCount;
			int after = ComboCounter.ComboCount;

			GUIManager.GetMenu<Menu_FaceInGame>().PlayComboLinkCountUpTo( before, after );
		};

		UpdateWeapon();

        // The bone paths point into the generated skeleton, so they are looked up only after
        // UpdateWeapon has built the model.
        Hip = CacheTrans.Find("Model/Skeleton(Clone)/chr_null/Hips/Hips_root");
        RightHand = CacheTrans.Find("Model/Skeleton(Clone)/chr_null/Hips/Spine/Spine1/Spine2/RightArm/RightForeArm/RightHand");
        LeftHand = CacheTrans.Find("Model/Skeleton(Clone)/chr_null/Hips/Spine/Spine1/Spine2/LeftArm/LeftForeArm/LeftHand");

		Renderer[] renderers = m_CharacterGenerator.SkeletonClone.GetComponentsInChildren<Renderer>();

		CharacterModelUtil.CheckAndSetRarefyShader(Parameter.BodyPath, renderers, false);
		CharacterModelUtil.CheckAndSetRarefyShader(Parameter.HeadPath, renderers, false);
		CharacterModelUtil.CheckAndSetRarefyShader(Parameter.WeaponParam.Name, renderers, false);

		// Co-op battles attach a TimeoutTurnSkip component.
		if( Singleton<DataTransferManager>.I.CoopMode )
		{
			var timeoutTurnSkip = gameObject.AddComponent<TimeoutTurnSkip>();
		}
	}

    public override ICharacterAI AddAI()
    {
        // The input component is removed before the AI is added, so the two do not both drive the
        // player.
        Destroy(GetComponent<Logic_Player_Input>());
        return gameObject.AddComponent<PlayerAI>();
    }

    protected override void OnInitLogics()
    {
        ApplyPassiveSkills();
    }

    #endregion

    private void Awake()
    {
        Shield = GetComponent<Logic_Player_Shield>();
    }

    private void OnDisable()
    {
        // Resets scale whenever the object is disabled, so a squash tween does not carry over.
        CacheTrans.localScale = Vector3.one;
    }

    private void LateUpdate()
    {
        // Clears vertical velocity after each frame, keeping the player's movement horizontal.
        Vector3 velocity = CacheRigidbody.velocity;
        CacheRigidbody.velocity = new Vector3(velocity.x, 0f, velocity.z);
    }

    public void ChangeSkillMode(PLAYER_SKILL_MODE skillMode)
    {
        // Each mode changes state and then refreshes the face menu. Any mode other than the two
        // sling modes goes to ATTACK_HOLD.
        switch (skillMode)
        {
            case PLAYER_SKILL_MODE.SLING_SKILL:
                State.Change(Logic_Character_State.STATE.SLING_HOLD);
                GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
                break;
            case PLAYER_SKILL_MODE.ALL_SLING_SKILL:
                State.Change(Logic_Character_State.STATE.ALL_SLING_SKILL);
                GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
                break;
            default:
                State.Change(Logic_Character_State.STATE.ATTACK_HOLD);
                GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
                break;
        }
    }

    #region ITurnMainHandler メンバ

    /// <summary>
    /// Stops repeated Squash or Unsquash calls from restarting their tweens or effects.
    /// </summary>
    private bool _squashed;
    public void Squash( bool effect )
    {
        if ( _squashed )
        {
            return;
        }
        _squashed = true;
        // Flattens to 1.5 × 0.5 × 1.5 over 0.2 s; Unsquash springs back to unit scale over 1 s.
        iTween.ScaleTo ( gameObject, iTween.Hash ( "scale", new Vector3 ( 1.5f, 0.5f, 1.5f ), "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad ) );
        if( effect )
        {
            Effect.SquashEffect();
        }
    }

    public void Unsquash( bool effect )
    {
        if ( !_squashed )
        {
            return;
        }
        _squashed = false;
        iTween.ScaleTo ( gameObject, iTween.Hash ( "scale", Vector3.one, "time", 1.0f, "easetype", iTween.EaseType.easeOutElastic ) );
        if ( effect )
        {
            Effect.UnsquashEffect();
        }
    }

    public override void OnTurnMain()
    {
        Sound.ActivatedSound();

        // A swallowed player still gets a state operation, so it can enter the eaten state instead
        // of ATTACK_HOLD.
        if (Status.IsEatenByMonster)
        {
            // ターンがきた場合、モンスターに食べられて操作できなくても
            // 子状態になれるように
            Operator.ExecuteOperations(new CharacterStateOperation() { State = Logic_Character_State.STATE.EATEN_BY_MONSTER });
        }
        else
        {
            Operator.ExecuteOperations( new CharacterStateOperation() { State = Logic_Character_State.STATE.ATTACK_HOLD } );

            Unsquash( true );

        }

        // The base turn logic runs after the sound and state operation.
        base.OnTurnMain();
    }

    public void SetWeaponLayer(string name)
    {
        // Reads WeaponControl through GetComponent instead of the cached field; missing weapons
        // are skipped.
        GameObject weapon = GetComponent<WeaponControl>().Weapon;

        if (weapon)
        {
            weapon.SetLayer(name);
        }
    }

    #endregion

    private void ApplyPassiveSkills()
    {
        // Applies every passive skill of every type, one call per skill and rate.
        foreach ( var pair in PassiveSkillUtils.GetPassiveSkills( Parameter.Skills ) )
        {
            var type = pair.Key;
            var skills = pair.Value;
            foreach ( var skill in skills )
            {
                Debug.Log ( string.Format ( "apply skill:{0} rate:{1}", type, skill.rate ) );
                PassiveSkillUtils.ApplyPassiveSkill ( type, this, skill.rate );
            }
        }
    }

    public void UpdateWeapon()
    {
        // The weapon control is updated before the model is generated, because the motion set
        // below uses its Type.
        m_WeaponControl.Parameter = Parameter.WeaponParam;
        m_WeaponControl.Init( Parameter, this );

        // Each asset comes from the resource manager when it is cached there, and from
        // Resources.Load otherwise.
        var bodyRes = ResourceManager.I.GetResource ( Parameter.BodyPath );
        Object body;
        if ( bodyRes != null )
        {
            body = bodyRes.Resource;
        }
        else
        {
            body = Resources.Load ( Parameter.BodyPath );
        }
        var headRes = ResourceManager.I.GetResource ( Parameter.HeadPath );
        Object head;
        if ( headRes != null )
        {
            head = headRes.Resource;
        }
        else
        {
            head = Resources.Load ( Parameter.HeadPath );
        }
        var weaponRes = ResourceManager.I.GetResource ( Parameter.WeaponParam.Name );
        Object weapon;
        if ( weaponRes != null )
        {
            weapon = weaponRes.Resource;
        }
        else
        {
            weapon = Resources.Load ( Parameter.WeaponParam.Name );
        }
        Model = m_CharacterGenerator.Generate ( body, head, weapon, true ).transform;
        m_CharacterGenerator.SetMotion( m_WeaponControl.Type );
        m_CharacterGenerator.SetEyeType( Parameter.IsMan, Parameter.EyeType, false );

		AttackTrajectoryController attackTrajectoryController = ComponentCache.GetComponent<AttackTrajectoryController>( false );
		// Blade and glove reflect, hammer and rod stop, lance goes through. Any other weapon type
		// throws, but only when a trajectory controller exists.
		if ( attackTrajectoryController )
		{
			WeaponParameter.TYPE type = Parameter.WeaponParam.GetWeaponType ();
			if ( type == WeaponParameter.TYPE.BLADE || type == WeaponParameter.TYPE.GLOVE )
			{
				attackTrajectoryController.ReflectionType = AttackReflectionType.Reflection;
			}
			else if ( type == WeaponParameter.TYPE.HAMMER || type == WeaponParameter.TYPE.ROD )
			{
				attackTrajectoryController.ReflectionType = AttackReflectionType.Stop;
			}
			else if ( type == WeaponParameter.TYPE.LANCE )
			{
				attackTrajectoryController.ReflectionType = AttackReflectionType.GoingThrough;
			}
			else
			{
				throw new System.InvalidOperationException ();
			}
		}
    }
}
