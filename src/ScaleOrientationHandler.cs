/*
 * Applies a per-orientation local scale. If an EX2D_Button sits on the same object, it also pushes
 * that scale into the button's scale setting, keeping the button's pressed scale.
 */
using UnityEngine;

public class ScaleOrientationHandler : OrientationHandler
{
	private EX2D_Button	m_Button;

	public Vector3	portraitLocalScale  = new Vector3(1.0f, 1.0f, 1.0f);
	public Vector3	landscapeLocalScale = new Vector3(1.0f, 1.0f, 1.0f);

	/// <summary>
	/// 向きが変わった時に呼ばれる
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation orientation)
	{
		// Orientation values other than PORTRAIT and LANDSCAPE leave the scale as it is.
		switch(orientation) {
		case OrientationManager.Orientation.PORTRAIT:
			transform.localScale = portraitLocalScale;
			break;
		case OrientationManager.Orientation.LANDSCAPE:
			transform.localScale = landscapeLocalScale;
			break;
		}
		if (m_Button == null) {
			m_Button = gameObject.GetComponent<EX2D_Button>();
		}
		if (m_Button != null) {
			m_Button.SetScaleSetting(transform.localScale, m_Button.PressedScale);
		}
	}
}
