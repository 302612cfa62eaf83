/*
 * On every orientation change, copies this object's current local scale into the button's default
 * scale.
 */
using UnityEngine;

/// <summary>
/// ボタンのスケールを親のスケールに合わせるコンポーネント
/// </summary>
public class EX2DButtonScaleFitter : OrientationHandler
{
	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	private EX2D_Button button;

	protected override void OnChangedOrientation (OrientationManager.Orientation o)
	{
		button.DefaultScale = transform.localScale;
	}
}
