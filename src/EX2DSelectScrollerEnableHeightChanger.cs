/*
 * Switches the select scroller's scroll-enabled height when the orientation changes: landscape
 * uses landscapeHeight, and every other orientation uses portraitHeight. Both values are passed on
 * as stored, with no scaling.
 */
using UnityEngine;

/// <summary>
/// セレクタースクロールの有効高さを変更
/// スクロールの範囲を区切る為
/// </summary>
public class EX2DSelectScrollerEnableHeightChanger : OrientationHandler
{
	[SerializeField]
	[AutoSet(false)]
	private EX2D_Select_Scroller selectorScoller;
	[SerializeField]
	private float				 landscapeHeight;
	[SerializeField]
	private float				 portraitHeight;

	protected override void OnChangedOrientation(OrientationManager.Orientation o)
	{
		if (o == OrientationManager.Orientation.LANDSCAPE) {
			selectorScoller.SetScrollEnableHeight(landscapeHeight);
		} else {
			selectorScoller.SetScrollEnableHeight(portraitHeight);

		}
	}
}
