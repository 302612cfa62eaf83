/*
 * Adds a per-orientation size to the two-type position handler. After the base has positioned the
 * object, the size for the orientation is read from the Main or Second set chosen by currentType
 * and passed to the subclass's SetSize. With worldSize false, it first goes through
 * OrientationManager.CalcSizeForLandscape or CalcSizeForPortrait; with worldSize true, it is used
 * as stored.
 */
using UnityEngine;
/// <summary>
/// 横と縦で座標とサイズが切り替わる回転機能を持ったハンドラ
/// </summary>
public abstract class TwoTypeSizeAndPositionOrientationHandler : TwoTypePositionOrientationHandler
{
	#region Seriaized Field
	[SerializeField]
	private bool worldSize;
	/// <summary>
	/// 横向きの時のサイズ
	/// </summary>
	[SerializeField]
	private Vector2	m_MainLandscapeSize;
	[SerializeField]
	private Vector2	m_SecondLandscapeSize;
	/// <summary>
	/// 縦向きの時のサイズ
	/// </summary>
	[SerializeField]
	private Vector2	m_MainPortraitSize;
	[SerializeField]
	private Vector2	m_SecondPortraitSize;
	#endregion

	protected abstract void SetSize(Vector2 size);

	/// <summary>
	/// Position is applied before size, so SetSize runs after the transform has moved.
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		base.OnChangedOrientation(o);
		
		Vector2 size;
		if (worldSize == true) {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				size = landscapeSize;
			} else {
				size = portraitSize;
			}
		} else {
			if (o == OrientationManager.Orientation.LANDSCAPE) {
				size = OrientationManager.CalcSizeForLandscape(landscapeSize);
			} else {
				size = OrientationManager.CalcSizeForPortrait(portraitSize);
			}
		}
		SetSize(size);
	}

	#region Getter Setter
	/// <summary>
	/// These are private, so outside this class the sizes come only from the serialized fields.
	/// </summary>
	private Vector2	landscapeSize {
		set {
			if (currentType == Type.Main) {
				m_MainLandscapeSize = value;
			} else {
				m_SecondLandscapeSize = value;				
			}
		}
		get {
			if (currentType == Type.Main) {
				return m_MainLandscapeSize;
			} else {
				return m_SecondLandscapeSize;
			}
		}
	}

	private Vector2	portraitSize {
		set {
			if (currentType == Type.Main) {
				m_MainPortraitSize = value;
			} else {
				m_SecondPortraitSize = value;
			}
		}
		get {
			if (currentType == Type.Main) {
				return m_MainPortraitSize;
			} else {
				return m_SecondPortraitSize;
			}
		}
	}
	#endregion
}
