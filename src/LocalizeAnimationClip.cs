/*
 * On Start, for any system language other than JA, replaces the exSpriteAnimation's default clip
 * and its first clip with LocalizedAnimClip; Japanese keeps the assigned clips.
 */
using UnityEngine;

/// <summary>
/// テクスチャを含むSpriteAnimationにだけ使用する.
/// </summary>
public class LocalizeAnimationClip : MonoBehaviour {

    public exSpriteAnimClip LocalizedAnimClip;
	
    //-----------------------------------------
	void Start () {	Localize();	}

    //-----------------------------------------
    //ローカライズ実行.
    public void Localize()
	{
		if( Singleton<LocalizationManager>.I.GetSystemLanguage() == Language.JA ) return;

        var anim = this.GetComponent<exSpriteAnimation>();
        anim.defaultAnimation = LocalizedAnimClip;
        // Only slot 0 of the animations array is replaced; any other clips remain as they were.
        anim.animations[0] = LocalizedAnimClip;
    }
}
