/*
 * Fills a synergy description window with fixed weapon, head and body icons and sets every
 * material icon to one material type.
 */
using UnityEngine;

using Message;

public class EquipmentSynergyDescriptionWindow : MonoBehaviour {
	
	[SerializeField] private IconEquipmentType	iconWeapon;
	[SerializeField] private IconEquipmentType	iconHead;
	[SerializeField] private IconEquipmentType	iconBody;
	[SerializeField] private IconMaterial[]		iconMaterials;

	public void Init (MATERIAL_TYPE materialType) {

		iconWeapon.SetEquipmentIconIndex( EQUIPMENT_TYPE.WEAPON );
		iconHead.SetEquipmentIconIndex( EQUIPMENT_TYPE.HEAD );
		iconBody.SetEquipmentIconIndex( EQUIPMENT_TYPE.BODY );
		// NONE is shown with the CRYSTAL icon, so the material icons always show some material.
		if ( materialType == MATERIAL_TYPE.NONE ) {
			materialType	= MATERIAL_TYPE.CRYSTAL;
		}
		foreach ( IconMaterial im in iconMaterials ) {
			im.SetMaterialIconIndex( materialType );
		}


	}
}
