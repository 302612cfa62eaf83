/*
 * On Awake, sets the "Custom/HideMask" shader on the material of this object's exSprite, or of its
 * exSpriteBorder when there is no exSprite.
 */
using UnityEngine;


public class MaskingSprite : MonoBehaviour {

    const string maskingShaderName = "Custom/HideMask";

	// Use this for initialization
	void Awake ()
    {
        Material material = null;

        exSprite spr = GetComponent<exSprite>();
        if (spr != null)
        {
            material = spr.renderer.material;
        }
        else
        {
            exSpriteBorder spr_b = null;
            spr_b = GetComponent<exSpriteBorder>();
            material = spr_b.renderer.material;
        }

        material.shader = Shader.Find(MaskingSprite.maskingShaderName);
    }
}
