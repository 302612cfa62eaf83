/*
 * Reusable list cell that shows one equipment or one item: a rarity-based frame and background, an
 * icon fetched over HTTP, and optional overlays such as gender, material, weapon type, counts,
 * selection, equipped mark and a status line. Each SetEquipmentData or SetItemData call starts
 * with Reset, which clears the cell's state and hides every caption, and then takes one path: no
 * equipment, the unequip placeholder (equipmentId -1), a plain entry, or a full entry whose image
 * loads asynchronously. The stored image name ties a pending load to the data the cell holds now,
 * so late responses are dropped. Callers then toggle overlays through the Set methods and receive
 * selection changes through onListItemEquipmentSelected, which Reset clears.
 */
using System;
using UnityEngine;

public class ListItemEquipment : MonoBehaviour
{
	private OnListItemEquipmentSelected _onListItemEquipmentSelected;

	public EquipmentModel equipment;

	public ItemModel item;

	private bool m_IsSelected;

	private bool m_IsEquiped;

	/// <summary>
	/// Count of this item picked for use; CountUp keeps it between 0 and item.count.
	/// </summary>
	private int m_SelectCount;

	public exSprite texture;

	public exSprite Border;

	public exSprite Background;

	public TextMeshHelper TextCountValue;

	[SerializeField]
	private GameObject itemCountLabels;

	[SerializeField]
	private ToggleImage m_Gender;

	[SerializeField]
	private ToggleImage m_Material;

	[SerializeField]
	private IconWeaponType m_IconWeaponType;

	[SerializeField]
	private exSprite m_MaterialSynergyEffect;

	[SerializeField]
	private GameObject m_Mask;

	[SerializeField]
	private exSpriteBorder m_selectedMark;

	[SerializeField]
	private GameObject m_MaskUnderFrame;

	[SerializeField]
	private GameObject m_EquipedMark;

	[SerializeField]
	private GameObject m_SelectedNum;

	[SerializeField]
	private TextMeshHelper m_SelectedNumLabel;

	[SerializeField]
	private GameObject m_ItemCountBadge;

	[SerializeField]
	private TextMesh m_ItemCountBadgeLabel;

	[SerializeField]
	private PrefabLocator _parameterIconTextLocator;

	private exSpriteFont TextMarkLabel;

	public exSpriteAnimClip BorderPattern;

	public exSpriteAnimClip BackgroundPattern;

	[SerializeField]
	private BoxCollider m_BoxCollider;

	[SerializeField]
	private GameObject m_LoadingAnimation;

	[SerializeField]
	private GameObject m_UnequipButton;

	/// <summary>
	/// MAX marks "no override"; while it holds, Position reports the equipment's own position
	/// instead.
	/// </summary>
	private EQUIPMENT_FILTER_TYPE m_Position = EQUIPMENT_FILTER_TYPE.MAX;

	/// <summary>
	/// Name of the image most recently requested; the load callback compares against it, so setting
	/// it to null makes any pending load do nothing.
	/// </summary>
	private string m_ImageName;

	public ListItemEquipment()
	{
	}

	public void Reset()
	{
		// Clears per-data state so a recycled cell carries nothing over; the texture object stays
		// active but its renderer is off until a load finishes.
		this.m_IsEquiped = false;
		this.m_SelectCount = 0;
		this.m_ImageName = null;
		((Component)this.texture).renderer.enabled = false;
		((Component)this.texture).renderer.material.mainTexture = null;
		((Component)this.texture).gameObject.SetActive(true);
		// Drops the previous owner's selection callback; the new owner must assign it again after
		// every Reset.
		this.onListItemEquipmentSelected = null;
		((Component)this.m_selectedMark).gameObject.SetActive(false);
		base.GetComponent<EX2D_Button>().ButtonEnable = true;
		this.DeactivateAllCaption();
		base.gameObject.SetActive(true);
		this.EnableStatusText(false);
	}

	/// <summary>
	/// Marks the cell equipped and shows the equipped mark when present; the mask is shown when
	/// active is false, which is the default, and hidden when it is true.
	/// </summary>
	public void SetEquiped(bool active = false)
	{
		if (this.m_EquipedMark != null)
		{
			this.m_EquipedMark.SetActive(true);
		}
		this.m_IsEquiped = true;
		this.m_Mask.SetActive(!active);
	}

