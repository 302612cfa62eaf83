/*
 * Wraps a slider and plus/minus buttons into an integer count picker bounded by the min and max
 * given to Init. A touch is forwarded to the slider only if it begins outside the buttons. Every
 * slider change is rounded and reported through CountUpdated only when the integer differs from
 * the last one reported. Init must run first to hook up the slider and buttons and to set the
 * bounds.
 */
using UnityEngine;

public class CountSelectSlider : MonoBehaviour {

    [SerializeField]
    private EX2D_Slider     itemCountSlider;
    [SerializeField]
    private EX2D_Button     buttonItemCountMinus;
    [SerializeField]
    private EX2D_Button     buttonItemCountPlus;

    private int				maxCount;
    private int				minCount;

	private bool			isTouched;

	public event System.Action<int> CountUpdated;

    public void Init(int min, int max, int initial)
    {
        maxCount = max;
        minCount = min;
        // Removing the handler before adding it keeps repeated Init calls from subscribing it
        // twice.
        itemCountSlider.ValueUpdated -= OnSliderValueUpdated;
        itemCountSlider.ValueUpdated += OnSliderValueUpdated;
        buttonItemCountMinus.SetOnPressedDelegate(OnMinusButtonPressed);
        buttonItemCountPlus.SetOnPressedDelegate(OnPlusButtonPressed);

        itemCountSlider.Reset(min, max, initial);
        itemCountSlider.gameObject.SetActive(true);

		// Seeding with the initial value suppresses an event if the slider then reports that same
		// value.
		previousValue = initial;
    }

    public int GetCurrentValue()
    {
        return Mathf.RoundToInt(itemCountSlider.GetCurrentValue());
    }

	public bool IsInSliderArea(Vector3 inputPosition)
	{
		return itemCountSlider.IsInTouchArea(inputPosition);
	}

	public void TouchBegan(Vector3 inputPosition)
	{
		if (this.buttonItemCountPlus.IsInTouchArea (inputPosition) ||
			this.buttonItemCountMinus.IsInTouchArea (inputPosition))
		{
			return;
		}

		isTouched = true;

		this.itemCountSlider.TouchUpdated(inputPosition);
	}

	public void TouchUpdated(Vector3 inputPosition)
	{
		if (this.buttonItemCountPlus.IsInTouchArea (inputPosition) ||
			this.buttonItemCountMinus.IsInTouchArea (inputPosition))
		{
			return;
		}

		// Drags that began on a button, or with no TouchBegan before them, are ignored.
		if (!isTouched)
		{
			return;
		}

		this.itemCountSlider.TouchUpdated(inputPosition);
	}

	public void TouchReleased(Vector3 inputPosition)
	{
		isTouched = false;

		this.itemCountSlider.TouchReleased();
	}

    private void OnSliderValueUpdated(float value)
    {
        int intValue = Mathf.RoundToInt(value);

        InvokeCountUpdatedDelgate(intValue);
    }

    private void OnPlusButtonPressed(EX2D_Button btn)
    {
        // The cast truncates, so 3.6 becomes 3 and plus sets 4; a value past maxCount is ignored.
        int intValue = (int)itemCountSlider.GetCurrentValue() + 1;

        if (intValue > this.maxCount)
        {
            return;
        }
        itemCountSlider.SetValue(intValue);
    }

    private void OnMinusButtonPressed(EX2D_Button btn)
    {
        int intValue = (int)itemCountSlider.GetCurrentValue() - 1;
        if (intValue < minCount)
        {
            return;
        }
        itemCountSlider.SetValue(intValue);
    }

	private int previousValue = int.MinValue;

    private void InvokeCountUpdatedDelgate(int count)
    {
		if (count == previousValue) {
			return;
		}

		previousValue = count;

        if (CountUpdated != null)
        {
            CountUpdated(count);
        }
    }
}
