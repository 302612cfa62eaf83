/*
 * Sets this object's local rotation to one of two stored quaternions when the orientation changes:
 * landscape uses m_LandscapeRotation, and any other orientation uses m_PortraitRotation.
 */
using UnityEngine;

/// <summary>
/// 回転処理を行うハンドラ
/// </summary>
public class RotationOrientationHandler : OrientationHandler
{
	#region Serialize Field
	/// <summary>
	/// 横向きの時の回転角度
	/// </summary>
	[SerializeField]
	private Quaternion	m_LandscapeRotation;
	/// <summary>
	/// 縦向きの時の回転角度
	/// </summary>
	[SerializeField]
	private Quaternion	m_PortraitRotation;
	#endregion

	/// <summary>
	/// 回転メソッド
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{

		if (o == OrientationManager.Orientation.LANDSCAPE) {
			transform.localRotation	= m_LandscapeRotation;
		} else {
			transform.localRotation	= m_PortraitRotation;
		}
	}

	/// <summary>
	/// The setters only store the value; the transform changes on the next orientation change.
	/// </summary>
	public Quaternion	landscapeRotation {
		set {
			m_LandscapeRotation = value;
		}
		get {
			return m_LandscapeRotation;
		}
	}
	public Quaternion	portraitRotation {
		set {
			m_PortraitRotation = value;
		}
		get {
			return m_PortraitRotation;
		}
	}
}
