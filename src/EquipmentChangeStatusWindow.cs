/*
 * Previews how a character's status would change if the selected equipment were worn.
 * SetEquipmentInfo computes before values from the worn weapon, head and body, with passive skills
 * applied. It gets after values and the resulting synergy from
 * CharaModel.ApplyPassiveSkillsAndSynergy. It then hands these to the cost, parameter and synergy
 * setters. Synergy counts are turned into rates by indexing synergyRateList.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentChangeStatusWindow : MonoBehaviour {

	[SerializeField]
	private PrefabLocator _costIconTextLocator;
	private EquipmentStatusIconText costIconText {
		get { return _costIconTextLocator.GetInstance<EquipmentStatusIconText>(); }
	}
	
	[SerializeField]
	private PrefabLocator _atkIconTextLocatorLocator;
	private EquipmentStatusIconText atkIconText {
		get { return _atkIconTextLocatorLocator.GetInstance<EquipmentStatusIconText>(); }
	}
	
	[SerializeField]
	private PrefabLocator _hpIconTextLocatorLocator;
	private EquipmentStatusIconText hpIconText {
		get { return _hpIconTextLocatorLocator.GetInstance<EquipmentStatusIconText>(); }
	}
	
	[SerializeField]
	private PrefabLocator _defIconTextLocatorLocator;
	private EquipmentStatusIconText defIconText {
		get { return _defIconTextLocatorLocator.GetInstance<EquipmentStatusIconText>(); }
	}

	[SerializeField]
	private PrefabLocator _iconMaterialLocator;
	private IconMaterial iconMaterial {
		get { return _iconMaterialLocator.GetInstance<IconMaterial>(); }
	}

	[SerializeField]
	private GameObject synergyPart;

	[SerializeField]
	private TextMesh textSynergyValue;

	[SerializeField]
	private GameObject noSynergyPart;

	/// <summary>
	/// Played only while the synergy rate goes up, and stopped otherwise.
	/// </summary>
	[SerializeField]
	private TextMeshColorTween[] textColorTweens;

	[SerializeField]
	private Color colorCostOver = Color.red;

	[SerializeField]
	private Color colorParameterUp = Color.green;

	[SerializeField]
	private Color colorParameterDown = Color.red;

	public void Init()
	{
		synergyPart.SetActive(false);
		noSynergyPart.SetActive(false);
	}

	public void SetEquipmentInfo(EquipmentModel selectedEquipment, EquipmentModel currentEquipedWeapon, EquipmentModel currentEquipedHead, EquipmentModel currentEquipedBody, CharaModel charaModel, 
	                             int currentCost, int maxCost, List<int> synergyRateList)
	{
		MATERIAL_TYPE beforeMaterialType = (MATERIAL_TYPE)charaModel.synergy.material;
		int beforeSynergyCount = charaModel.synergy.count;
		
		int beforeAtk = charaModel.weapon.atk;
		int beforeHp = charaModel.head.hp;
		int beforeDef = charaModel.body.def;
		
		// Before values are the worn equipment stats with passive skills applied.
		PassiveSkillUtils.ApplyPassiveSkill(charaModel.GetAllSkills(), ref beforeAtk, ref beforeHp, ref beforeDef);

		int afterAtk = 0, afterHp = 0, afterDef = 0;
		MATERIAL_TYPE afterMaterialType = MATERIAL_TYPE.NO_MATERIAL;
		int afterSynergyCount = 0;
		// A null selection passes UNKNOWN as its type.
		charaModel.ApplyPassiveSkillsAndSynergy(selectedEquipment, selectedEquipment != null ? selectedEquipment.GetEquipmentType() : EQUIPMENT_TYPE.UNKNOWN,
		                                        currentEquipedWeapon, currentEquipedHead, currentEquipedBody,
		                                        synergyRateList, out afterAtk, out afterHp, out afterDef, out afterMaterialType, out afterSynergyCount);

		SetCost(currentCost, maxCost);
		SetParameters(beforeAtk, beforeHp, beforeDef, afterAtk, afterHp, afterDef);
		// Counts index synergyRateList, so the list needs an entry for every count that can occur.
		// A count of 2 reads synergyRateList[2], and a count of 0 reads the first entry.
		SetSynergy(synergyRateList[beforeSynergyCount], afterMaterialType, synergyRateList[afterSynergyCount]);

	}

	private void SetCost(int currentCost, int maxCost)
	{
		costIconText.SetIconIndex(StatusIconIndex.COST);
		costIconText.SetText(currentCost.ToString() + "/" + maxCost);
		
		costIconText.blinkFromColor = Color.white;
		costIconText.blinkToColor = colorCostOver;

		// Example: 52/50 blinks between white and colorCostOver. 50/50 does not blink, since only
		// a strictly greater cost counts.
		if (currentCost > maxCost) {
			costIconText.StartBlink();
		} else {
			costIconText.StopBlink();	
		}
	}

	private void SetParameters(int beforeAtk, int beforeHp, int beforeDef, int afterAtk, int afterHp, int afterDef)
	{
		SetParameterIconText(atkIconText, StatusIconIndex.ATK, beforeAtk, afterAtk);
		SetParameterIconText(hpIconText, StatusIconIndex.HP, beforeHp, afterHp);
		SetParameterIconText(defIconText, StatusIconIndex.DEF, beforeDef, afterDef);
	}

	/// <summary>
	/// The up, down or unchanged color goes into blinkFromColor, and any blink is then stopped
	/// while the after value is shown.
	/// </summary>
	private void SetParameterIconText(EquipmentStatusIconText iconText, StatusIconIndex iconIndex, int before, int after)
	{
		if (before < after) {
			iconText.blinkFromColor = colorParameterUp;
		} else if (before > after) {
			iconText.blinkFromColor = colorParameterDown;
		} else {
			iconText.blinkFromColor = Color.white;
		}
		
		iconText.SetIconIndex(iconIndex);
		iconText.SetText(after.ToString());
		
		iconText.StopBlink();
	}

	private void SetSynergy(int beforeSynergyRate, MATERIAL_TYPE afterSynergyMaterial, int afterSynergyRate)
	{
		// Example: a before rate of 10 and an after rate of 15 give a diff of 5, so the tweens
		// play. An after rate of 0 hides synergyPart, shows noSynergyPart and stops the tweens.
		int diff = afterSynergyRate - beforeSynergyRate;
		
		if (afterSynergyRate > 0) {
			synergyPart.SetActive(true);
			noSynergyPart.SetActive(false);
			
			iconMaterial.SetMaterialIconIndex(afterSynergyMaterial);
			textSynergyValue.text = afterSynergyRate.ToString();
		} else {
			synergyPart.SetActive(false);
			noSynergyPart.SetActive(true);
		}
		
		EnableSynergyColorTweens(diff > 0);
	}

	private void EnableSynergyColorTweens(bool enable)
	{
		foreach (var tween in textColorTweens) {
			if (enable) {
				tween.Play();
			} else {
				tween.Stop();
			}
		}
	}
}
