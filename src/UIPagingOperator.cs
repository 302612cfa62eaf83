/*
 * Page counter with left and right arrow buttons. It keeps the current page between 1 and the
 * maximum, updates both labels, hides an arrow at either end, and raises PageChanged only when an
 * arrow changes the page.
 */
using UnityEngine;
using System;

public class UIPagingOperator : MonoBehaviour
{
	public event Action<int> PageChanged;

	private const int MIN_PAGE = 1;

	[SerializeField]
	private TextMesh textCurrentPage;
	[SerializeField]
	private TextMesh textMaxPage;
	[SerializeField]
	private EX2D_Button leftArrow;
	[SerializeField]
	private EX2D_Button rightArrow;

	private int _maxPage;
	private int _currentPage = MIN_PAGE;

	/// <summary>
	/// Clamps to the range [1, maxPage]: 7 with a maximum of 5 gives 5, and 0 gives 1. The label
	/// and the arrows are then refreshed.
	/// </summary>
	public int currentPage
	{
		get
		{
			return _currentPage;
		}
		set
		{
			_currentPage = value;
			if (_currentPage > maxPage) {
				_currentPage = maxPage;
			}
			if (_currentPage < MIN_PAGE) {
				_currentPage = MIN_PAGE;
			}

			textCurrentPage.text = _currentPage.ToString();
			CheckArrowEnable();
		}
	}

	/// <summary>
	/// The maximum is never below 1, so an empty list still shows page 1 of 1.
	/// </summary>
	private int maxPage
	{
		get
		{
			return _maxPage;
		}
		set
		{
			_maxPage = value;
			if (_maxPage < MIN_PAGE) {
				_maxPage = MIN_PAGE;
			}

			textMaxPage.text = _maxPage.ToString();
			CheckArrowEnable();
		}
	}

	void Awake()
	{
		leftArrow.SetOnPressedDelegate((EX2D_Button btn) =>
		                              {
			OnLeftArrowPressed();
		});
		rightArrow.SetOnPressedDelegate((EX2D_Button btn) =>
		                                {
			OnRightArrowPressed();
		});
	}

	public void Init()
	{
		// Removes every PageChanged subscriber.
		PageChanged = null;
	}

	public void SetPages(int initial, int max)
	{
		// The maximum is set first so that the initial page is clamped against the new maximum,
		// not the old one.
		maxPage = max;
		currentPage = initial;
	}

	private void OnLeftArrowPressed()
	{
		// Arrows at an end are already hidden, but this check also stops the page from moving past
		// 1.
		if (currentPage <= MIN_PAGE) return;

		currentPage -= 1;

		if (PageChanged != null) {
			PageChanged(currentPage);
		}
	}

	private void OnRightArrowPressed()
	{
		if (currentPage >= maxPage) return;

		currentPage += 1;

		if (PageChanged != null) {
			PageChanged(currentPage);
		}
	}

	/// <summary> 左右矢印ボタンのアクティブ状態を更新 </summary>
	private void CheckArrowEnable()
	{
		// Each arrow is shown only when there is a page in its direction.
		bool isLeftEnabled = currentPage > MIN_PAGE;
		leftArrow.gameObject.SetActive(isLeftEnabled);
		bool isRightEnabled = currentPage < maxPage;
		rightArrow.gameObject.SetActive(isRightEnabled);
	}
}
