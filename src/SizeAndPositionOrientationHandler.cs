/*
 * Base for handlers that also resize. After the position handler has run, it picks the landscape
 * or portrait size and passes it to the subclass's SetSize. When worldSize is true, the stored
 * size is used as is; otherwise it first goes through OrientationManager.CalcSizeForLandscape or
 * CalcSizeForPortrait.
 */
using UnityEngine;

/// <summary>
/// 座標とサイズの変更機能を持ったハンドラ
/// </summary>
public abstract class SizeAndPositionOrientationHandler : PositionOrientationHandler
{
	#region Seriaized Field
	public bool worldSize;

	/// <summary>
	/// 横向きの時のサイズ
	/// </summary>
	[SerializeField]
	private Vector2	m_LandscapeSize;
	/// <summary>
	/// 縦向きの時のサイズ
	/// </summary>
	[SerializeField]
	private Vector2	m_PortraitSize;
	#endregion

	/// <summary>
	/// Subclasses apply the size to their own component.
	/// </summary>
	protected abstract void SetSize(Vector2 size);

	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		base.OnChangedOrientation(o);
		
		Vector2 size;
		if (worldSize == true) {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				size = m_LandscapeSize;
			} else {
				size = m_PortraitSize;
			}
		} else {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				size = OrientationManager.CalcSizeForLandscape(m_LandscapeSize);
			} else {
				size = OrientationManager.CalcSizeForPortrait(m_PortraitSize);
			}
		}
		SetSize(size);
	}

	#region Getter Setter
	public Vector2	LandscapeSize {
		set {
			m_LandscapeSize = value;
		}
		get {
			return m_LandscapeSize;
		}
	}

	public Vector2	PortraitSize {
		set {
			m_PortraitSize = value;
		}
		get {
			return m_PortraitSize;
		}
	}
	#endregion
}
