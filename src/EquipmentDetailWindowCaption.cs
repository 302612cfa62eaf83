/*
 * Fills in the caption of a detail window: a name and a rarity icon, plus type and material icons
 * for equipment. Weapons show the weapon-type icon in place of the equipment-type icon, while
 * plain items hide all type and material icons. Each icon is found through a PrefabLocator each
 * time it is accessed.
 */
using UnityEngine;
using Message;

public class EquipmentDetailWindowCaption : MonoBehaviour {

	[SerializeField]
	private		TextMesh	textName;

	[SerializeField]
	private PrefabLocator _iconEquipmentTypeLocator;
	private IconEquipmentType iconEquipmentType {
		get {
			return _iconEquipmentTypeLocator.GetInstance<IconEquipmentType>();
		}
	}
	[SerializeField]
	private PrefabLocator _iconMaterialLocator;
	private IconMaterial iconMaterial {
		get {
			return _iconMaterialLocator.GetInstance<IconMaterial>();
		}
	}
	[SerializeField]
	private PrefabLocator _iconWeaponTypeLocator;
	private IconWeaponType iconWeaponType {
		get {
			return _iconWeaponTypeLocator.GetInstance<IconWeaponType>();
		}
	}

	[SerializeField]
	private PrefabLocator _rarityIconLocator;
	private UIRarityIcon rarityIcon {
		get {
			return _rarityIconLocator.GetInstance<UIRarityIcon>();
		}
	}

	public void SetEquipmentInfo(
			EquipmentModel equipmentModel
		) {			
		EQUIPMENT_TYPE type = equipmentModel.GetEquipmentType();
		// Exactly one of the two type icons is active afterwards: weapon type for weapons,
		// equipment type otherwise.
		if (type == EQUIPMENT_TYPE.WEAPON) {
			iconEquipmentType.gameObject.SetActive( false );
			iconWeaponType.gameObject.SetActive( true );
			
			iconWeaponType.SetWeaponIconIndex(equipmentModel.ToWeaponModel().ToWeaponParameter().GetWeaponType());
		}
		else {
			iconEquipmentType.gameObject.SetActive( true );
			iconEquipmentType.SetEquipmentIconIndex(type);
			
			iconWeaponType.gameObject.SetActive( false );			
		}

		rarityIcon.SetRarityIconIndex( equipmentModel.GetRarity() );
		// The ShaderChanger on the rarity icon is run again after each index change.
		rarityIcon.GetComponent<ShaderChanger>().Change();
		iconMaterial.gameObject.SetActive( true );
		iconMaterial.SetMaterialIconIndex( equipmentModel.GetMaterialType() );
		SetName( equipmentModel.name );
	}
	public void SetItemInfo(ItemModel itemModel)
	{
		rarityIcon.SetRarityIconIndex( itemModel.GetRarity() );
		rarityIcon.GetComponent<ShaderChanger>().Change();
		SetName( itemModel.name );

		iconEquipmentType.gameObject.SetActive( false );
		iconWeaponType.gameObject.SetActive( false );
		iconMaterial.gameObject.SetActive( false );
	}

	private void SetName(string name) {
		textName.text = name;
		// Names of 13 or more characters get a local scale with X set to 0.9: a 12-character name
		// keeps scale one, a 13-character one becomes (0.9, 1, 1).
		if (name.Length >= 13) {
			textName.transform.localScale = Vector3.one.MergeX( 0.9f );
		}
		else {
			textName.transform.localScale = Vector3.one;
		}
	}
}
