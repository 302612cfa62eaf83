/*
 * Fills an equipment info panel. Weapons show the weapon-type icon, while head and body items show
 * the equipment-type icon. Each type then shows its max value under its own status icon and
 * colour, plus the name and an optional skill line.
 */
using UnityEngine;

public class GachaEquipmentItemWindow : MonoBehaviour {
	[SerializeField] private TextMesh textEquipmentName    = null;
	[SerializeField] private IconEquipmentType iconEquipmentType = null;
	[SerializeField] private IconWeaponType iconWeaponType    = null;
	[SerializeField] private PrefabLocator _parameterIconTextLocator;
	[SerializeField] private PrefabLocator _skillIconTextLocator;
	[SerializeField] private Color colorWeaponParameterText = default(Color);
	[SerializeField] private Color colorHeadParameterText   = default(Color);
	[SerializeField] private Color colorBodyParameterText   = default(Color);

	/// <summary>
	/// Any type other than weapon, head or body returns before any text is changed.
	/// </summary>
	public void SetAdEquipment(EquipmentModel adEquipment, SkillModel skillModel, EQUIPMENT_TYPE equipmentType) {
		switch (equipmentType) {
			case EQUIPMENT_TYPE.WEAPON:
				iconEquipmentType.gameObject.SetActive(false);
				iconWeaponType.gameObject.SetActive(true);
				iconWeaponType.SetWeaponIconIndex(WeaponParameter.GetWeaponTypeByName(adEquipment.model));
				break;
			case EQUIPMENT_TYPE.HEAD:
			case EQUIPMENT_TYPE.BODY:
				iconEquipmentType.gameObject.SetActive(true);
				iconEquipmentType.SetEquipmentIconIndex(equipmentType);
				iconWeaponType.gameObject.SetActive(false);
				break;
			default:
				return;
		}

		switch (equipmentType) {
			case EQUIPMENT_TYPE.WEAPON:
				// Weapons use the ATK icon, head items HP and body items DEF, each with the colour
				// set in the inspector.
				parameterIconText.SetIconIndex(StatusIconIndex.ATK);
				parameterIconText.SetText(adEquipment.maxValue.ToString());
				parameterIconText.blinkFromColor = colorWeaponParameterText;
				break;
			case EQUIPMENT_TYPE.HEAD:
				parameterIconText.SetIconIndex(StatusIconIndex.HP);
				parameterIconText.SetText(adEquipment.maxValue.ToString());
				parameterIconText.blinkFromColor = colorHeadParameterText;
				break;
			case EQUIPMENT_TYPE.BODY:
				parameterIconText.SetIconIndex(StatusIconIndex.DEF);
				parameterIconText.SetText(adEquipment.maxValue.ToString());
				parameterIconText.blinkFromColor = colorBodyParameterText;
				break;
			default:
				return;
		}
		parameterIconText.StopBlink();

		textEquipmentName.text = adEquipment.name;
		// A null skill hides the skill line.
		if (skillModel != null) {
			skillIconText.gameObject.SetActive(true);
			skillIconText.SetIconIndex(StatusIconIndex.SKILL);
			skillIconText.SetText(skillModel.name);
		} else {
			skillIconText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each access asks its PrefabLocator for the instance, rather than storing it in a field.
	/// </summary>
	private EquipmentStatusIconText parameterIconText { get { return this._parameterIconTextLocator.GetInstance<EquipmentStatusIconText>(); } }
	private EquipmentStatusIconText skillIconText     { get { return this._skillIconTextLocator    .GetInstance<EquipmentStatusIconText>(); } }
}