	/// <summary>
	/// m_Mask and itemCountLabels are switched without a null check, so they must be assigned;
	/// every other overlay here is optional and skipped when missing.
	/// </summary>
	public void DeactivateAllCaption()
	{
		this.m_Mask.SetActive(false);
		this.itemCountLabels.SetActive(false);
		if (this.m_EquipedMark != null)
		{
			this.m_EquipedMark.SetActive(false);
		}
		if (this.m_Gender != null)
		{
			((Component)this.m_Gender).gameObject.SetActive(false);
		}
		if (this.m_Material != null)
		{
			((Component)this.m_Material).gameObject.SetActive(false);
		}
		if (this.m_MaterialSynergyEffect != null)
		{
			((Component)this.m_MaterialSynergyEffect).gameObject.SetActive(false);
		}
		if (this.m_SelectedNum != null)
		{
			this.m_SelectedNum.SetActive(false);
		}
		if (this.m_ItemCountBadge != null)
		{
			this.m_ItemCountBadge.SetActive(false);
		}
		if (this.m_ParameterIconText != null)
		{
			((Component)this.m_ParameterIconText).gameObject.SetActive(false);
		}
		if (this.m_UnequipButton != null)
		{
			this.m_UnequipButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shortcut used when no button callback is needed: it keeps the current CallBackClass and
	/// passes no chara models.
	/// </summary>
	public void SetEquipmentData(EquipmentModel equipment)
	{
		this.SetEquipmentData(null, equipment, null, false);
	}

	/// <summary>
	/// Order matters: Reset runs before anything else, so the callback assigned next and the
	/// overlays set below are not wiped. A null equipment stops after an unknown-rarity frame, and
	/// equipmentId -1 switches to the unequip placeholder before any overlay is read.
	/// </summary>
	public void SetEquipmentData(GameObject callback, EquipmentModel equipment, CharaModels charaModels = null, bool isShowCaption = true)
	{
		this.Reset();
		if (callback != null)
		{
			EX2D_Button component = base.GetComponent<EX2D_Button>();
			component.CallBackClass = callback;
		}
		this.equipment = equipment;
		if (equipment == null)
		{
			this.SetBorder(RARITY_TYPE.UNKNOWN);
			return;
		}
		if (equipment.equipmentId == -1)
		{
			this.SetUnequipButton();
			return;
		}
		// Gender values start at 1, so gender 1 selects toggle image 0; 0 or below leaves the
		// overlay hidden by Reset.
		if (this.m_Gender != null && equipment.gender > 0)
		{
			this.m_Gender.SetIndex(equipment.gender - 1);
			((Component)this.m_Gender).gameObject.SetActive(true);
		}
		if (this.m_Material != null)
		{
			// Shown only for a real material type; the image index is material minus one, so
			// material 2 selects image 1.
			if (equipment.GetMaterialType() != 0 && equipment.GetMaterialType() != MATERIAL_TYPE.NO_MATERIAL)
			{
				this.m_Material.SetIndex(equipment.material - 1);
				((Component)this.m_Material).gameObject.SetActive(true);
			}
			else
			{
				((Component)this.m_Material).gameObject.SetActive(false);
			}
		}
		if (equipment.GetEquipmentType() == EQUIPMENT_TYPE.WEAPON)
		{
			((Component)this.m_IconWeaponType).gameObject.SetActive(true);
			// The weapon-type icon comes from the weapon parameter, so only WEAPON equipment is
			// converted here.
			this.m_IconWeaponType.SetWeaponIconIndex(equipment.ToWeaponModel().ToWeaponParameter().GetWeaponType());
		}
		else
		{
			((Component)this.m_IconWeaponType).gameObject.SetActive(false);
		}
		this.SetBorder(equipment.GetRarity());
		this.SetBackground(equipment.GetRarity());
		((Component)this.Background).gameObject.SetActive(true);
		((Component)this.texture).gameObject.SetActive(false);
		if (equipment.IsPlain())
		{
			this.SetEmptyEquipment();
			return;
		}
		this.LoadImage(equipment.GetImagePath());
	}

	/// <summary>
	/// Applies the same material rule as SetEquipmentData to the given model, or to the cell's own
	/// equipment when none is passed; with neither it does nothing.
	/// </summary>
	public void SetMaterial(EquipmentModel model = null)
	{
		EquipmentModel equipmentModel = model;
		if (equipmentModel == null)
		{
			equipmentModel = this.equipment;
		}
		if (equipmentModel == null)
		{
			return;
		}
		if (this.m_Material != null)
		{
			if (equipmentModel.GetMaterialType() != 0 && equipmentModel.GetMaterialType() != MATERIAL_TYPE.NO_MATERIAL)
			{
				this.m_Material.SetIndex(equipmentModel.material - 1);
				((Component)this.m_Material).gameObject.SetActive(true);
			}
			else
			{
				((Component)this.m_Material).gameObject.SetActive(false);
			}
		}
	}

	public void ShowGender()
	{
		// Same gender rule as SetEquipmentData, but it reads the cell's stored equipment, which
		// must be set.
		if (this.equipment.gender > 0)
		{
			((Component)this.m_Gender).gameObject.SetActive(true);
			this.m_Gender.SetIndex(this.equipment.gender - 1);
		}
		else
		{
			((Component)this.m_Gender).gameObject.SetActive(false);
		}
	}

	private void SetBorder(RARITY_TYPE rarity)
	{
		// Rarity values are grouped in tens to pick an animation frame: a value of 35 gives frame
		// 3, and anything below zero is clamped to frame 0.
		int num = Mathf.Max(0, (int)rarity / 10);
		this.Border.SetSprite(this.BorderPattern.frameInfos[num].atlas, this.BorderPattern.frameInfos[num].index, false);
		this.Border.Commit();
	}

	private void SetBackground(RARITY_TYPE rarity)
	{
		// Same frame rule as SetBorder, taken from the background clip.
		int num = Mathf.Max(0, (int)rarity / 10);
		this.Background.SetSprite(this.BackgroundPattern.frameInfos[num].atlas, this.BackgroundPattern.frameInfos[num].index, false);
		this.Background.Commit();
	}

	public void SwitchText(EQUIPMENT_SORT_TYPE sort)
	{
		// The unequip placeholder (id -1) shows an empty status line; any sort type not listed
		// below falls back to the level.
		this.m_ParameterIconText.centering = true;
		if (this.equipment.equipmentId == -1)
		{
			this.m_ParameterIconText.Reset();
			return;
		}
		switch (sort)
		{
			case EQUIPMENT_SORT_TYPE.ATK:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.ATK);
				this.m_ParameterIconText.SetText(this.equipment.atk.ToString());
				break;
			}
			case EQUIPMENT_SORT_TYPE.DEF:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.DEF);
				this.m_ParameterIconText.SetText(this.equipment.def.ToString());
				break;
			}
			case EQUIPMENT_SORT_TYPE.HP:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.HP);
				this.m_ParameterIconText.SetText(this.equipment.hp.ToString());
				break;
			}
			case EQUIPMENT_SORT_TYPE.PRICE:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.PRICE);
				this.m_ParameterIconText.SetText(this.equipment.price.ToString());
				break;
			}
			case EQUIPMENT_SORT_TYPE.COST:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.COST);
				this.m_ParameterIconText.SetText(this.equipment.cost.ToString());
				break;
			}
			default:
			{
				this.m_ParameterIconText.SetIconIndex(StatusIconIndex.LEVEL);
				this.m_ParameterIconText.SetText(this.equipment.level.ToString());
				break;
			}
		}
	}

	public void EnableStatusText(bool enable)
	{
		((Component)this.m_ParameterIconText).gameObject.SetActive(enable);
	}

	/// <summary>
	/// Item path: no gender, material or weapon overlays are set, and the image is looked up by the
	/// item's model name.
	/// </summary>
	public void SetItemData(ItemModel item)
	{
		this.Reset();
		this.item = item;
		this.SetBorder(item.GetRarity());
		this.SetBackground(item.GetRarity());
		((Component)this.texture).gameObject.SetActive(false);
		this.LoadImage(item.model);
	}

	public void AddItemCount(int addCount)
	{
		// The count is added and then shown as text; only a result of exactly 0 disables the
		// button, so adding -3 to a count of 3 locks the cell.
		this.item.count = this.item.count + addCount;
		this.SetCountText();
		if (this.item.count != 0)
		{
			this.ButtonEnable(true);
		}
		else
		{
			this.ButtonEnable(false);
		}
	}

	/// <summary>
	/// The callback may arrive after the cell was destroyed or given other data. Unity's overloaded
	/// == makes the texture check catch the first case. On failure the loading animation stays on.
	/// </summary>
	public void LoadImage(string modelName)
	{
		this.m_LoadingAnimation.SetActive(true);
		// Reset and SetEmptyEquipment clear this name, so a request already in flight then
		// finishes without touching the cell.
		this.m_ImageName = modelName;
		Singleton<HTTPRequest2>.I.LoadImage(modelName, (Texture2D image, string image_path) => {
			if (this.texture == null || this.m_ImageName != modelName)
			{
				return;
			}
			((Component)this.texture).gameObject.SetActive(true);
			this.m_LoadingAnimation.SetActive(false);
			((Component)this.texture).renderer.material.shader = Shader.Find("ex2D/Alpha Blended Custom");
			((Component)this.texture).renderer.material.color = Color.white;
			((Component)this.texture).renderer.material.mainTexture = image;
			this.texture.color = Color.white;
			this.texture.Commit();
			((Component)this.texture).renderer.enabled = true;
		}, (WWW www) => Debug.Log(string.Concat("LoadImage() encountered error : ", www.error)), 0f);
	}

	public void SetMaskUnderFrame(bool mask)
	{
		this.m_MaskUnderFrame.SetActive(mask);
	}

	/// <summary>
	/// The collider is switched even when the cell has no EX2D_Button, so touches are blocked in
	/// both cases.
	/// </summary>
	public void ButtonEnable(bool flag)
	{
		EX2D_Button component = base.GetComponent<EX2D_Button>();
		((Collider)this.m_BoxCollider).enabled = flag;
		if (component == null)
		{
			return;
		}
		component.ButtonEnable = flag;
	}

	public void SetNoText()
	{
	}

	public void SetCountText()
	{
		this.itemCountLabels.gameObject.SetActive(true);
		// Writes the count with an "x" prefix; a count of 5 shows "x5".
		this.TextCountValue.SetText(string.Concat("x", this.item.count));
	}

	public void SetCountText(string text)
	{
		this.itemCountLabels.gameObject.SetActive(true);
		this.TextCountValue.SetText(text);
	}

	/// <summary>
	/// Tints the root sprite, background and icon; the border keeps its own color.
	/// </summary>
	public void SetColor(Color color)
	{
		exSprite component = base.GetComponent<exSprite>();
		component.color = color;
		component.Commit();
		this.Background.color = color;
		this.Background.Commit();
		this.texture.color = color;
		this.texture.Commit();
	}

	public void SetGrayScale(bool enable)
	{
		EX2DExtension.SetActiveGrayScale(this.texture, enable);
		EX2DExtension.SetActiveGrayScale(this.Border, enable);
		EX2DExtension.SetActiveGrayScale(this.Background, enable);
	}

	public void SetSynergy(bool enable)
	{
		((Component)this.m_MaterialSynergyEffect).gameObject.SetActive(enable);
	}

	public void SetEmptyEquipment()
	{
		// Clearing the image name keeps an earlier load from showing an icon on an empty slot.
		this.m_ImageName = null;
		this.SetBorder(RARITY_TYPE.UNKNOWN);
		this.SetBackground(RARITY_TYPE.UNKNOWN);
		((Component)this.texture).gameObject.SetActive(false);
		this.m_LoadingAnimation.SetActive(false);
		((Component)this.m_Material).gameObject.SetActive(false);
		((Component)this.m_IconWeaponType).gameObject.SetActive(false);
		if (this.m_Gender != null)
		{
			((Component)this.m_Gender).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reached from SetEquipmentData after Reset has already cleared the image name, so no earlier
	/// load can show an icon over the placeholder.
	/// </summary>
	public void SetUnequipButton()
	{
		this.SetBorder(RARITY_TYPE.UNKNOWN);
		this.SetBackground(RARITY_TYPE.UNKNOWN);
		((Component)this.texture).gameObject.SetActive(false);
		this.m_LoadingAnimation.SetActive(false);
		((Component)this.m_Material).gameObject.SetActive(false);
		((Component)this.m_IconWeaponType).gameObject.SetActive(false);
		this.m_ParameterIconText.Reset();
		this.m_UnequipButton.SetActive(true);
		if (this.m_Gender != null)
		{
			((Component)this.m_Gender).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Marks the cell selected and tells the owner through the selection delegate, passing the
	/// equipment.
	/// </summary>
	private void Select(int count)
	{
		this.IsSelected = true;
		if (this.onListItemEquipmentSelected != null)
		{
			this.onListItemEquipmentSelected(true, this.equipment);
		}
	}

	private void CountUp(int index)
	{
		// The step is added, then clamped to the item's count: with 2 selected, a step of +3 and a
		// count of 4, the result is 4. The owner is notified with selected=true even when the
		// count drops.
		this.m_SelectCount = this.m_SelectCount + index;
		this.m_SelectCount = Mathf.Clamp(this.m_SelectCount, 0, this.item.count);
		if (this.onListItemEquipmentSelected != null)
		{
			this.onListItemEquipmentSelected(true, this.equipment);
		}
	}

	private void UnSelect()
	{
		this.IsSelected = false;
		if (this.onListItemEquipmentSelected != null)
		{
			this.onListItemEquipmentSelected(false, this.equipment);
		}
	}

	public void SetSelected(bool enable)
	{
		((Component)this.m_selectedMark).gameObject.SetActive(enable);
	}

	public void SetSelectedNum(bool active, string num)
	{
		if (this.m_SelectedNum != null)
		{
			this.m_SelectedNum.SetActive(active);
		}
		if (this.m_SelectedNumLabel != null)
		{
			this.m_SelectedNumLabel.SetText(num);
		}
		// The mask follows the number badge, so a cell showing a pick number is also dimmed.
		this.m_Mask.SetActive(active);
	}

	public void SetItemCountBadge(bool active, int num)
	{
		if (this.m_ItemCountBadge != null)
		{
			this.m_ItemCountBadge.SetActive(active);
		}
		if (this.m_ItemCountBadgeLabel != null)
		{
			this.m_ItemCountBadgeLabel.text = num.ToString();
		}
	}

	public void SetOnPressedDelegate(Action<EquipmentModel> onPressed)
	{
		// The lambda reads this.equipment when pressed, so it reports whatever data the cell holds
		// at that moment, not what it held at registration.
		base.GetComponent<EX2D_Button>().SetOnPressedDelegate((EX2D_Button btn) => onPressed(this.equipment));
	}

	public void RemoveAllDelegate()
	{
		base.GetComponent<EX2D_Button>().RemovelAllDelegate();
	}

	public OnListItemEquipmentSelected onListItemEquipmentSelected
	{
		get
		{
			return this._onListItemEquipmentSelected;
		}
		set
		{
			this._onListItemEquipmentSelected = value;
		}
	}

	public bool IsSelected
	{
		get
		{
			return this.m_IsSelected;
		}
		set
		{
			this.m_IsSelected = value;
		}
	}

	public bool IsEquiped
	{
		get
		{
			return this.m_IsEquiped;
		}
		set
		{
			this.m_IsEquiped = value;
		}
	}

	public int SelectCount
	{
		get
		{
			return this.m_SelectCount;
		}
		set
		{
			this.m_SelectCount = value;
		}
	}

	public EQUIPMENT_FILTER_TYPE Position
	{
		get
		{
			// With no equipment only the stored value can be returned, which may still be MAX.
			if (this.equipment == null)
			{
				return this.m_Position;
			}
			// An explicit value set through the setter wins over the equipment's own position.
			if (this.m_Position != EQUIPMENT_FILTER_TYPE.MAX)
			{
				return this.m_Position;
			}
			return (EQUIPMENT_FILTER_TYPE)this.equipment.position;
		}
		set
		{
			this.m_Position = value;
		}
	}

	public ToggleImage MaterialImage
	{
		get
		{
			return this.m_Material;
		}
	}

	public GameObject Mask
	{
		get
		{
			return this.m_Mask;
		}
	}

	private EquipmentStatusIconText m_ParameterIconText
	{
		get
		{
			// Resolved through the locator on every access rather than cached in a field.
			return this._parameterIconTextLocator.GetInstance<EquipmentStatusIconText>();
		}
	}

	public GameObject LoadingAnimation
	{
		get
		{
			return this.m_LoadingAnimation;
		}
	}
}
