/*
 * Creates and holds a character's battle UI: HP ring, buff icons, a combo display for players, an
 * effect helper, the aiming arrow and a hand sprite that demonstrates pulling the sling. Init
 * builds these once, and other components reach them through the accessors. Update, OnEnable and
 * OnDisable keep the separately parented buff UI following the character.
 */
#pragma warning disable 168
using System;
using UnityEngine;


using Object = UnityEngine.Object;

public class Logic_Character_UI : Logic_Character_Base
{
	private GameObject handSprite;
	private string handPrefabPath = "Effects/UI/Hand";

	/*--------------------------------------------------------------------------------------------------------*\
	|* attach gameobject
	\*--------------------------------------------------------------------------------------------------------*/
	// UI
	private HPRing m_HpRing;
	private LibraArrow m_LibraArrow; // Deprecated
	private ArrowRenderer m_ArrowRenderer;
	private Circle m_Circle;
	private bool _hasInitialized;
	public EffectUIHelper EffectUIHelper { get; private set; }

	public BuffUI BuffUI { get; private set; }
	public ComboUI ComboUI { get; private set; }

	/*--------------------------------------------------------------------------------------------------------*\
	|* Method
	\*--------------------------------------------------------------------------------------------------------*/
	public override void Init(CharacterParameter chara)
	{
		// The guard makes Init idempotent, so repeated calls create no duplicate BuffUI, ComboUI
		// or EffectUIHelper.
		if (_hasInitialized)
		{
			return;
		}

		m_ArrowRenderer = Owner.CacheTrans.GetComponentInChildren<ArrowRenderer>();
		if (m_ArrowRenderer != null)
		{
			// The aiming arrow starts hidden; SetAttackBaseEffect shows it.
			m_ArrowRenderer.renderer.enabled = false;
		}

		m_Circle = Owner.CacheTrans.GetComponentInChildren<Circle>();

		m_HpRing = HPRing.Create(Owner.CacheTrans, Vector3.zero, 0.0f, Owner.HPColor);

		BuffUI = (BuffUI)Object.Instantiate(Resources.Load("Prefabs/Battle/UI/BuffUI", typeof(BuffUI)));
		// BuffUI is parented under a scene object named BuffUIRoot, not under the character, so it
		// is not switched on and off with the character; OnEnable and OnDisable do that by hand.
		BuffUI.transform.parent = GameObject.Find("BuffUIRoot").transform;
		BuffUI.Target = Owner.CacheTrans;

		if (Owner is Player) {
			ComboUI = (ComboUI)Object.Instantiate(Resources.Load("Prefabs/Battle/UI/ComboUI", typeof(ComboUI)));
			ComboUI.transform.parent = GameObject.Find("BuffUIRoot").transform;
			ComboUI.Initialize(Owner as Player);
		}

		// When the shown buff icon changes, starts the character effect matching its buff type,
		// sign (a value of 0 or more counts as positive) and level.
		BuffUI.IconChanged += (sender, e) => {
			BuffUI buffUI = (BuffUI)sender;
			BuffIcon buffIcon = buffUI.CurrentIcon;

			if (buffIcon != null) {
				BUFF_EFFECT_TYPE effectType = Logic_Character_Effect.GetEffectType(buffIcon.BuffType, buffIcon.BuffValue >= 0.0f);
				BUFF_EFFECT_LEVEL effectLevel = Logic_Character_Effect.GetBuffEffectLevel(buffIcon.BuffType, buffIcon.BuffValue);

				EffectSession session = Owner.Effect.GetBuffEffect(effectType, effectLevel);
				session.Begin();
			}
		};

		m_HpRing.SetHP(1.0f);
		BuffUI.Target = Owner.CacheTrans;

		EffectUIHelper = Owner.gameObject.AddComponent<EffectUIHelper>();
		EffectUIHelper.Initialize(Owner);

		_hasInitialized = true;

	}

