/*
 * Describes one player character, meaning avatar, synergy, four equipped parts and skills, and
 * turns it into a runtime PlayerParameter and a list of model load commands. Mannequin factories
 * build placeholder characters from default head and body models, and ChangeGender resets head,
 * body and synergy to gender defaults. The synergy and skill methods preview an equipment change
 * without mutating the character: CulculateSynergyCount counts matching materials, ApplySynergy
 * scales stats by a rate chosen by that count, and ApplyPassiveSkillsAndSynergy then applies
 * passive skills gathered by the same slot-replacement rule. Asset paths are built by filling a
 * "%s" placeholder from the avatar face key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Message;

[Serializable]
public class CharaModel
{
	/// <summary>
	/// Rows are indexed by the numeric GENDER value and columns by MannequinModel (Head, Body); the
	/// first two rows hold the same models.
	/// </summary>
	public static readonly string[,] mannequinModels = new string[,]
	{
		{
			"h_m1_0000_01_0",
			"b_m0_0000_01_0"
		},
		{
			"h_m1_0000_01_0",
			"b_m0_0000_01_0"
		},
		{
			"h_f1_0000_01_0",
			"b_f0_0000_01_0"
		}
	};

	/// <summary>
	/// Column indices into mannequinModels; Max equals the column count.
	/// </summary>
	public enum MannequinModel
	{
		Head,
		Body,
		Max
	}

	public int charaId;

	public int hp;

	public string userName;

	public string name;

	public AvatarModel avatar;

	public SynergyModel synergy;

	public WeaponModel weapon;

	public HeadModel head;

	public BodyModel body;

	public AccessoryModel accessory;

	public List<SkillModel> skills;

	public int maxCost;

	public bool leader;

	public int freeCount;

	private static PlayerParameter playerparam_prefab;

	private static Dictionary<string, int> bju;

	/// <summary>
	/// Builds an unequipped placeholder: weapon and accessory get empty model names, while head and
	/// body take the mannequin models for the gender. ChangeGender runs first so the avatar exists,
	/// and any gender other than MALE gets the "f1" face. A gender whose value is 0 reads the MALE
	/// row.
	/// </summary>
	public static CharaModel GetMannequinModel(GENDER gender)
	{
		CharaModel charaModel = new CharaModel();
		charaModel.weapon = new WeaponModel();
		charaModel.accessory = new AccessoryModel();
		charaModel.head = new HeadModel();
		charaModel.body = new BodyModel();
		charaModel.ChangeGender((gender != GENDER.MALE) ? "f1" : "m1");
		GENDER generalGender = ((int)gender == 0) ? GENDER.MALE : gender;
		charaModel.weapon.model = string.Empty;
		charaModel.accessory.model = string.Empty;
		charaModel.head.model = CharaModel.mannequinModels[(int)generalGender, 0];
		charaModel.body.model = CharaModel.mannequinModels[(int)generalGender, 1];
		return charaModel;
	}

	/// <summary>
	/// Same placeholder, with face and eye copied from the character charaModels returns for the
	/// gender; the avatar is non-null because ChangeGender created it.
	/// </summary>
	public static CharaModel GetMannequinModel(GENDER gender, CharaModels charaModels)
	{
		CharaModel mannequinModel = CharaModel.GetMannequinModel(gender);
		CharaModel charaForEquipmentDetail = charaModels.GetCharaForEquipmentDetail(gender);
		mannequinModel.avatar.face = charaForEquipmentDetail.avatar.face;
		mannequinModel.avatar.eye = charaForEquipmentDetail.avatar.eye;
		return mannequinModel;
	}

	/// <summary>
	/// Only the weapon's atk is fed in; hp and def share one scratch variable whose result is
	/// dropped, so just the adjusted attack comes back.
	/// </summary>
	public int GetAtkIncludingPassiveSkill()
	{
		int num = 0;
		int num2 = this.weapon.atk;
		PassiveSkillUtils.ApplyPassiveSkill(this.skills, ref num2, ref num, ref num);
		return num2;
	}

	/// <summary>
	/// Same pattern as the attack getter, but only the head's hp is adjusted and returned.
	/// </summary>
	public int GetHpIncludingPassiveSkill()
	{
		int num = 0;
		int num2 = this.head.hp;
		PassiveSkillUtils.ApplyPassiveSkill(this.skills, ref num, ref num2, ref num);
		return num2;
	}

	/// <summary>
	/// Same pattern again, returning the body's def after passive skills.
	/// </summary>
	public int GetDefIncludingPassiveSkill()
	{
		int num = 0;
		int num2 = this.body.def;
		PassiveSkillUtils.ApplyPassiveSkill(this.skills, ref num, ref num, ref num2);
		return num2;
	}

	/// <summary>
	/// An existing avatar keeps its eye value; eye 1 is set only when the avatar is created here.
	/// Synergy, head and body are replaced with fresh defaults, so the equipped head and body are
	/// lost while weapon and accessory stay. The body is built after the face is set because IsMan
	/// reads it.
	/// </summary>
	public void ChangeGender(string avatarKey)
	{
		if (this.avatar == null)
		{
			this.avatar = new AvatarModel();
			this.avatar.eye = 1;
		}
		this.avatar.face = avatarKey;
		this.synergy = new SynergyModel();
		this.head = new HeadModel(avatarKey);
		this.body = new BodyModel(this.IsMan());
	}

	/// <summary>
	/// Only the first character of the face key counts: "m2" is male, any other first letter is
	/// female; the face must be non-empty.
	/// </summary>
	public bool IsMan()
	{
		return this.avatar.face[0] == 'm';
	}

	/// <summary>
	/// Gender values other than MALE and FEMALE never match.
	/// </summary>
	public bool TestGender(GENDER gender)
	{
		return (this.IsMan() && gender == GENDER.MALE) || (!this.IsMan() && gender == GENDER.FEMALE);
	}

	public string GetWeaponModelPath()
	{
		string model = this.weapon.model;
		return model;
	}

	/// <summary>
	/// Body models take a one-letter sign for "%s", so a male avatar turns "b_%s..." into "b_m...";
	/// the thumbnail variant below uses "m1" or "f1" instead.
	/// </summary>
	public string GetBodyModelPath()
	{
		return this.body.model.Replace("%s", (!this.IsMan()) ? "f" : "m");
	}

	public string GetBodyModelThumbnailPath()
	{
		return this.body.model.Replace("%s", (!this.IsMan()) ? "f1" : "m1");
	}

	/// <summary>
	/// The whole face key fills "%s", so the head asset varies by face, not only by gender.
	/// </summary>
	public string GetHeadModelPath()
	{
		return this.head.model.Replace("%s", this.avatar.face);
	}

	/// <summary>
	/// Unrecognised keys, and a null face, fall back to FEMALE1.
	/// </summary>
	public FACE_TYPE GetFaceType()
	{
		string face = this.avatar.face;
		switch (face)
		{
		case "f1":
			return FACE_TYPE.FEMALE1;
		case "f2":
			return FACE_TYPE.FEMALE2;
		case "f3":
			return FACE_TYPE.FEMALE3;
		case "m1":
			return FACE_TYPE.MALE1;
		case "m2":
			return FACE_TYPE.MALE2;
		case "m3":
			return FACE_TYPE.MALE3;
		default:
			return FACE_TYPE.FEMALE1;
		}
	}

	/// <summary>
	/// Sums the cost of all four parts, so each part must be non-null.
	/// </summary>
	public int cost
	{
		get
		{
			return this.head.cost + this.body.cost + this.weapon.cost + this.accessory.cost;
		}
	}

	/// <summary>
	/// The prefab is loaded from Resources once and cached in a static field; each call
	/// instantiates a fresh copy for the caller.
	/// </summary>
	public PlayerParameter ToPlayerParameter(int idx)
	{
		if (CharaModel.playerparam_prefab == null)
		{
			CharaModel.playerparam_prefab = (Resources.Load("Data/Character/Player/Player", typeof(PlayerParameter)) as PlayerParameter);
		}
		PlayerParameter playerParameter = (PlayerParameter)UnityEngine.Object.Instantiate(CharaModel.playerparam_prefab);
		playerParameter.CharaType = CHARA_TYPE.PLAYER;
		// Speed sums weapon, body and head rapidity; the accessory adds none.
		playerParameter.Atb = this.weapon.rapidity + this.body.rapidity + this.head.rapidity;
		// Max HP comes from the character's own hp field, not from the parts.
		playerParameter.MaxHP = this.hp;
		// Negative part defenses count as zero: head -3, body 5 and accessory 2 give 7.
		playerParameter.Defense = Mathf.Max(this.head.def, 0) + Mathf.Max(this.body.def, 0) + Mathf.Max(this.accessory.def, 0);
		playerParameter.BodyPath = this.GetBodyModelPath();
		playerParameter.HeadPath = this.GetHeadModelPath();
		playerParameter.BodyVersion = this.body.modelVersion;
		playerParameter.HeadVersion = this.head.modelVersion;
		playerParameter.MoveEffectPath = "slide/fire_slide";
		playerParameter.WeaponParam = this.weapon.ToWeaponParameter();
		playerParameter.HeadParam = this.head.ToHeadParameter();
		playerParameter.BodyParam = this.body.ToBodyParameter();
		playerParameter.AccessoryParam = this.accessory.ToAccessoryParameter();
		playerParameter.EyeType = this.avatar.eye;
		playerParameter.IsMan = this.IsMan();
		playerParameter.PlayerCharacterName = this.name;
		return playerParameter;
	}

	/// <summary>
	/// Three commands in head, body, weapon order; the accessory model is not loaded, and the
	/// weapon name is used without placeholder substitution.
	/// </summary>
	public List<LoadCommand> GetLoadCommandList()
	{
		List<LoadCommand> list = new List<LoadCommand>();
		list.Add(new LoadCommand(this.GetHeadModelPath(), this.head.modelVersion, false));
		list.Add(new LoadCommand(this.GetBodyModelPath(), this.body.modelVersion, false));
		list.Add(new LoadCommand(this.weapon.model, this.weapon.modelVersion, false));
		return list;
	}

	/// <summary>
	/// Previews the synergy for one change. A selected item replaces the material of its own slot;
	/// with no selection, the slot named by position counts as emptied. Only weapon, head and body
	/// take part. The most frequent material wins, and on a tie the first to reach the count wins
	/// because the comparison is strict: weapon A, head B, body C gives A with 1, and weapon A,
	/// head B, body A gives A with 2. synergyCount ranges from 0 to 3.
	/// </summary>
	public void CulculateSynergyCount(EquipmentModel selectedEquipment, EQUIPMENT_TYPE position, out MATERIAL_TYPE synergyMaterial, out int synergyCount)
	{
		synergyMaterial = MATERIAL_TYPE.NO_MATERIAL;
		synergyCount = 0;
		MATERIAL_TYPE material_TYPE = (MATERIAL_TYPE)this.weapon.material;
		MATERIAL_TYPE material_TYPE2 = (MATERIAL_TYPE)this.head.material;
		MATERIAL_TYPE material_TYPE3 = (MATERIAL_TYPE)this.body.material;
		if (selectedEquipment != null)
		{
			switch (selectedEquipment.GetEquipmentType())
			{
			case EQUIPMENT_TYPE.WEAPON:
				material_TYPE = selectedEquipment.GetMaterialType();
				break;
			case EQUIPMENT_TYPE.HEAD:
				material_TYPE2 = selectedEquipment.GetMaterialType();
				break;
			case EQUIPMENT_TYPE.BODY:
				material_TYPE3 = selectedEquipment.GetMaterialType();
				break;
			}
		}
		else
		{
			switch (position)
			{
			case EQUIPMENT_TYPE.WEAPON:
				material_TYPE = MATERIAL_TYPE.NO_MATERIAL;
				break;
			case EQUIPMENT_TYPE.HEAD:
				material_TYPE2 = MATERIAL_TYPE.NO_MATERIAL;
				break;
			case EQUIPMENT_TYPE.BODY:
				material_TYPE3 = MATERIAL_TYPE.NO_MATERIAL;
				break;
			}
		}
		List<MATERIAL_TYPE> list = new List<MATERIAL_TYPE>
		{
			material_TYPE,
			material_TYPE2,
			material_TYPE3
		};
		Dictionary<MATERIAL_TYPE, int> dictionary = new Dictionary<MATERIAL_TYPE, int>();
		foreach (MATERIAL_TYPE material_TYPE4 in list)
		{
			// Both NO_MATERIAL and a raw 0 are skipped as empty slots.
			if (material_TYPE4 != MATERIAL_TYPE.NO_MATERIAL && (int)material_TYPE4 != 0)
			{
				if (!dictionary.ContainsKey(material_TYPE4))
				{
					dictionary.Add(material_TYPE4, 0);
				}
				dictionary[material_TYPE4]++;
				if (synergyCount < dictionary[material_TYPE4])
				{
					synergyMaterial = material_TYPE4;
					synergyCount = dictionary[material_TYPE4];
				}
			}
		}
	}

	/// <summary>
	/// Starting stats come from the current* overrides when given, else from the worn parts, and
	/// the selected item then replaces its own slot's stat. All three stats are scaled by 1 +
	/// synergyRateList[synergyCount] / 100, so the list needs entries for counts 0 to 3. For
	/// example, a rate of 10 at count 2 turns atk 100 into 110.
	/// </summary>
	public void ApplySynergy(EquipmentModel selectedEquipment, EQUIPMENT_TYPE position, EquipmentModel currentEquipedWeapon, EquipmentModel currentEquipedHead, EquipmentModel currentEquipedBody, List<int> synergyRateList, out int atk, out int hp, out int def, out MATERIAL_TYPE synergyMaterial, out int synergyCount)
	{
		atk = ((currentEquipedWeapon == null) ? this.weapon.atk : currentEquipedWeapon.atk);
		hp = ((currentEquipedHead == null) ? this.head.hp : currentEquipedHead.hp);
		def = ((currentEquipedBody == null) ? this.body.def : currentEquipedBody.def);
		this.CulculateSynergyCount(selectedEquipment, position, out synergyMaterial, out synergyCount);
		float num = 1f + (float)synergyRateList[synergyCount] / 100f;
		if (selectedEquipment != null)
		{
			switch (selectedEquipment.GetEquipmentType())
			{
			case EQUIPMENT_TYPE.WEAPON:
				atk = selectedEquipment.atk;
				break;
			case EQUIPMENT_TYPE.HEAD:
				hp = selectedEquipment.hp;
				break;
			case EQUIPMENT_TYPE.BODY:
				def = selectedEquipment.def;
				break;
			}
		}
		// Scaled values are rounded to the nearest int.
		atk = Mathf.RoundToInt((float)atk * num);
		hp = Mathf.RoundToInt((float)hp * num);
		def = Mathf.RoundToInt((float)def * num);
	}

	/// <summary>
	/// Synergy is applied first and passive skills then act on the scaled values; the skills come
	/// from the same previewed slot layout, so an emptied slot adds none.
	/// </summary>
	public void ApplyPassiveSkillsAndSynergy(EquipmentModel selectedEquipment, EQUIPMENT_TYPE position, EquipmentModel currentEquipedWeapon, EquipmentModel currentEquipedHead, EquipmentModel currentEquipedBody, List<int> synergyRateList, out int atk, out int hp, out int def, out MATERIAL_TYPE synergyMaterial, out int synergyCount)
	{
		this.ApplySynergy(selectedEquipment, position, currentEquipedWeapon, currentEquipedHead, currentEquipedBody, synergyRateList, out atk, out hp, out def, out synergyMaterial, out synergyCount);
		List<SkillModel> allSkillsAfterChangeEquipment = this.GetAllSkillsAfterChangeEquipment(selectedEquipment, position, true);
		PassiveSkillUtils.ApplyPassiveSkill(allSkillsAfterChangeEquipment, ref atk, ref hp, ref def);
	}

	/// <summary>
	/// change is false, so no slot is emptied; the result holds weapon, head and body skills, not
	/// accessory skills.
	/// </summary>
	public List<SkillModel> GetAllSkills()
	{
		return this.GetAllSkillsAfterChangeEquipment(null, EQUIPMENT_TYPE.UNKNOWN, false);
	}

	/// <summary>
	/// Builds a new list on each call in weapon, head, body order and skips null lists; the
	/// SkillModel objects stay shared with the parts. A selected item swaps in its skills for its
	/// slot; without one, change decides whether the slot at position is dropped.
	/// </summary>
	private List<SkillModel> GetAllSkillsAfterChangeEquipment(EquipmentModel selectedEquipment, EQUIPMENT_TYPE position, bool change = true)
	{
		List<SkillModel> list = this.weapon.skills;
		List<SkillModel> list2 = this.head.skills;
		List<SkillModel> list3 = this.body.skills;
		if (selectedEquipment != null)
		{
			switch (selectedEquipment.GetEquipmentType())
			{
			case EQUIPMENT_TYPE.WEAPON:
				list = selectedEquipment.skills;
				break;
			case EQUIPMENT_TYPE.HEAD:
				list2 = selectedEquipment.skills;
				break;
			case EQUIPMENT_TYPE.BODY:
				list3 = selectedEquipment.skills;
				break;
			}
		}
		else if (change)
		{
			switch (position)
			{
			case EQUIPMENT_TYPE.WEAPON:
				list = null;
				break;
			case EQUIPMENT_TYPE.HEAD:
				list2 = null;
				break;
			case EQUIPMENT_TYPE.BODY:
				list3 = null;
				break;
			}
		}
		List<SkillModel> list4 = new List<SkillModel>();
		if (list != null)
		{
			list4.AddRange(list);
		}
		if (list2 != null)
		{
			list4.AddRange(list2);
		}
		if (list3 != null)
		{
			list4.AddRange(list3);
		}
		return list4;
	}
}
