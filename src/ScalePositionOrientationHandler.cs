/*
 * Adds a per-orientation local scale to the position handler. The base class runs first, then
 * localScale is set to m_LandscapeScale or m_PortlaitScale. That scale is copied into any
 * EX2D_Button on the object as its default scale.
 */
using UnityEngine;
/// <summary>
///	スケール＆ポジション回転ハンドラー
/// </summary>
public class ScalePositionOrientationHandler : PositionOrientationHandler
{
	#region Serialize Field
	/// <summary>
	/// 横時のスケール
	/// </summary>
	[SerializeField]
	private Vector3 m_LandscapeScale;
	/// <summary>
	/// 縦時のスケール
	/// </summary>
	[SerializeField]
	private Vector3 m_PortlaitScale;
	#endregion

	/// <summary>
	/// 向きが変わった時に呼ばれる
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		base.OnChangedOrientation(o);

		// Looked up on every call; without a button, the scale is still applied.
		EX2D_Button button = GetComponent<EX2D_Button>();
		Vector3		scale = Vector3.one;

		if (o == OrientationManager.Orientation.LANDSCAPE) {
			scale = m_LandscapeScale;
		} else {
			scale = m_PortlaitScale;
		}
		transform.localScale = scale;
		
		if (button != null) {
			button.DefaultScale = scale;
		}
	}

	#region Getter Setter
	public Vector3  landscapeScale {
		set {
			m_LandscapeScale = value;
		}
		get {
			return m_LandscapeScale;
		}
	}
	public Vector3  portlaitScale {
		set {
			m_PortlaitScale = value;
		}
		get {
			return m_PortlaitScale;
		}
	}
	#endregion
}
