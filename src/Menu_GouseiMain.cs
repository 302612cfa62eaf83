/*
 * Drives the result screen shown after combining equipment and after evolving it, which is staged
 * over a 3D scene built by the gacha controller. DispGouseiResult and DispEvolveResult each pick
 * or build a character, load its resources plus the equipment model, then run a coroutine:
 * GouseiEvent counts experience up level by level, and EvolveEvent cross-fades the base model into
 * the evolved one. Two flags and two swappable callbacks, onEscape and onScreenTapped, route taps
 * and the back action. A tap can skip the combine count-up, and the back transition is only armed
 * once a sequence reaches its escape stage.
 */
using UnityEngine;
using System.Collections;
using DorrezoWide;
using DorrezoWide.EX2D;
using System.Collections.Generic;
using System.Linq;

public class Menu_GouseiMain : EX2D_GUIController
{
    private const float ANIMATION_TIME = 3f;
    [SerializeField]
    private RuntimeAnimatorController evolve_motioncontroller;

    public GameObject GoseiResult = null;
    public GameObject GoseiResult_Exp = null;
    public GameObject GoseiResult_Level = null;
    public GameObject GoseiResult_Menu = null;
    public GouseiResultSuccessfulMessage GoseiResult_Successfull = null;

    private const int BASE_MODEL_INDEX = 0;
    private const int EVOLVE_MODEL_INDEX = 1;
    private const int MODEL_MAX_NUM = 2;

    /// <summary>表示するレベルアップ演出アニメーション</summary>
    [SerializeField]
    private RotateAnimationPlayer m_LevelUpAnimation;

    /// <summary>結果経験値ゲージ</summary>
    [SerializeField]
    private GaugeController m_CompoResultGauge;

    /// <summary>装備品名称</summary>
    [SerializeField]
    private TextMesh m_EquipName;

    /// <summary>
    /// Combine result data; GouseiEvent and OnGouseiAnimationFinished read its compo, leveling and
    /// mannequin lists, so it must be set before DispGouseiResult.
    /// </summary>
    private CompoModel m_CompoModel;
    public CompoModel CompoModel { get { return m_CompoModel; } set { m_CompoModel = value; } }

    /// <summary>
    /// Equipment as it was before combining or evolving; cleared at the end of
    /// OnGouseiAnimationFinished.
    /// </summary>
    private EquipmentModel m_BaseEquipment;
    public EquipmentModel BaseEquipment { get { return m_BaseEquipment; } set { m_BaseEquipment = value; } }

    public EvolveModel m_EvolveModel;
    private CharaModels m_CharaModels;
    public CharaModels CharaModels { get { return m_CharaModels; } set { m_CharaModels = value; } }

    public int GainedExp
    {
        // Experience added by the combine, taken as the after value minus the before value; for
        // example 1200 - 800 gives 400. Both CompoModel and BaseEquipment must be set when this is
        // read.
        get { return m_CompoModel.compo.currentExperience - BaseEquipment.currentExperience; }
    }

    public TextMesh _nowValueText;
    public TextMesh _endValueText;

    public CountUpTextMesh _nextLevelText;
    public TextMesh EvolvedSrcName;
    public TextMesh EvolvedDestName;

    /// <summary>合成演出中か。</summary>
    private bool isPlayingGouseiAnimation = false;

    /// <summary>カメラ移動アニメーション中か。</summary>
    private bool isPlayingCameraAnimation = false;

    private System.Action onEscape = null;
    private System.Action onScreenTapped = null;

    private CountUpExSpriteFont _gotExpLavel = null;
    private CountUpExSpriteFont GotExpLavel
    {
        get
        {
            // The lookup of the ExpNum child runs only on first access and the component is cached
            // afterwards.
            if (!_gotExpLavel)
                _gotExpLavel = GoseiResult_Exp.transform.FindChild("ExpNum").GetComponent<CountUpExSpriteFont>();

            return _gotExpLavel;
        }
    }

    protected override void LoadAPIData()
    {
        // Both result panels start hidden before loading; GouseiEvent turns them on when the
        // count-up begins.
        GoseiResult.SetActive(false);
        GoseiResult_Successfull.gameObject.SetActive(false);

        base.LoadAPIData();
    }

