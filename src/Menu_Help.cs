using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Menu_ Help.
/// </summary>
public class Menu_Help : EX2D_GUIController
{
	/// <summary>
	/// The mContentList
	/// </summary>
	private List<GameObject> mContentList = new List<GameObject >();
	
	/// <summary>
	/// Must match the number of Help/HelpN prefabs under Resources and the length of
	/// PagingIndicators.
	/// </summary>
	private const int MAX_PAGES = 4;
	
	public EX2D_ScrollView Scroll;
	
	public GameObject[] PagingIndicators;
	
	public GameObject PrevPageButton;
	public GameObject NextPageButton;
	
	public override void Open(string animationName)
	{
		base.Open(animationName);
		LoadContents();
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation (gameObject, animationName);
	}
	
	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation (gameObject, animationName);
	}
	
	
	/// <summary>
	/// Loads the contents.
	/// </summary>
	private void LoadContents()
	{
		Scroll.ResetScrollPos();
		// Content is instantiated on the first Open and kept in mContentList for later opens.
		for( int page = mContentList.Count ; page < MAX_PAGES ; page++ )
		{
			GameObject Help = Instantiate(Resources.Load(string.Format("Help/Help{0}", page.ToString()))) as GameObject;
			Help.transform.parent = Scroll.gameObject.transform;
			// Pages are spaced 420 units apart on x, so page 3 sits at 1260.
			Help.transform.localPosition = new Vector3(420f * page, 0, 0);
			mContentList.Add(Help);
			Scroll.Add(Help);
		}
		
		Scroll.CallBackPageScrolled = delegate ( EX2D_ScrollView aScrollView , int aPageIndex )
		{
			foreach( GameObject pagingIndicator in PagingIndicators )
			{
				pagingIndicator.GetComponent<ToggleImage>().SetIndex(0);
			}
			// Indicator index 1 marks the current page and 0 the others; aPageIndex must be below
			// PagingIndicators.Length.
			PagingIndicators[aPageIndex].GetComponent<ToggleImage>().SetIndex(1);
			UpdatePageButtonState(aPageIndex);
		};
		
		Scroll.SetPageIndex(0);
	}
	
	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch( iButton.name )
		{
		// 次ページへ
		case "PageNext":
			Scroll.NextPage();
			break;
			
		// 前ページへ
		case "PagePrev":
			Scroll.PrevPage();
			break;
			
		// 閉じる
		case "Close":
			this.OnEscape();
			break;
			
		default:
			break;
			
		}
	}
	
	/// <summary>
	/// ページ送りボタンの状態を変更する
	/// </summary>
	/// <param name='iPageIndex'>
	/// I page index.
	/// </param>
	private void UpdatePageButtonState(int iPageIndex)
	{
		PrevPageButton.SetActiveRecursively(!(iPageIndex == 0));
		// Uses Scroll.MaxPage rather than MAX_PAGES, so it follows the scroll view's actual page
		// count.
		NextPageButton.SetActiveRecursively(!(iPageIndex == Scroll.MaxPage-1));
	}

	/// <summary>
	/// Raises the escape event.
	/// </summary>
	public override void OnEscape()
	{
		base.OnEscape();

		this.Close("DownOut");	
	}

	/// <summary>
	/// Raises the closed event.
	/// </summary>
	public override void OnClosed()
	{
		base.OnClosed();
	}
}
