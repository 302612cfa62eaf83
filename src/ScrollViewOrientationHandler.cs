/*
 * Adapts an EX2D_ScrollView on the same object to the orientation. Before delegating to the base
 * class, it sets the line count, optionally pins the item locator at a fixed position with the
 * collider off, and applies an item scale. The base then positions the object and computes a size
 * that arrives in SetSize here. SetSize resizes the view and has the helper recompute its layout.
 */
using UnityEngine;

/// <summary>
///  スクロールビューサポート
/// </summary>
public class ScrollViewOrientationHandler : SizeAndPositionOrientationHandler
{
	#region Property

	/// <summary>
	/// Found with GetComponent on first use and cached; if the object has no EX2D_ScrollView, this
	/// returns null and the lookup repeats on the next access.
	/// </summary>
	public EX2D_ScrollView ScrollView {
		get {
			if (m_ScrollView == null) {
				m_ScrollView = gameObject.GetComponent<EX2D_ScrollView>();
			}
			return m_ScrollView;
		}
	}	
	/// <summary>
	/// Cached the same way as ScrollView, for the EX2D_ScrollView_Helper on this object.
	/// </summary>
	public EX2D_ScrollView_Helper Helper {
		get {
			if (m_ScrollViewHelper == null) {
				m_ScrollViewHelper = gameObject.GetComponent<EX2D_ScrollView_Helper>();
			}
			return m_ScrollViewHelper;
		}
	}
	
	/// <summary>
	/// When false, this handler neither sets the line count nor runs any helper recomputation; it
	/// only sets the view size.
	/// </summary>
	public bool EnableHelperChange {
		set {
			m_EnableHelperChange = value;
		}
		get {
			return m_EnableHelperChange;
		}
	}
	
	public EX2D_ScrollView_Parameter LandscapeParam {
		get {
			return m_LandscapeParam;
		}
		set {
			m_LandscapeParam = value;
		}
	}
	
	public EX2D_ScrollView_Parameter PortraitParam {
		get {
			return m_PortraitParam;
		}
		set {
			m_PortraitParam = value;
		}
	}
	#endregion

	#region	Private Field
	/// <summary>
	/// スクロールビュー
	/// </summary>
	private EX2D_ScrollView			m_ScrollView;
	/// <summary>
	/// スクロールビューコントローラー
	/// </summary>
	private EX2D_ScrollView_Helper	m_ScrollViewHelper;
	/// <summary>
	/// 横向きの時のライン数
	/// </summary>
	[SerializeField]
	private int	m_LandscapeLine;
	/// <summary>
	/// 縦向きの時のライン数
	/// </summary>
	[SerializeField]
	private int	m_PortraitLine;

	/// <summary>
	/// 縦向きの時は固定
	/// </summary>
	[SerializeField]
	private bool	m_IsFreezePortrait;
	/// <summary>
	/// 横向きの時は固定
	/// </summary>
	[SerializeField]
	private bool	m_IsFreezeLandscape;

	/// <summary>
	/// 横向きの時のパラメータ
	/// </summary>
	[SerializeField]
	private EX2D_ScrollView_Parameter m_LandscapeParam;
	/// <summary>
	/// 縦向きの時のパラメータ
	/// </summary>
	[SerializeField]
	private EX2D_ScrollView_Parameter m_PortraitParam;

	/// <summary>
	/// 回転操作を有効にする
	/// </summary>
	[SerializeField]
	private	bool		m_EnableHelperChange = true;
	/// <summary>
	/// 縦時の固定位置
	/// </summary>
	[SerializeField]
	private Vector3		m_FreezePosPortrait		= Vector3.zero;
	/// <summary>
	/// 横時の固定位置
	/// </summary>
	[SerializeField]
	private Vector3		m_FreezePosLandscape	= Vector3.zero;
	/// <summary>
	/// 横時のアイテムの倍率
	/// </summary>
	[SerializeField]
	private float		m_LandscapeItemScale	= 1f;
	/// <summary>
	/// 縦時のアイテムの倍率
	/// </summary>
	[SerializeField]
	private float		m_PortraitItemScale		= 1f;
	
	#endregion

	/// <summary>
	/// 向きが変わった時に呼ばれる
	/// </summary>
	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		if (o == OrientationManager.Orientation.LANDSCAPE) {
			// A line count of 0 or less leaves the helper's count untouched here; SetSize then
			// calls UpdateLineNum for that case.
			if (m_LandscapeLine > 0 && EnableHelperChange) {
				Helper.SetLineNum(m_LandscapeLine);
			}
			// The freeze position is written only when a locator transform exists.
			if (m_IsFreezeLandscape == true && ScrollView.LocatorTransform != null) {
				ScrollView.LocatorTransform.localPosition = m_FreezePosLandscape;
			}
			// A frozen view gets its collider disabled; an unfrozen one gets it enabled again on
			// each change.
			ScrollView.collider.enabled = !m_IsFreezeLandscape;

			if (ScrollView.LocatorTransform != null) {
				ScrollView.LocatorTransform.localScale = new Vector3(m_LandscapeItemScale, m_LandscapeItemScale, 1f);
			}
			// The item scale goes both to the locator's x and y scale and to
			// ScrollViewContentScale, even when there is no locator.
			ScrollView.ScrollViewContentScale = m_LandscapeItemScale;

		} else {
			if (m_PortraitLine > 0 && EnableHelperChange) {
				Helper.SetLineNum(m_PortraitLine);
			}
			if (m_IsFreezePortrait == true && ScrollView.LocatorTransform != null) {
				ScrollView.LocatorTransform.localPosition = m_FreezePosPortrait;
			}
			ScrollView.collider.enabled = !m_IsFreezePortrait;
			
			if (ScrollView.LocatorTransform != null) {
				ScrollView.LocatorTransform.localScale = new Vector3(m_PortraitItemScale, m_PortraitItemScale, 1f);
			}
			ScrollView.ScrollViewContentScale = m_PortraitItemScale;

		}
		// Runs last so the line count and item scale are already in place when the base computes
		// the size and calls SetSize.
		base.OnChangedOrientation(o);
	}
	/// <summary>
	/// ScrollViewSize is always updated; the helper steps below run only when EnableHelperChange is
	/// true.
	/// </summary>
	protected override void	SetSize(Vector2 size)
	{
		ScrollView.ScrollViewSize = size;

		if (EnableHelperChange == false) {
			return;
		}

		// Decides by the base class's m_CurrentOrientation, not by the orientation passed to
		// OnChangedOrientation.
		if ((m_CurrentOrientation == OrientationManager.Orientation.LANDSCAPE && m_LandscapeLine <= 0) ||
			(m_CurrentOrientation == OrientationManager.Orientation.PORTRAIT && m_PortraitLine <= 0)) {
			Helper.UpdateLineNum();
		}
		
		Helper.UpdateStartPosition();
		Helper.RepositionItems();
		Helper.UpdateClipper(false);
		Helper.UpdateScrollContentSize(0f, 0f);
		Helper.UpdateColliderSize();
	}
}
