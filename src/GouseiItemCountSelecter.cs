/*
 * Lets the player pick how many of one item to use through a slider, showing the item's rarity and
 * an "x" count. It raises CountUpdated with the cached item and the new count. Touches are
 * forwarded to the slider only when they begin inside its area. A count of zero is held back while
 * dragging and reported on release.
 */
using System;

using UnityEngine;

public class GouseiItemCountSelecter : MonoBehaviour
{
	[SerializeField]
	private TextMesh textItemCount;

	[SerializeField]
	private PrefabLocator _countSelectSliderLocator;

	[SerializeField]
	private UIRarityIcon rarityIcon;

	private CountSelectSlider countSelectSlider
	{
		get
		{
			// The slider is fetched from the locator on each access rather than cached.
			return _countSelectSliderLocator.GetInstance<CountSelectSlider>();
		}
	}

	public event Action<ItemModel, int> CountUpdated;

	private ItemModel cachedItemModel;

	private bool isTouched;

	public void Init()
	{
		cachedItemModel = null;

		// アイコン初期化
		rarityIcon.SetRarityIconIndex(RARITY_TYPE.C);

		// Removing before adding keeps repeated Init calls from subscribing the handler more than
		// once.
		countSelectSlider.CountUpdated -= OnCountUpdated;
		countSelectSlider.CountUpdated += OnCountUpdated;
	}

	public void ResetTween()
	{
		rarityIcon.GetComponent<PunchScaleTween>().ResetTween();
		rarityIcon.GetComponent<PunchScaleTween>().ResetTween();
	}

	public void SetItemInfo(ItemModel itemModel, int count, int max)
	{
		cachedItemModel = itemModel;

		// アイコン初期化
		rarityIcon.SetRarityIconIndex(itemModel.GetRarity());

		// The slider range is 0 to max, starting at the given count.
		countSelectSlider.Init(0, max, count);

		SetTextCount(count);
	}

	public ItemModel GetItemInfo(out int count)
	{

		// The count comes from the slider's current value, not the last reported one.
		count = countSelectSlider.GetCurrentValue();

		return cachedItemModel;
	}

	public void StartAppearAnimation()
	{
		rarityIcon.GetComponent<PunchScaleTween>().Play();
	}

	public void StartCountUpAnimation()
	{
		textItemCount.GetComponent<PunchScaleTween>().Play();
	}

	public bool IsInSliderArea(Vector3 inputPosition)
	{
		return countSelectSlider.IsInSliderArea(inputPosition);
	}

	public void TouchBegan(Vector3 inputPosition)
	{
		if (!IsInSliderArea(inputPosition))
		{
			return;
		}

		// isTouched gates the update and release handlers, so a drag that starts outside the
		// slider is ignored until release.
		isTouched = true;

		countSelectSlider.TouchBegan(inputPosition);
	}

	public void TouchUpdated(Vector3 inputPosition)
	{
		if (!isTouched)
		{
			return;
		}

		countSelectSlider.TouchUpdated(inputPosition);
	}

	public void TouchReleased(Vector3 inputPosition)
	{
		if (!isTouched)
		{
			return;
		}

		// isTouched is cleared before the zero check, so the explicit OnCountUpdated(0) passes the
		// drag filter below and is reported.
		isTouched = false;

		countSelectSlider.TouchReleased(inputPosition);

		// Exit when count is zero.
		if (countSelectSlider.GetCurrentValue() == 0)
		{
			OnCountUpdated(0);
		}
	}

	private void OnCountUpdated(int count)
	{
		SetTextCount(count);

		// ドラッグ中で、0のときはサウンドを鳴らさない
		// ドラッグ中で、１以上のときはサウンドを鳴らす		
		// ドラッグを離したときは0でもサウンドを鳴らす
		if (isTouched && count == 0)
		{
			return;
		}

		InvokeCountUpdatedDelgate(cachedItemModel, count);
	}

	private bool AreSameItems(ItemModel itemA, ItemModel itemB)
	{
		return (itemA.GetMaterialType() == itemB.GetMaterialType() && itemA.GetRarity() == itemB.GetRarity());
	}

	private void SetTextCount(int count)
	{
		// Displays, for example, "x5" for a count of 5.
		textItemCount.text = "x" + count;
	}

	private void InvokeCountUpdatedDelgate(ItemModel itemModel, int count)
	{
		if (CountUpdated != null)
		{
			CountUpdated(cachedItemModel, count);
		}
	}
}
