/// <summary>
/// ScrollViewの挙動関連
/// </summary>
public enum EX2D_ScrollView_Direction
{
	Horizontal	=	0,
	Vertical	=	1,
}
/// <summary>
/// Raised with the scroll view and the index of the page it scrolled to.
/// </summary>
public delegate void EX2D_ScrollView_PageScrolled( EX2D_ScrollView aScrollView, int aPageIndex );
public enum EX2D_ScrollView_ScrollType
{
	/// <summary>
	/// Bounce_Paging is its own value, 2, and not a bit flag made from 0 and 1.
	/// </summary>
	Bounce			=	0,	//スクロールバウンド
	Paging			=	1,	//1ぺージスクロール
	Bounce_Paging	=	2,	//スクロールバウンド＋1ぺージスクロール
}
