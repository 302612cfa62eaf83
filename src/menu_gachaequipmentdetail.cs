/*
 * Shows a detail window for one equipment model: a caption, one stat value with an icon picked by
 * equipment type, the cost, a wrapped description and the first skill's name and description.
 * SetEquipmentInfo only caches the model, so it has to be called before the panel loads; ShowViews
 * reads that cached model once OnLoadedData runs. LoadAPIData first clears the texts and resets
 * the tween, then requests the character list. It updates the base class's connect, success and
 * failure counters around that request. Opening plays the "Show" tween, and ClosePanel resets the
 * tween before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Menu_GachaEquipmentDetail : EX2D_GUIController
{
	[SerializeField]
	private PrefabLocator _equipmentDetailWindowCaptionLocator;
	[SerializeField]
	private PrefabLocator _parameterIconTextLocator;
	[SerializeField]
	private PrefabLocator _costIconTextLocator;
	[SerializeField]
	private TextMesh textDescription;
	[SerializeField]
	private TextMesh textSkillName;
	[SerializeField]
	private TextMesh textSkillDescription;
	[SerializeField]
	private ToggleTransformTweener windowTween;

	/// <summary>
	/// Maps an equipment type to the icon used for parameterIconText. Awake fills only WEAPON, HEAD
	/// and BODY, so ShowViews throws KeyNotFoundException for a model of any other type.
	/// </summary>
	private Dictionary<EQUIPMENT_TYPE, StatusIconIndex> iconIndexDictionary;
	private CharaModels cachedCharaModels;
	private EquipmentModel cachedEquipmentModel;
	/// <summary>
	/// Set to true when the closing tween starts, and back to false by Initialize at the start of
	/// each load.
	/// </summary>
	private bool isClosing;

	/// <summary>
	/// Each read asks the locator for the instance; nothing is stored in this class.
	/// </summary>
	private EquipmentDetailWindowCaption equipmentDetailWindowCaption
	{
		get { return _equipmentDetailWindowCaptionLocator.GetInstance<EquipmentDetailWindowCaption>(); }
	}

	private EquipmentStatusIconText parameterIconText
	{
		get { return _parameterIconTextLocator.GetInstance<EquipmentStatusIconText>(); }
	}

	private EquipmentStatusIconText costIconText
	{
		get { return _costIconTextLocator.GetInstance<EquipmentStatusIconText>(); }
	}

	/// <summary>
	/// Only caches the model; nothing is drawn until OnLoadedData calls ShowViews.
	/// </summary>
	public void SetEquipmentInfo(EquipmentModel equipmentModel)
	{
		this.cachedEquipmentModel = equipmentModel;
	}

	public override void ClosePanel(string animation = "None")
	{
		// Calls the same tween Init that Initialize uses, before the base class runs the close.
		this.windowTween.Init();
		base.ClosePanel(animation);
	}

	private void Awake()
	{
		// Built in Awake so the lookup exists before any load reaches ShowViews.
		this.iconIndexDictionary = new Dictionary<EQUIPMENT_TYPE, StatusIconIndex>();
		this.iconIndexDictionary.Add(EQUIPMENT_TYPE.WEAPON, StatusIconIndex.ATK);
		this.iconIndexDictionary.Add(EQUIPMENT_TYPE.HEAD, StatusIconIndex.HP);
		this.iconIndexDictionary.Add(EQUIPMENT_TYPE.BODY, StatusIconIndex.DEF);
	}

	private void Initialize()
	{
		// Clears texts left from a previous model, so a reused panel shows nothing stale while the
		// request is pending.
		this.textDescription.text = string.Empty;
		this.textSkillName.text = string.Empty;
		this.textSkillDescription.text = string.Empty;
		this.windowTween.Init();
		this.isClosing = false;
	}

	private void ShowViews()
	{
		this.equipmentDetailWindowCaption.SetEquipmentInfo(this.cachedEquipmentModel);
		// For example, a HEAD item shows its value beside the HP icon, and a WEAPON beside ATK.
		this.parameterIconText.SetEquipmentInfo(this.cachedEquipmentModel, this.iconIndexDictionary[this.cachedEquipmentModel.GetEquipmentType()]);
		this.costIconText.SetEquipmentInfo(this.cachedEquipmentModel, StatusIconIndex.COST);
		// The description is decoded and then wrapped at 20; the skill description below is
		// wrapped at 17.
		this.textDescription.text = GameString.InsertNewLineAuto(GameString.DecodeString(this.cachedEquipmentModel.desc), 20);

		// Only the first skill is shown. With an empty list, both skill texts stay empty from
		// Initialize.
		if (this.cachedEquipmentModel.skills.Count > 0)
		{
			this.textSkillName.text = this.cachedEquipmentModel.skills[0].name;
			this.textSkillDescription.text = GameString.InsertNewLineAuto(GameString.DecodeString(this.cachedEquipmentModel.skills[0].description), 17);
		}
	}

	private void StartOpeningAnimation()
	{
		this.windowTween.PlayTween("Show");
	}

	private void StartClosingAnimation(Action onAnimationFinished)
	{
		this.isClosing = true;

		// The callback runs when the "Initial" tween finishes, and a null callback is skipped.
		this.windowTween.PlayTween("Initial", delegate(GameObject obj)
		{
			if (onAnimationFinished != null)
			{
				onAnimationFinished();
			}
		});
	}

	protected override void LoadAPIData()
	{
		this.Initialize();
		// Counted before the request; the response callback then raises exactly one of the failure
		// or success counters.
		this.m_ConnectCount++;
		Singleton<HTTPRequest2>.I.RequestAPI<CharaModels>("/chara/list", delegate(CharaModels chara_models)
		{
			if ((chara_models).IsError())
			{
				Dialog.ErrorDialog(chara_models, delegate(ErrorCode errorCode)
				{
					// Only ERR_UNKNOWN sends the player back to the title; other codes just close
					// the dialog. The failure count rises right away, not when the dialog closes.
					switch (errorCode)
					{
					case ErrorCode.ERR_UNKNOWN:
						this.ReturnTitle(null);
						break;
					default:
						break;
					}
				});
				this.m_LoadFailedCount++;
			}
			else
			{
				this.m_LoadSuccessCount++;
				this.cachedCharaModels = chara_models;
			}
		});
	}

	protected override void OnLoadedData()
	{
		this.ShowViews();
	}

	public override void OnOpened()
	{
		// The window tween starts before the base class finishes its opening work.
		this.StartOpeningAnimation();
		base.OnOpened();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
		default:
			break;
		}
	}

	protected override bool OnTouchBegan(Vector3 inputPosition)
	{
		return base.OnTouchBegan(inputPosition);
	}

	protected override bool OnTouchMoved(Vector3 inputPosition, Vector3 aDeltaPosition)
	{
		// Returns true without calling the base, so drag moves stop here.
		return true;
	}

	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		return base.OnTouchEnded(inputPosition);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		// The base handling runs first, then the named transition is played on this object.
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(base.gameObject, animationName);
	}

	public override void OnOrientationChanged(OrientationManager.Orientation orientation)
	{
		base.OnOrientationChanged(orientation);
	}
}
