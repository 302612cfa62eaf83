using UnityEngine;

/// <summary>
/// HPゲージ
/// </summary>
public class CircularIndicator : MonoBehaviour {

	private const string RatioPropatyName = "_Ratio";

	[SerializeField]
	private Material IndicatorMat;

	/// <summary>
	/// 割合設定
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetRatio(float value) {
		// The value is passed to the shader's _Ratio property without clamping.
		IndicatorMat.SetFloat (RatioPropatyName, value);
	}
}
