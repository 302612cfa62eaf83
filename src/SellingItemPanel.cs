/*
 * Panel for choosing how many units of an item to sell. SetItemInfo caches the item and callback
 * and resets the slider. Touch input is forwarded to the slider, whose CountUpdated event
 * refreshes the count and coin texts. The sell button passes the cached item and chosen count to
 * the callback. SetItemInfo must come before the slider moves, because the update reads the cached
 * item's price.
 */
using UnityEngine;

public class SellingItemPanel : MonoBehaviour {

    [SerializeField] TextMesh textAcquiringCoinValue;
    [SerializeField] TextMesh textOwnCoinValue;
    [SerializeField] TextMesh textSellingCountValue;
    [SerializeField] PrefabLocator _countSelectSliderLocator;
    [SerializeField] EX2D_Button buttonSell;

    CountSelectSlider countSelectSlider { get { return _countSelectSliderLocator.GetInstance<CountSelectSlider>(); } }

    System.Action<ItemModel, int> onSellingCountChosen;

    ItemModel cachedItemModel = null;
    int currentCount;
    bool isSliderTouched = false;


    void Awake() {
        countSelectSlider.CountUpdated += OnSliderValueUpdated;
        buttonSell.SetOnPressedDelegate(OnButtonSellPressed);
    }

    /// <summary>
    /// Clears the callback, item and texts, but not the slider. After this the sell button does
    /// nothing until SetItemInfo is called again.
    /// </summary>
    public void Init() {
        onSellingCountChosen = null;
        cachedItemModel = null;
        currentCount = 0;
        textAcquiringCoinValue.text = "0";
        textOwnCoinValue.text = "0";
        textSellingCountValue.text = "0";
    }

    public void SetItemInfo(ItemModel itemModel, System.Action<ItemModel, int> onSellingCountChosen) {
        this.cachedItemModel = itemModel;
        this.onSellingCountChosen = onSellingCountChosen;

        this.countSelectSlider.Init(0, itemModel.count, 0);
    }

    public void SetOwnCoin(int own) {
        textOwnCoinValue.text = own.ToString();
    }


    public void TouchBegan(Vector3 inputPosition) {
        // Only a touch that starts inside the slider is forwarded. Update and release are always
        // passed on, and the slider receives them even if no drag began.
        if (countSelectSlider.IsInSliderArea(inputPosition) == false) { return; }

        countSelectSlider.TouchBegan(inputPosition);

    }

    public void TouchUpdated(Vector3 inputPosition) {
        countSelectSlider.TouchUpdated(inputPosition);
    }

    public void TouchReleased(Vector3 inputPosition) {
        countSelectSlider.TouchReleased(inputPosition);
    }

    void OnSliderValueUpdated(int value) {
        currentCount = value;
        textSellingCountValue.text = currentCount.ToString();
        // Example: a count of 3 with a price of 50 shows 150.
        textAcquiringCoinValue.text = (currentCount * cachedItemModel.price).ToString();
    }

    void OnButtonSellPressed(EX2D_Button btn) {
        if (onSellingCountChosen != null) {
            onSellingCountChosen(cachedItemModel, currentCount);
        }

    }
}
