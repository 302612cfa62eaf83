/*
 * Places the object at the landscape or portrait viewport point when the orientation changes, then
 * sets its local Z to that orientation's value. The setters let code build the handler and give it
 * a parent handler and Z values.
 */
using UnityEngine;

/// <summary>
/// 縦と横で座標を切り替える回転ハンドラ
/// </summary>
public class PositionOrientationHandler : OrientationHandler
{
	// Positions are viewport points (0..1) placed by OrientationManager.CalcPosition relative to Root;
	// the Z values are local.
	#region Seriaized Field
	/// <summary>
	/// ポジションの原点位置
	/// </summary>
	[SerializeField]
	private Transform	m_Root;
	/// <summary>
	/// 横向きの時の位置
	/// </summary>
	public Vector2	landscapePosition;
	/// <summary>
	/// 縦向きの時の位置
	/// </summary>
	public Vector2	portraitPosition;
	[SerializeField]
	private float	m_LandscapeZ;
	[SerializeField]
	private float	m_PortraitZ;
	#endregion

	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		Transform trans = transform;
		float z;

		// Every orientation other than LANDSCAPE, UNKNOWN included, uses the portrait point and Z.
		if (o == OrientationManager.Orientation.LANDSCAPE) {
			trans.position = OrientationManager.CalcPosition(m_Root, landscapePosition, trans.position.z);
			z = m_LandscapeZ;
		} else {
			trans.position = OrientationManager.CalcPosition(m_Root, portraitPosition, trans.position.z);
			z = m_PortraitZ;
		}
		// Done after the position is placed, so this local Z replaces whatever Z CalcPosition
		// produced from the current one.
		Vector3 local = trans.localPosition;
		local.z = z;
		trans.localPosition = local;
	}

	#region Getter Setter
	public Transform Root {
		get {
			return m_Root;
		}
		set {
			m_Root = value;
		}
	}
	public PositionOrientationHandler ParentHandler {
		set {
			parentHandler = value;
		}
	}
	public float LandscapeZ {
		set {
			m_LandscapeZ = value;
		}
	}
	public float PortraitZ {
		set {
			m_PortraitZ = value;
		}
	}
	#endregion
}
