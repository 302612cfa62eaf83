/*
 * Sets the scroll view's visible size to portraitSize or landscapeSize. It then has the view's
 * helper recompute the start position, item layout, clipper, content size and collider size.
 */
using UnityEngine;

/// <summary>
/// スクロールビューの可視範囲を切り替える機能を持つハンドラ
/// </summary>

public class ScrollViewSizeOrientationHandler : OrientationHandler
{
	#region	Seriaized Field
	/// <summary>
	/// スクロールビュー
	/// </summary>
	[SerializeField]
	private EX2D_ScrollView	scrollView;

	/// <summary>
	/// 縦の時のサイズ
	/// </summary>
	public Vector2 portraitSize = new Vector2(100f, 100f);
	/// <summary>
	/// 横の時のサイズ
	/// </summary>
	public Vector2 landscapeSize = new Vector2(100f, 100f);
	#endregion

	protected override void OnChangedOrientation(OrientationManager.Orientation orientation)
	{
		switch(orientation) {
		case OrientationManager.Orientation.PORTRAIT:
			scrollView.ScrollViewSize = portraitSize;
			break;
		case OrientationManager.Orientation.LANDSCAPE:
			scrollView.ScrollViewSize = landscapeSize;
			break;
		}

		// These helper steps run for every orientation value, including one that left the size
		// unchanged.
		scrollView.Helper.UpdateStartPosition();
		scrollView.Helper.RepositionItems();
		scrollView.Helper.UpdateClipper(false);
		scrollView.Helper.UpdateScrollContentSize(0f, 0f);
		scrollView.Helper.UpdateColliderSize();
	}
}
