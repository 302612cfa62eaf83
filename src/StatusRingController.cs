/*
 * Drives one player's status ring in battle: the HP and SP gauges, weapon icon, thumbnail, skill
 * and reserve buttons, and a floating recovery number. Initialize binds the Player and sets
 * everything once. UpdateGauge refreshes it when called from outside, and Update re-evaluates the
 * buttons and the skill-button glow every frame. Button availability combines this ring's player
 * with the BattleManager's active player, the in-game input lock, the battle state and, in co-op,
 * whose turn it is. SetColor greys the ring when the player is dead.
 */
using UnityEngine;
using System.Collections;

public class StatusRingController : MonoBehaviour
{
    private Menu_ActionDialog changeMenu;  // アクションボタンを押した時に開くメニュー
    private Menu_SkillSelect skillMenu;    // スキルボタンを押した時に開くメニュー

    public Player Player { get; private set; }

    [SerializeField]
    private exSprite skillButtonSprite, skillButtonEmitSprite;
    [SerializeField]
    private UIGaugeController gauge;
    [SerializeField]
    private exSpriteAnimation weaponIcon;
    [SerializeField]
    private ParticleSystem reserveParticle, turnParticle;  // パーティクル
    [SerializeField]
    private GameObject thumbnail;  // プレイヤーのTaskForceサムネイル
    [SerializeField]
    private Material thumbMat;     // サムネイル用Material
    [SerializeField]
    private MeshRenderer[] ringMats;  // リング用Material
    [SerializeField]
    private StatusRingOrientationHandler orientationHandler;

    public StatusRingOrientationHandler OrientationHandler { get { return orientationHandler; } }
    [SerializeField]
    private exSpriteFont recoverLabel;

    //プレイヤーのTaskForceサムネイルのuvセット用
    private Vector2[] defaultUv = new Vector2[]
    {
        new Vector2(0, 0),
        new Vector2(1, 1),
        new Vector2(1, 0),
        new Vector2(0, 1)
    };
    
    public exSpriteBorder ringBgBorder;
    public EX2D_Button skillButton;          
    public EX2D_Button reserveButton;       

    void Start ()
    {
        changeMenu = GUIManager.GetMenu<Menu_ActionDialog>();
        skillMenu = GUIManager.GetMenu<Menu_SkillSelect>();
        
        if (reserveButton != null)
        {
            // Buttons start disabled; UpdateButtons enables them once their conditions hold.
            reserveButton.ButtonEnable = false;
        }
        if (skillButton != null)
        {
            skillButton.ButtonEnable = false;
        }

    }

    public void Initialize(Player player)
    {
        if (player == null)
        {
            // A ring with no player is deactivated, so its Update stops running and Player stays
            // null.
            this.gameObject.SetActive(false);
            return;
        }
        this.Player = player;
        // Player must be assigned first, because every call below reads it.
        gauge.SetHp(NormalizedHp());
        gauge.SetSp(NormalizedSp());
        UpdateSkillButtonAnim();
        UpdateButtons();
        SetWeaponIcon();
        SetPlayerThumb();
        SetColor();
    }

    // ゲージ更新用
    public void UpdateGauge()
    {
        // Nothing is refreshed while no character is active in the battle.
        if ((Player != null) && Singleton<BattleManager>.I.ActiveCharacter != null)
        {
            gauge.UpdateHp(NormalizedHp());
            // During SLING_HOLD the SP gauge shows NormalizedSkillTime instead of skill points,
            // and it is set through SetSp rather than UpdateSp.
            if (Player != null && Player.State.Current == Logic_Character_State.STATE.SLING_HOLD)
            {
                gauge.SetSp(NormalizedSp());
            }
            else
            {
                gauge.UpdateSp(NormalizedSp());
            }
            SetWeaponIcon();
            UpdateButtons();
            UpdateSkillButtonAnim();
            SetColor();
        }
    }

