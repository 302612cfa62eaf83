/*
 * Drives a gauge material's shader: SetRatio writes the fill ratio to _Ratio, and Scroll sets
 * _ScrollSpeed to the serialized speed or to zero.
 */
using UnityEngine;

/// <summary>
/// 進捗ゲージMSGで使用する進捗バー
/// </summary>
public class ShinkaProgressionArrow : MonoBehaviour {

	[SerializeField] MeshRenderer gaugeSprite;
	[SerializeField] float scrollSpeed;

	public void SetRatio(float ratio) {
		gaugeSprite.material.SetFloat("_Ratio", ratio);
	}

	public void Scroll(bool enable) {
		if (enable)
			gaugeSprite.material.SetFloat("_ScrollSpeed", scrollSpeed);
		else
			gaugeSprite.material.SetFloat("_ScrollSpeed", 0f);
	}

}