	public void ShowRubberPullingInstruct(float power, Vector3 direction)
	{
		// Maps the owner's world position through the battle camera's viewport into GUI-camera
		// world space, so the hand appears over the character.
		var myScreenPos = Singleton<BattleManager>.I.BattleCamera.camera.WorldToViewportPoint(Owner.CacheTrans.position);
		var myTargetPos = Singleton<GUIManager>.I.GUICamera.ViewportToWorldPoint(myScreenPos);

		var slingDir = direction;
		// The pull point lies opposite the aim direction on the ground plane, 2.5 units per unit
		// of power: direction (1, 0, 0) at power 2 gives an offset of (-5, 0, 0).
		slingDir = new Vector3(-slingDir.x, 0, -slingDir.z);
		var slingPower = power;				
		
		var slingScreen = Singleton<BattleManager>.I.BattleCamera.camera.WorldToViewportPoint(Owner.CacheTrans.position + slingDir * slingPower * 2.5f);
		var slingPos = Singleton<GUIManager>.I.GUICamera.ViewportToWorldPoint(slingScreen);

		// Each loop reuses the existing sprite instead of instantiating another.
		if(handSprite == null)
		{
			handSprite = Object.Instantiate(Resources.Load(this.handPrefabPath)) as GameObject;							
		}

		handSprite.transform.position = myTargetPos;
		handSprite.transform.localScale = Vector3.one * 1.2f;
		// The hand shrinks from 1.2 to normal scale over 0.5 s and slides to the pull point over 1
		// s. The method then calls itself, looping until HideRubberPullingInstruct destroys the
		// sprite, and the null check ends the chain after that.
		iTween.ScaleTo(handSprite, iTween.Hash("x", 1, "y", 1, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", new System.Action(()=> {
			if (handSprite != null) {
				iTween.MoveTo(handSprite, iTween.Hash("x", slingPos.x, "y", slingPos.y, "z", slingPos.z, "time", 1, "oncomplete", new System.Action(()=>{
					this.ShowRubberPullingInstruct(power, direction);
				})));
			}
		})));
	}
	
	public void HideRubberPullingInstruct()
	{
		if(handSprite != null)
		{
			// Tweens are stopped first so no pending completion callback restarts the loop.
			iTween.Stop(handSprite);
			Object.Destroy(handSprite);
		}
	}
	
	void OnEnable()
	{
		if (BuffUI)
		{
			BuffUI.gameObject.SetActive(true);
		}
	}

	void OnDisable()
	{
		if (BuffUI)
		{
			BuffUI.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		// BuffUI height follows the owner's top bound only after Init and while the battle camera
		// is active.
		if (_hasInitialized && Singleton<BattleManager>.I.BattleCamera.gameObject.activeSelf) {
			BuffUI.Height = Owner.MaxBound.y;
		}
	}

	/*--------------------------------------------------------------------------------------------------------*\
	|* Field Accessor
	\*--------------------------------------------------------------------------------------------------------*/
	public HPRing HpRing
	{
		get
		{
			return m_HpRing;
		}
	}
	
	public LibraArrow LibraArrow
	{
		get
		{
			return m_LibraArrow;
		}
	}
	
	public ArrowRenderer ArrowRenderer
	{
		get
		{
			return m_ArrowRenderer;
		}
	}
	
	public Circle Circle
	{
		get
		{
			return m_Circle;
		}
	}
	
	/*--------------------------------------------------------------------------------------------------------*\
	|* set base effect
	\*--------------------------------------------------------------------------------------------------------*/
	public void SetAttackBaseEffect(bool active)
	{
		if (ArrowRenderer)
		{
			ArrowRenderer.renderer.enabled = active;
		}
		Logic_Player_Effect logicEffect = GetComponent<Logic_Player_Effect>();
		// Turning the base effect off also stops the player's idle and sling effects. Turning it
		// on only shows the arrow again and does not restart them.
		if (logicEffect && !active)
		{
			if (logicEffect.IdleEffect)
			{
				logicEffect.IdleEffect.Stop();
			}
			if (logicEffect.SlingEffect)
			{
				logicEffect.SlingEffect.Stop();
			}
		}
	}
	
}