    // 予約ボタン・スキルボタンがアクティブかを更新(チュートリアル演出用)
    private void UpdateButtons()
    {
        // player is the battle's active player, while Player is the one this ring shows. Both are
        // needed because the skill button is only enabled on the active player's own ring.
        CharacterBase player = Singleton<BattleManager>.I.GetActivePlayer();
		
        if (player == null) 
        {
            return;
        }
        
        
        if (Player == null)
        {
            return;
        }

        bool isSkillButtonActive =
                (!Player.Status.IsDie)
                && (Player.Id == player.Id)
                && Player.State.Current == Logic_Character_State.STATE.ATTACK_HOLD
                && !GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.IsLocked
                && IsButtonControllableState();
        
        // Unlike the skill check, this reads the active player's state, not this ring's player's.
        // So any ring whose player CanReserve can be enabled while the active player is in
        // ATTACK_HOLD.
        bool isReserveButtonActive = 
                Player.CanReserve
                && player.State.Current == Logic_Character_State.STATE.ATTACK_HOLD
                && !GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.IsLocked
                && IsButtonControllableState();
        
        if (Singleton<CoopManager>.I.IsCoop)
        {
            // In co-op the reserve button is further limited to the local player's turn.
            isReserveButtonActive = isReserveButtonActive && Singleton<CoopManager>.I.IsMyTurn();
        }

        if (skillButton != null)
        {
            // Buttons are renamed by player id, e.g. "SkillButton3" for Id 3, so each ring's
            // buttons have distinct names.
            skillButton.name = "SkillButton" + Player.Id;
            skillButton.ButtonEnable = isSkillButtonActive;
        }
        if (reserveButton != null)
        {
            reserveButton.name = "ReserveButton" + Player.Id;
            reserveButton.ButtonEnable = isReserveButtonActive;
        }
    }

    // スキルPがMAXになった際にボタンをチカチカさせる
    void Update()
    {
        UpdateButtons();
        UpdateSkillButtonBlink();
    }
	
	bool IsButtonControllableState()
	{
		// Buttons are controllable only in TURN_MAIN or MANUAL_EXCHANGE_PLAYERS, or while an
		// InstructionArrow is attached to the skill button. GetComponent converts to false when no
		// such component exists.
		if(Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN
			|| Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.MANUAL_EXCHANGE_PLAYERS
           || (skillButton != null && skillButton.gameObject.GetComponent<InstructionArrow>()) ){
			return true;
		}
		
		return false;
	}

    private bool IsOpenedDialog
    {
        get
        {
            if (changeMenu.GetState() != EX2D_GUIController.State.Closed
               || skillMenu.GetState() != EX2D_GUIController.State.Closed)
            {
                return true;
            }
            return false;
        }
    }

    // SLAmax以上であるかによってボタンアニメを分岐
    private void UpdateSkillButtonAnim()
    {
        if (skillButtonSprite != null)
        {
            var atlas = skillButtonSprite.atlas;
            // Player must be non-null here; both callers reach this only after Player has been
            // set.
            if (Player.Status.IsAvailableSlingSkill())
            {
                skillButtonSprite.SetSprite(atlas, atlas.GetIndexByName("btn_skill_max"), true);
            }
            else
            {
                skillButtonSprite.SetSprite(atlas, atlas.GetIndexByName("btn_skill_empty"), true);
            }
            skillButtonSprite.Commit();
        }
    }

    //SLAmaxに挿すと光らせるやつ
    private void UpdateSkillButtonBlink()
    {
        // The glow shows only while skill points are at least 100 and Player.IsAppear is true.
        if (Player.Status.SkillPoint >= 100 && Player.IsAppear && skillButtonEmitSprite != null)
        {
            skillButtonEmitSprite.renderer.enabled = true;
            // f = |sin(π·t)| / 2 pulses between 0 and 0.5 once per second; for example, t = 0.5
            // gives 0.5 and t = 1 gives about 0.
            var f = Mathf.Abs(Mathf.Sin(3.14f*Time.time)) / 2f;
            skillButtonEmitSprite.renderer.material.SetColor("_Emission", new Color(f, f, f, f));
        }
        else if (skillButtonEmitSprite != null)
        {
            skillButtonEmitSprite.renderer.enabled = false;
        }
    }

    // 死んでいたらグレー、まだ生きていたら白にする
    private void SetColor()
    {
        var color = (Player != null && Player.Status.IsDie) ? Color.gray : Color.white;

        var sprites = transform.GetComponentsInChildren<exSprite>();
        foreach (var sprite in sprites)
        {
            sprite.color = color;
            sprite.Commit();
        }
        foreach (var ring in ringMats)
        {
            ring.material.SetColor("_Color", color);
        }
        // sharedMaterial changes the material asset itself, so every renderer using that material
        // takes the same colour.
        thumbnail.renderer.sharedMaterial.SetColor("_Color", color);

        if (Player != null)
        {
            gauge.SetHpColor(Player.HPColor);
        }
    }