    protected override void OnPreClose()
    {
        GUIManager.CloseFooter();
    }

    private Vector3 touchStartPosition = Vector3.zero;
    private bool isDragging = false;
    protected override bool OnTouchBegan(Vector3 inputPosition)
    {
        touchStartPosition = inputPosition;
        return base.OnTouchBegan(inputPosition);
    }
    protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        if (isDragging)
        {
            return false;
        }
        // The drag threshold scales with screen width from 5 pixels at a width of 480; at a width
        // of 1080 it is 5 * 1080 / 480 = 11.25 pixels.
        float maxTouchMoveThreshold = 5f * Screen.width / 480f;
        if (Mathf.Abs(inputPosition.x - touchStartPosition.x) > maxTouchMoveThreshold
            || Mathf.Abs(inputPosition.y - touchStartPosition.y) > maxTouchMoveThreshold)
        {
            // Once set, the rest of the touch counts as a drag and further moves return early
            // until OnTouchEnded resets the flag.
            isDragging = true;
        }
		
        return base.OnTouchMoved(inputPosition, deltaPosition);
    }

    protected override bool OnTouchEnded(Vector3 inputPosition)
    {
        // Only a touch that never passed the threshold counts as a tap.
        if (!isDragging)
        {
            OnScreenTapped();
        }
        isDragging = false;
		
        return base.OnTouchEnded(inputPosition);
    }

    public void HideUI()
    {
        GoseiResult.SetActive(false);
    }

    public void ShowUI()
    {
    }

    protected override void OnUpdateSub()
    {
        base.OnUpdateSub();
    }

    /// <summary>
    /// 結果画面のシンボル(魂・魄・骸 + 矢印)を設定する。
    /// </summary>
    public void SetupResultSymbol()
    {
        GameObject equipSymbol = this.GoseiResult_Menu;
        // The symbol sprite is looked up on each call; an equipment type other than the three
        // listed keeps whatever sprite is already set.
        exSprite symbolSprite = equipSymbol.transform.FindChild("Symbol").GetComponent<exSprite>();
        switch (m_CompoModel.GetEquipmentType())
        {
            case EQUIPMENT_TYPE.WEAPON:
                symbolSprite.SetSprite(symbolSprite.atlas, symbolSprite.atlas.GetIndexByName("gousei_icon_ATK"));
                break;
            case EQUIPMENT_TYPE.BODY:
                symbolSprite.SetSprite(symbolSprite.atlas, symbolSprite.atlas.GetIndexByName("gousei_icon_DEF"));
                break;
            case EQUIPMENT_TYPE.HEAD:
                symbolSprite.SetSprite(symbolSprite.atlas, symbolSprite.atlas.GetIndexByName("gousei_icon_HP"));
                break;
        }
        // Commit applies the new sprite choice to the exSprite.
        symbolSprite.Commit();
    }

    /// <summary>「レベルアップ！」演出を開始する。</summary>
    private void StartLevelUpTextAnimation()
    {
        m_LevelUpAnimation.Play();
    }

    private Transform m_ResultLevelRoot;
    private Transform m_ResultLevelMax;
    private exSpriteFont m_ResultLevelValue;
    private void SetResultLevel(int now_lvl, int max_lvl)
    {
        // The three child references are found once and cached; GoseiResult_Level must be assigned
        // before the first call.
        if (m_ResultLevelRoot == null)
        {
            m_ResultLevelRoot = GoseiResult_Level.transform;
        }
        if (m_ResultLevelMax == null)
        {
            m_ResultLevelMax = m_ResultLevelRoot.FindChild("LevelMax");
        }
        if (m_ResultLevelValue == null)
        {
            m_ResultLevelValue = m_ResultLevelRoot.FindChild("LevelNum").GetComponent<exSpriteFont>();
        }

        // At or above the cap, the LevelMax marker replaces the number. Each call plays a sound,
        // including the call that shows the starting level.
        if (now_lvl >= max_lvl)
        {
            m_ResultLevelMax.gameObject.SetActive(true);
            m_ResultLevelValue.renderer.enabled = false;
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiLevelMax);
        }
        else
        {
            m_ResultLevelMax.gameObject.SetActive(false);
            m_ResultLevelValue.renderer.enabled = true;
            m_ResultLevelValue.text = now_lvl.ToString();
            m_ResultLevelValue.Commit();
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiLevelUp);
        }
    }

    /// <summary>
    /// 結果経験値ゲージアニメーションの長さを計算する。
    /// </summary>
    /// <returns>The result exp gauge animation duration.</returns>
    /// <param name="index">Index.</param>
    /// <param name="start">Start.</param>
    /// <param name="end">End.</param>
    /// <param name="max">Max.</param>
    private float CalculateResultExpGaugeAnimationDuration(int index, int start, int end, int max)
    {
        float durationForInitialIndex = 0.75f;
        float durationScaleFactor = 0.7f;
        float minimumDuration = 0.3f;
        // The per-step time decays toward a 0.3 s floor, starting from 0.75 s at index 0; index 1
        // gives 0.45 * 0.7 + 0.3 = 0.615 s. It is then scaled by the share of the bar covered, so
        // start 0, end 50, max 100 at index 0 gives 0.75 * 0.5 = 0.375 s.
        float currentDuration = (durationForInitialIndex - minimumDuration) * Mathf.Pow(durationScaleFactor, index) + minimumDuration;
        return currentDuration * ((float)(end - start) / (float)max);
    }
    private void OnScreenTapped()
    {
        // While the combine count-up runs, a tap goes to onScreenTapped, which GouseiEvent sets to
        // skip to the final values. Otherwise, once the camera move has finished, a tap acts like
        // the back action.
        if (isPlayingGouseiAnimation)
        {
            if (onScreenTapped != null)
            {
                onScreenTapped();
            }
        }
        else if (!isPlayingCameraAnimation)
        {
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Click);
            OnEscape();
        }
    }
    private void OnEscapeGousei()
    {
        // During a tutorial step that matches this menu, leaving is blocked unless that step
        // allows both control and escape.
        if (Singleton<UITutorialManager>.I != null && Singleton<UITutorialManager>.I.Current != null && Singleton<UITutorialManager>.I.IsMatchMenu(this.GetType()))
        {
            if (!Singleton<UITutorialManager>.I.Current.isEnableControll || !Singleton<UITutorialManager>.I.Current.isEnableEscape)
            {
                return;
            }
        }
        GUIManager.GetMenu<Menu_GouseiPowderSpawn>().Close();
        // Returns to Menu_Kyoka on the bg_party background; the equipment detail panel and face
        // menu are closed in the first callback passed to Transition.
        Singleton<GUIBgManager>.I.Transition(
             this
            , GUIManager.GetMenu<Menu_Kyoka>()
            , delegate
            {
                GUIManager.GetMenu<Menu_GachaEquipmentDetail>().ClosePanel();
                GUIManager.GetMenu<Menu_Face>().Close();
            }, delegate
            {
            }
             , "bg_party"
        );
        // Clearing the handler makes further escapes do nothing, so the transition cannot start
        // twice.
        onEscape = null;
    }
    private void OnEscapeEvolve()
    {
        // Same transition as the combine path, but it returns to Menu_Shinka.
        Singleton<GUIBgManager>.I.Transition(
             this
            , GUIManager.GetMenu<Menu_Shinka>()
            , delegate
            {
                GUIManager.GetMenu<Menu_GachaEquipmentDetail>().ClosePanel();
                GUIManager.GetMenu<Menu_Face>().Close();
            }, delegate
            {
            }
             , "bg_party"
        );
        onEscape = null;
    }
    public override void OnEscape()
    {
        if (onEscape != null)
        {
            onEscape();
        }
    }
    private void OnReturnHome()
    {
        GUIManager.GetMenu<Menu_GouseiPowderSpawn>().Close();
    }
    /// <summary>
    /// Picks the character shown wearing the result. It prefers the one whose charaId matches the
    /// equipment's equipCharaId and falls back to the leader. If that character fails the
    /// equipment's gender, and the gender is not UNKNOWN, it takes the first character of that
    /// gender.
    /// </summary>
    private CharaModel CreateResultModel(EquipmentModel target_Equipment,List<EquipmentModel> mannequinModels)
    {
        var s_gender = (GENDER)target_Equipment.gender;
        var s_model = m_CharaModels.charas.Find(c => c.charaId == target_Equipment.equipCharaId);
        if (s_model == null)
        {
            s_model = m_CharaModels.GetLeader();
        }
        s_model = s_model.Clone();
        // When no owned character has the needed gender, a mannequin is built. The weapon comes
        // from any mannequin at position 1, while head and body come from the matching gender at
        // positions 2 and 3. First throws if no such entry exists, so the list must hold them.
        if (!s_model.TestGender(s_gender) && s_gender != GENDER.UNKNOWN)
        {
            int index_ = m_CharaModels.charas.FindIndex(c => c.TestGender(s_gender));
            if (index_ >= 0)
            {
                s_model = m_CharaModels.charas[index_].Clone();
            }
            else
            {
                s_model = new CharaModel();
                s_model.avatar = new AvatarModel();
                s_model.avatar.face = s_gender == GENDER.MALE ? "m1" : "f1";
                s_model.weapon = mannequinModels.Where(c => c.position == 1).First().ToWeaponModel();
                s_model.head = mannequinModels.Where(c => c.gender == (int)s_gender && c.position == 2).First().ToHeadModel();
                s_model.body = mannequinModels.Where(c => c.gender == (int)s_gender && c.position == 3).First().ToBodyModel();
            }
        }
        return s_model;
    }
    public void DispEvolveResult()
    {
        // Both handlers stay null until EvolveEvent finishes, so escape does nothing during the
        // evolve sequence.
        onEscape = null;
        onScreenTapped = null;

        // フッターを閉じる。
        GUIManager.CloseFooter();

        var s_model = CreateResultModel(m_EvolveModel.evolve, m_EvolveModel.mannequinModels);
        var loads = new List<LoadCommand>();
        loads.AddRange(s_model.GetLoadCommandList());
        // The %s placeholder in the model path is filled with the chosen face; the evolved item's
        // path is written back into the model, while the base path is only replaced for the load
        // command.
        m_EvolveModel.evolve.model = m_EvolveModel.evolve.model.Replace("%s", s_model.avatar.face);
        loads.Add(new LoadCommand(m_EvolveModel.evolve.model, m_EvolveModel.evolve.modelVersion));
        loads.Add(new LoadCommand(m_BaseEquipment.model.Replace("%s", s_model.avatar.face), m_BaseEquipment.modelVersion));

        var s_gachaController = Singleton<GUIBgManager>.I.GetGachaController();
        Singleton<ResourceManager>.I.Load
        (
            loads, delegate (Dictionary<string, ResourceHolder> holders)
            {
                s_gachaController.ReserveResource(holders);
                // The sequence starts only after every load command has finished and the holders
                // are reserved on the gacha controller.
                StartCoroutine(EvolveEvent(s_model, holders));
            },
            null
        );
    }
    private IEnumerator EvolveEvent(CharaModel chara_model, Dictionary<string, ResourceHolder> holders)
    {
        // ガシャ目玉演出。
        var eff = GUIManager.GetSpawner<GachaEffectSpawner>().SpawnInstantEffect(
            MasterContents.gacha.kaikaku_start, 4.0f, transform.position);

        // ガシャ施設を生成する。
        var gachaController = Singleton<GUIBgManager>.I.GetGachaController();
        var gachaCamera = gachaController.GetChildCamera();
        // The spawned array is read as base model at index 0 and evolved model at index 1,
        // matching the index constants.
        var spawn = gachaController.SpawnGacha(holders, chara_model, m_BaseEquipment, m_EvolveModel.evolve);
        var evolveModels = new GameObject[MODEL_MAX_NUM];
        var evolveMaterials = new List<Material>();
        var targetWeapon_type = WeaponParameter.TYPE.NONE;

        evolveModels[BASE_MODEL_INDEX] = spawn[0];
        evolveModels[EVOLVE_MODEL_INDEX] = spawn[1];

        // アイテム・キャラクターのウェポンタイプにより
        // A character here carries one weapon, so its type counts for every equipment position.
        targetWeapon_type = chara_model.weapon.ToWeaponParameter().GetWeaponType();

        // ウェポンタイプにより最終進化武器モデルを決める。
        switch (targetWeapon_type)
        {
            case WeaponParameter.TYPE.BOW: spawn[1].transform.FindChild("BowModel").renderer.enabled = true; break;
            case WeaponParameter.TYPE.SWORD: spawn[1].transform.FindChild("SwordModel").renderer.enabled = true; break;
            case WeaponParameter.TYPE.AXE: spawn[1].transform.FindChild("AxeModel").renderer.enabled = true; break;
            case WeaponParameter.TYPE.ROD: spawn[1].transform.FindChild("RodModel").renderer.enabled = true; break;
            case WeaponParameter.TYPE.NONE: spawn[1].transform.FindChild("BowModel").renderer.enabled = true; break;
        }

        // コントローラーにシェイダーを設定する。
        var fromShader = Shader.Find("DorrezoShader/OutLine/Lightmap-VertexlitOutline");
        // Every base and evolved mesh material using the outline shader is switched to the other
        // shader before the fade; materials using other shaders are left as they are.
        var toShader = Shader.Find("Custom/Nature/Lightmap OutlineSDonly");
        {
            var renderers = evolveModels[0].GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                var material = renderer.material;
                if (material.shader == fromShader)
                {
                    material.shader = toShader;
                    evolveMaterials.Add(material);
                }
            }
        }


		{
            var skinnedMeshRenderers = evolveModels[1].GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < skinnedMeshRenderers.Length;i++ )
			{
				var skinnedMeshRenderer = skinnedMeshRenderers[i];
				var material = skinnedMeshRenderer.material;
                // Shaderの差し替えを行います。
				if (material.shader == fromShader)
				{
					material.shader = toShader;
					evolveMaterials.Add(material);
				}
			}

        }

        var uiPlayer_baseEquipment = evolveModels[BASE_MODEL_INDEX].GetComponent<UIPlayer>();
        var uiPlayer_evolveEquipment = evolveModels[EVOLVE_MODEL_INDEX].GetComponent<UIPlayer>();

        CWReplace targetName = uiPlayer_evolveEquipment.GetCWReplaceById("loop01");
        // The motion-end callbacks rename the evolved model's loop01 replace entry to loop05, or
        // to loop00 for a rod. D2 pads to two digits, so 5 becomes 05.
        int loopValue = targetWeapon_type != WeaponParameter.TYPE.ROD ? 5 : 0;
        // The base model plays a different motion for each equipment position. When that motion
        // ends, the level and before/after values for the evolve are shown.
        switch ((EQUIPMENT_TYPE)m_BaseEquipment.position)
        {
            case EQUIPMENT_TYPE.HEAD:
                uiPlayer_baseEquipment.PlayMotion(CharaMotionDefine.ActKeyName.attack01, LayerMaskDef.NONE, null, null,
                delegate ()
                {
                    SetResultLevel(m_EvolveModel.evolve.level, m_EvolveModel.evolve.maxLevel);
                    _nowValueText.text = m_BaseEquipment.GetMainValue().ToString();
                    _endValueText.text = m_EvolveModel.evolve.GetMainValue().ToString();
                    targetName.id = "loop" + loopValue.ToString("D2");
                });
                break;
            case EQUIPMENT_TYPE.BODY:
                uiPlayer_baseEquipment.PlayMotion(CharaMotionDefine.ActKeyName.hurt01, LayerMaskDef.NONE, null, null,
                    delegate ()
                    {
                        SetResultLevel(m_EvolveModel.evolve.level, m_EvolveModel.evolve.maxLevel);
                        _nowValueText.text = m_BaseEquipment.GetMainValue().ToString();
                        _endValueText.text = m_EvolveModel.evolve.GetMainValue().ToString();
                        targetName.id = "loop" + loopValue.ToString("D2");
                    });
                break;
            case EQUIPMENT_TYPE.WEAPON:
                uiPlayer_baseEquipment.PlayMotion(CharaMotionDefine.ActKeyName.down01, LayerMaskDef.NONE, null, null,
                    delegate ()
                    {
                        SetResultLevel(m_EvolveModel.evolve.level, m_EvolveModel.evolve.maxLevel);
                        _nowValueText.text = m_BaseEquipment.GetMainValue().ToString();
                        _endValueText.text = m_EvolveModel.evolve.GetMainValue().ToString();
                        targetName.id = "loop" + loopValue.ToString("D2");
                    });
                break;
        }

        // The evolved model's animator stays off for the rest of the sequence.
        uiPlayer_evolveEquipment.animator.enabled = false;

        var fx_Preevolve = uiPlayer_baseEquipment.transform.FindChild("FX/shinka_start").GetComponent<GFX8>();
        fx_Preevolve.Play(0, 0, 0);
        fx_Preevolve.SetLoop(false);

        // Wait times set the pace: 1.6 s of start effect, then 1.0 s of arrow effect, then the
        // fade.
        yield return new WaitForSeconds(1.6f);

        var fx_Arrow = uiPlayer_baseEquipment.transform.FindChild("FX/shinka_shape").GetComponent<GFX8>();
        fx_Arrow.Play(0,0,0);
        fx_Arrow.SetLoop(false);

        yield return new WaitForSeconds(1.0f);

        var baseEquipmentRenderers = uiPlayer_baseEquipment.transform.GetComponentsInChildren<MeshRenderer>();
        var baseEquipmentRender_tmpMaterialList = new List<Material>();
        for (int i = 0; i < baseEquipmentRenderers.Length; i++)
        {
            var baseEquipment_renderer = baseEquipmentRenderers[i];
            var baseEquipment_material = baseEquipment_renderer.material;
            baseEquipmentRender_tmpMaterialList.Add(baseEquipment_material);
        }

        var evolveRenderers = uiPlayer_evolveEquipment.transform.GetComponentsInChildren<MeshRenderer>();
        var evolveRender_tmpMaterialList = new List<Material>();
        for (int i = 0; i < evolveRenderers.Length; i++)
        {
            var evolve_renderer = evolveRenderers[i];
            // This mesh is left out so that the evolved list lines up one to one with the base
            // materials.
            if (evolve_renderer.renderer.name == "Equip.main2_Polygon(Clone)")
                continue;
            var evolve_material = evolve_renderer.material;
            evolveRender_tmpMaterialList.Add(evolve_material);
        }

        // The fade pairs materials by index, so the counts must match; otherwise the coroutine
        // ends here, and the name display and escape handler are never set.
        if (baseEquipmentRender_tmpMaterialList.Count != evolveRender_tmpMaterialList.Count)
            yield break;

        float time = 0.75f;
        float a = 0.0f;
        // All paired fades measure time from this one start, and they share the captured a, so
        // every pair moves in step.
        float start = Time.time;

        if (Singleton<Sounds>.I != null)
            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiEvolve);

        for (int i = 0; i < baseEquipmentRender_tmpMaterialList.Count; i++)
        {
            var baseEquipment_material = baseEquipmentRender_tmpMaterialList[i];
            var evolve_material = evolveRender_tmpMaterialList[i];

            StartCoroutine(
                Tweening.Do(
                    delegate ()
                    {
                        a = time;
                    },
                    delegate ()
                    {
                        // The base fades out while the evolved model fades in; the alphas always
                        // add to 1. a is the time left of the fade.
                        a = Mathf.Max(0.0f, start + time - Time.time);
                        // Example: 0.3 s in, a = 0.45, so the evolved alpha is 0.3 / 0.75 = 0.4
                        // and the base alpha is 0.6.
                        baseEquipment_material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (time - a) / time);
                        evolve_material.color = new Color(1.0f, 1.0f, 1.0f, (time - a) / time);
                    },
                    time, Easing.InQuadratic));
        }

        yield return new WaitForSeconds(time);

        EvolvedSrcName.text = m_BaseEquipment.name;
        EvolvedDestName.text = m_EvolveModel.evolve.name;

        var evolvedFX = uiPlayer_evolveEquipment.transform.FindChild("FX/shinka_successful").GetComponent<GFX8>();
        evolvedFX.Play(0, 0, 0);
        evolvedFX.SetLoop(false);

        // The base model is hidden once the fade has run its full time and the success effect has
        // started.
        evolveModels[BASE_MODEL_INDEX].SetActive(false);

        yield return new WaitForSeconds(1.0f);

        // After a further second the flags are cleared and the back action is armed to leave for
        // Menu_Shinka.
        isPlayingGouseiAnimation = false;
        isPlayingCameraAnimation = false;
        onEscape = OnEscapeEvolve;
    }
    public void DispGouseiResult()
    {
        onEscape = null;
        onScreenTapped = null;

        // フッターを閉じる。
        GUIManager.CloseFooter();
        // Same character choice and %s face replacement as the evolve path, but only the combined
        // item's model is added to the loads.
        var s_model = CreateResultModel(this.CompoModel.compo, m_CompoModel.mannequinModels);
        var loads = new List<LoadCommand>();
        loads.AddRange(s_model.GetLoadCommandList());
        m_CompoModel.compo.model = m_CompoModel.compo.model.Replace("%s", s_model.avatar.face);
        loads.Add(new LoadCommand(m_CompoModel.compo.model, m_CompoModel.compo.modelVersion));

        var gachaController = Singleton<GUIBgManager>.I.GetGachaController();
        Singleton<ResourceManager>.I.Load(
             loads
            , delegate (Dictionary<string, ResourceHolder> holders)
            {
                gachaController.ReserveResource(holders);
                var menu_powder = GUIManager.GetMenu<Menu_GouseiPowderSpawn>();
                // The powder flies off and the white overlay fades out over 0.5 s before the
                // powder menu is closed.
                menu_powder.FlyPowder();
                menu_powder.WhiteFadeIn(0.5f, () =>
                {
                    menu_powder.Close();
                });

                // DispResult takes two callbacks. The first plays the bonus or normal sound,
                // enables the controller and starts GouseiEvent. The second clears the camera
                // flag, which lets taps escape once the count-up is over.
                gachaController.DispResult(s_model, this.CompoModel.compo
                    , delegate
                    {
                        if (m_CompoModel != null && m_CompoModel.bonusFlag)
                        {
                            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.GouseiGreatSuccess);
                        }
                        else
                        {
                            Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Gacha02);
                        }

                        ControllerEnabled = true;
                        StartCoroutine(GouseiEvent());
                    }
                    , delegate
                    {
                        isPlayingCameraAnimation = false;
                    }
                    , false
                );
            }
            , null
        );
    }

    /// <summary>
    /// 合成演出を行う。
    /// </summary>
    /// <returns>イテレータ。</returns>
    private IEnumerator GouseiEvent()
    {
        // Setting both flags first means taps are sent to OnGouseiAnimationFinished, and the later
        // Escape-to-Kyoka handler is armed for the whole sequence.
        GoseiResult.SetActive(true);

        // 合成演出中に遷移する。
        isPlayingGouseiAnimation = true;
        isPlayingCameraAnimation = true;

        // 演出遷移中のバックボタンで遷移した場合の挙動を設定する。

        onEscape = OnEscapeGousei;
        onScreenTapped = this.OnGouseiAnimationFinished;

        this.m_EquipName.text = this.BaseEquipment.name;

        GoseiResult.SetActive(true);
        SetupResultSymbol();
        GotExpLavel.SetText(0);

        //現在のパラメーターの表示
        this._nowValueText.text = this.CompoModel.GetStartParameterValue().ToString();
        // Before and after values start equal; the after value is raised at each level reached.
        this._endValueText.text = this._nowValueText.text;

        m_CompoResultGauge.SetValue(this.BaseEquipment.GetCurrentExpRatio());

        SetResultLevel(BaseEquipment.level, BaseEquipment.maxLevel);

        if (m_CompoModel.bonusFlag)
        {
            GoseiResult_Successfull.gameObject.SetActive(true);
            GoseiResult_Successfull.Play();
        }
        else
        {
            GoseiResult_Successfull.gameObject.SetActive(false);
        }

        LevelingModel levelModel = this.CompoModel.leveling;
        int currentIndex = 0;
        // The leveling arrays are indexed in parallel, one entry per level gained, so a single
        // index walks levels, experiences and stats together.
        int maxIndex = levelModel.levels.Count - 1;
        float baseDuration = 1.0f;
        float duration = 1.0f;
        // Counting starts one frame after the starting values are shown.
        yield return null;
        // The loop ends when a skip tap clears the flag, when all level entries are used, or when
        // a level is only partly filled.
        while (isPlayingGouseiAnimation)
        {
            if (currentIndex > maxIndex)
            {
                OnGouseiAnimationFinished();
                yield break;
            }
            int neccesaryExpForCurrentLevel = levelModel.nextLevelExperiences[currentIndex] - levelModel.currentLevelExperiences[currentIndex];
            // GainedExp plus the old experience is the combined total, taken relative to the start
            // of this level and clamped to that level's span. Example: span 100 to 300 needs 200,
            // and a total of 450 gives 350, clamped to 200, so the ratio is 1.
            int acquiredExpForCurrentLevel = Mathf.Clamp(GainedExp + BaseEquipment.currentExperience - levelModel.currentLevelExperiences[currentIndex], 0, neccesaryExpForCurrentLevel);
            float ratio = (float)acquiredExpForCurrentLevel / (float)neccesaryExpForCurrentLevel;
            // A fuller bar animates faster, with a 0.2 s floor; baseDuration also shrinks by 0.8
            // per level, so later levels run quicker.
            duration = Mathf.Max(baseDuration * (1.0f - ratio), 0.2f);
            bool aquiringAnimationFinished = false;
            GotExpLavel.SetValue(acquiredExpForCurrentLevel, duration);
            // The next-level counter is set instantly to the full requirement, then counts down to
            // what remains over the same time as the bar.
            _nextLevelText.SetValue(neccesaryExpForCurrentLevel, 0f);
            _nextLevelText.SetValue(neccesaryExpForCurrentLevel - acquiredExpForCurrentLevel, duration);
            m_CompoResultGauge.SetValue(ratio, duration, () =>
            {
                aquiringAnimationFinished = true;
            });
            baseDuration *= 0.8f;
            // Waits for the gauge callback so that a level-up is shown only after its bar is full.
            while (!aquiringAnimationFinished)
            {
                yield return null;
            }
            // A partly filled level is the last step, so the final values are shown then.
            if (acquiredExpForCurrentLevel < neccesaryExpForCurrentLevel)
            {
                OnGouseiAnimationFinished();
                yield break;
            }
            StartLevelUpTextAnimation();
            // levels[currentIndex] is the level reached at this step; the bar is emptied for the
            // next one.
            SetResultLevel(levelModel.levels[currentIndex], BaseEquipment.maxLevel);
            m_CompoResultGauge.SetValue(0f);
            int val = 0;
            // The stat shown depends on the equipment slot: attack for weapons, defence for body
            // and HP for head.
            switch ((EQUIPMENT_TYPE)BaseEquipment.position)
            {
                case EQUIPMENT_TYPE.WEAPON:
                    val = levelModel.atks[currentIndex];
                    break;
                case EQUIPMENT_TYPE.BODY:
                    val = levelModel.defs[currentIndex];
                    break;
                case EQUIPMENT_TYPE.HEAD:
                    val = levelModel.hps[currentIndex];
                    break;
            }
            this._endValueText.text = val.ToString();
            ++currentIndex;
        }
    }
    /// <summary>
    /// 合成演出を終了する。
    /// </summary>
    private void OnGouseiAnimationFinished()
    {
        // The early return makes repeat calls harmless; a skip tap and the natural end can both
        // reach here.
        if (!isPlayingGouseiAnimation)
        {
            return;
        }

        // 演出終了後の表示は強制するためアイテム情報のレベルが上がる前に値を変更して表示。

        // レベル・必要経験値・現在経験値
        isPlayingGouseiAnimation = false;
        // Writes the final level, values, bar, remaining experience and gained experience
        // directly, whatever step the count-up had reached.
        SetResultLevel(m_CompoModel.GetEndLevel(), m_CompoModel.compo.maxLevel);

        // パラメーター
        this._nowValueText.text = this.m_CompoModel.GetStartParameterValue().ToString();
        this._endValueText.text = this.m_CompoModel.GetEndParameterValue().ToString();

        //経験値バー
        m_CompoResultGauge.Stop();
        m_CompoResultGauge.SetValue(this.m_CompoModel.compo.GetCurrentExpRatio(), 0.0f);

        //次レベルまでの必要経験値
        _nextLevelText.SetValue(m_CompoModel.compo.GetNecessaryExpForNextLevel(), 0);

        //獲得経験値
        GotExpLavel.SetText(GainedExp);

        // モデルを破棄する。
        BaseEquipment = null;
    }
}
