/*
 * A ranking menu panel that keeps its vertical slider in step with a scroll view and tracks
 * spawned scroll elements in a list. Closing the panel destroys those elements. Clearing the view
 * keeps the elements but blanks their contents. Daily and weekly tab borders are switched between
 * on and off sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class Menu_Ranking : EX2D_GUIController
{
	public GameObject ScrollElementPrefab;
	public exSpriteBorder DailyBorder;
	public exSpriteBorder WeeklyBorder;
	public RankingContents MyRank;
	public EX2D_ScrollView scrollView;
	public VerticalSlider Slider;

	static Dictionary<string, int> rankingIdTable;

	private List<GameObject> scrollElemList = new List<GameObject>();

	public override void Open(string animationName = null)
	{
		base.Open(animationName);
	}

	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public override void OnClosed()
	{
		UnloadContents();
		base.OnClosed();
	}

	protected override bool OnTouchBegan(Vector3 inputPoisition)
	{
		return base.OnTouchBegan(inputPoisition);
	}

	protected override bool OnTouchEnded(Vector3 inputPosition)
	{
		
		return base.OnTouchEnded(inputPosition);
	}
	
	/// <summary>
	/// Runs every frame after all Update calls, copying the scroll view's position to the slider so
	/// the two stay in step.
	/// </summary>
	void LateUpdate(){
		Slider.SetSliderPosition(scrollView.GetScrollPosition());
	}

	/// <summary>
	/// Called from OnClosed before base.OnClosed; destroys each element object and empties the list
	/// so the next opening starts with none.
	/// </summary>
	private void UnloadContents()
	{
		foreach (var elem in scrollElemList)
		{
			Destroy(elem);
		}
		scrollElemList.Clear();
		scrollView.ResetScrollPos();
	}

	private void ChangeButtonActive(bool isDaily)
	{
		// The two borders always show opposite sprites: true gives Daily "button_on" and Weekly
		// "button_off", false swaps them.
		DailyBorder.SetBorder(DailyBorder.guiBorder, DailyBorder.atlas, DailyBorder.atlas.GetIndexByName(isDaily ? "button_on" : "button_off"));
		WeeklyBorder.SetBorder(WeeklyBorder.guiBorder, WeeklyBorder.atlas, WeeklyBorder.atlas.GetIndexByName(isDaily ? "button_off" : "button_on"));
	}

	/// <summary>
	/// Unlike UnloadContents, this keeps the element objects alive, only cleaning their contents
	/// and frame colour, then puts both the scroll and the slider back at 0.
	/// </summary>
	public void ClearRankingView()
	{
		MyRank.Clean();
		if (scrollElemList.Count > 0)
		{
			foreach(var elem in scrollElemList)
			{
				var contents = elem.GetComponent<RankingContents>();
				// Elements without a RankingContents component are skipped.
				if (contents != null)
				{
					contents.Clean();
					contents.ChangeFrameColor(false);
				}
			}
		}
		scrollView.ResetScrollPos();
		Slider.SetSliderPosition(0);
	}


	public override void OnButtonPressed(EX2D_Button iButton)
	{
		switch (iButton.name)
		{
			default:
				break;
		}
	}

	public override void OnEscape()
	{
		base.OnEscape();
	}
}