    // キャラクターの使用しているWeaponの種類に応じて、Weaponアイコンを変える
    private void SetWeaponIcon()
    {
        if (Player == null) return;
        // The frame index is the weapon type's enum value, so the default animation's frames must
        // follow that enum's order.
        weaponIcon.SetFrame(weaponIcon.defaultAnimation.name, (int)Player.WeaponControl.Type);
        weaponIcon.Resume();
    }
    
    // HP割合を取得する
    private float NormalizedHp()
    {
        if (Player == null) return 1.0f;
        // Example: 30 of 120 HP gives 0.25. The division is done in float, so a MaxHP of 0 yields
        // infinity or NaN instead of throwing.
        return (float)Player.Status.HP / (float)Player.Status.MaxHP;
    }

    // SP割合を取得する
    private float NormalizedSp()
    {
        if (Player == null) return 1.0f;
        if (Player.State.Current == Logic_Character_State.STATE.SLING_HOLD)
        {
            return Player.Status.NormalizedSkillTime;
        }
        else
        {
            return Player.Status.NormalizedSkillPoint;
        }
    }

    // TaskForceサムネの表示設定
    private void SetPlayerThumb()
    {
        DynamicAtlasInfo info = DynamicAtlas.GetAtlas(ConstantAtlasName.PLAYR_THUMB);
        // Nothing changes when the atlas has no material yet or no player is bound.
        if (info.material != null && Player != null)
        {
            thumbMat.mainTexture = info.material.mainTexture;

            Mesh mesh = thumbnail.GetComponent<MeshFilter>().mesh;
            if (info.uvs.ContainsKey(Player.Id.ToString()))
            {
                // Rect entries are keyed by the player id as a string. Without an entry, the mesh
                // keeps its current uvs.
                var rect = info.uvs[Player.Id.ToString()];
                Vector2[] uv = new Vector2[defaultUv.Length];
                System.Array.Copy(defaultUv, uv, defaultUv.Length);
                for (int i = 0; i < defaultUv.Length; i++)
                {
                    // Clamping the 0/1 corners into the rect maps them onto its corners. Example:
                    // a rect with x 0.25–0.5 and y 0–0.5 turns (1,1) into (0.5,0.5) and (0,0) into
                    // (0.25,0).
                    uv[i].x = Mathf.Clamp(uv[i].x, rect.xMin, rect.xMax);
                    uv[i].y = Mathf.Clamp(uv[i].y, rect.yMin, rect.yMax);
                }
                mesh.uv = uv;
            }
        }
    }

    public void ShowRecoverEffect(int recoverHp)
    {
        if (recoverLabel == null)
        {
            return;
        }
        // Stopping earlier tweens on the label lets a new recovery restart the animation instead
        // of overlapping it.
        iTween.Stop(recoverLabel.gameObject);
        
        var textColor = new Color(58/255f, 225/255f, 26/255f, 1f);

        recoverLabel.text = recoverHp.ToString();
        Transform trans = recoverLabel.transform;
        Hashtable args = new Hashtable();
        args["from"] = 0f;
        args["to"] = 1f;
        args["time"] = 0.43f;
        // First phase, 0.43 s: the label rises from y = -20 to 0 while alpha goes from 0 to 1.
        // textColor is captured by both phases, so its value carries over between them.
        args["onupdate"] = new System.Action<float>(t =>
        {
            trans.localPosition = new Vector3(0, (1 - t) * -20, -1);
            textColor.a = t;
            recoverLabel.botColor = textColor;
            recoverLabel.topColor = textColor;
            recoverLabel.Commit();
        });
        args["easetype"] = iTween.EaseType.easeOutQuad;

        // The same Hashtable is reused for the second phase: after a 0.54 s hold, the label rises
        // 14 units and fades out over 0.33 s. oncomplete is removed so the second tween does not
        // start a third.
        args["oncomplete"] = new System.Action(() =>
        {
            args["easetype"] = iTween.EaseType.easeInQuad;
            args["onupdate"] = new System.Action<float>(t =>
            {
                trans.localPosition = new Vector3(0, t * 14, -1);
                textColor.a = 1 - t;
                recoverLabel.botColor = textColor;
                recoverLabel.topColor = textColor;
                recoverLabel.Commit();
            });
            args["time"] = 0.33f;
            args["delay"] = 0.54f;
            args.Remove("oncomplete");
            iTween.ValueTo(recoverLabel.gameObject, args);
        });
        iTween.ValueTo(recoverLabel.gameObject, args);

    }

    public void SetActiveAttention(bool active)
    {
    }
}
