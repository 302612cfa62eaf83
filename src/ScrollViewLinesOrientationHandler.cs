/*
 * Changes how many items the scroll view's helper places on one line, using portraitLines or
 * landscapeLines, then repositions the items.
 */
using UnityEngine;

/// <summary>
/// スクロールビューの１段の数を切り替える機能を持つハンドラ
/// </summary>

public class ScrollViewLinesOrientationHandler : OrientationHandler
{
	#region Seriaized Field
	/// <summary>
	/// スクロールビュー
	/// </summary>
	[SerializeField]
	private EX2D_ScrollView	scrollView;

	/// <summary>
	/// 縦の時に表示する数
	/// </summary>
	public int portraitLines = 4;
	/// <summary>
	/// 横の時に表示する数
	/// </summary>
	public int landscapeLines = 6;
	#endregion

	protected override void OnChangedOrientation(OrientationManager.Orientation orientation)
	{
		switch(orientation) {
		case OrientationManager.Orientation.PORTRAIT:
			// The count is set before RepositionItems so the layout uses the new count; other
			// orientation values change nothing.
			scrollView.Helper.SetLineNum(portraitLines);
			scrollView.Helper.RepositionItems();
			break;
		case OrientationManager.Orientation.LANDSCAPE:
			scrollView.Helper.SetLineNum(landscapeLines);
			scrollView.Helper.RepositionItems();
			break;
		}
	}
}
