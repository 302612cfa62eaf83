/*
 * Shows a material icon at frame index type minus 1, so value 1 maps to frame 0; UNKNOWN and
 * NO_MATERIAL hide the icon instead.
 */
using UnityEngine;

public class IconMaterial : ToggleImage {
	public void SetMaterialIconIndex(MATERIAL_TYPE type) {
        if(type==MATERIAL_TYPE.UNKNOWN || type==MATERIAL_TYPE.NO_MATERIAL) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            SetIndex((int)type - 1);
        }
    }
}
