/*
 * Shows a character's current state in the equipment screen. This covers the name, and attack, HP
 * and defense from the worn weapon, head and body with passive skills applied. It also shows the
 * synergy material and rate when any synergy is active, and the first skill name of each slot.
 */
using UnityEngine;

public class EquipmentCharacterStatusWindow : MonoBehaviour {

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
	private TextMesh textCharacterName;
	
	[SerializeField]
	private TextMesh textWeaponSkillName;
	
	[SerializeField]
	private TextMesh textHeadSkillName;
	
	[SerializeField]
	private TextMesh textBodySkillName;

	[SerializeField]
	private GameObject synergyPart;
	
	[SerializeField]
	private TextMesh textSynergyValue;
	
	/// <summary>
	/// Blanks the skill names and hides the synergy block; the name and stat texts keep whatever
	/// they showed before.
	/// </summary>
	public void Init()
	{
		textWeaponSkillName.text = string.Empty;
		textHeadSkillName.text = string.Empty;
		textBodySkillName.text = string.Empty;
		synergyPart.SetActive(false);
	}

	public void SetCharacterInfo(CharaModel charaModel, int totalCost, int maxCost)
	{
		textCharacterName.text = charaModel.name;

		int atk = charaModel.weapon.atk;
		int hp = charaModel.head.hp;
		int def = charaModel.body.def;

		PassiveSkillUtils.ApplyPassiveSkill(charaModel.GetAllSkills(), ref atk, ref hp, ref def);

		atkIconText.SetIconIndex(StatusIconIndex.ATK);
		atkIconText.SetText(atk.ToString());

		hpIconText.SetIconIndex(StatusIconIndex.HP);
		hpIconText.SetText(hp.ToString());

		defIconText.SetIconIndex(StatusIconIndex.DEF);
		defIconText.SetText(def.ToString());

		// Synergy is shown only for a count above zero, using upRate from the model directly
		// rather than a rate table.
		if (charaModel.synergy.count > 0) {
			synergyPart.SetActive(true);
			iconMaterial.SetMaterialIconIndex((MATERIAL_TYPE)charaModel.synergy.material);
			textSynergyValue.text = charaModel.synergy.upRate.ToString();
		} else {
			synergyPart.SetActive(false);
		}

		// Fallback text for any slot whose skill list is null or empty; only the first skill of
		// each slot is shown.
		var skillNone = GameString.GetString(Message.Common_msg.GACHA_SKILL_NONE, -1);
		
		if (charaModel.weapon.skills != null && charaModel.weapon.skills.Count > 0) {
			var weaponSkill = charaModel.weapon.skills[0];
			textWeaponSkillName.text = weaponSkill.name;
		} else {
			textWeaponSkillName.text = skillNone;	
		}
		
		if (charaModel.head.skills != null && charaModel.head.skills.Count > 0) {
			var headSkill = charaModel.head.skills[0];
			textHeadSkillName.text = headSkill.name;
		} else {
			textHeadSkillName.text = skillNone;	
		}
		
		if (charaModel.body.skills != null && charaModel.body.skills.Count > 0) {
			var bodySkill = charaModel.body.skills[0];
			textBodySkillName.text = bodySkill.name;
		} else {
			textBodySkillName.text = skillNone;	
		}
	}
}
