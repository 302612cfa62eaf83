/*
 * Runs the filter and sort buttons of a scroll view. Subclasses register the allowed filter and
 * sort types, and each press moves to the next type cyclically and re-applies filter then sort. If
 * a ScrollViewListItemCreatorBase was passed to Init, changes go through it, and it rebuilds items
 * in its own LateUpdate. Otherwise they go straight to the scroll view helper, with
 * GameObjectConverter turning items into models. Init must come before SortByCurrentType, which
 * uses scrollView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class ScrollViewSorterBase<FilterEnum, SortEnum, ModelT> : MonoBehaviour
where FilterEnum : struct, System.IConvertible, System.IComparable, System.IFormattable
where SortEnum : struct, System.IConvertible, System.IComparable, System.IFormattable {
    [SerializeField] protected EX2D_Button buttonFilter;
    [SerializeField] protected TextMeshHelper textFilterType;

    [SerializeField] protected EX2D_Button buttonSort;
    [SerializeField] protected TextMeshHelper textSortType;

    [SerializeField] protected GameObject backgroundSprite;

    protected EX2D_ScrollView scrollView = null;
    ScrollViewListItemCreatorBase<ModelT> listItemCreator = null;

    public bool showFilterButton = true;
    public bool showSortButton = true;

    /// <summary>
    /// Returns the default enum value while no filter type is registered, so the label lookup still
    /// gets an argument.
    /// </summary>
    public FilterEnum currentFilterType {
        get {
            return availableFilterTypeList.Count > 0 ? availableFilterTypeList[currentFilterTypeIndex] : default(FilterEnum);
        }
    }
    int currentFilterTypeIndex = 0;

    public SortEnum currentSortType {
        get {
            return availableSortTypeList.Count > 0 ? availableSortTypeList[currentSortTypeIndex] : default(SortEnum);
        }
    }
    int currentSortTypeIndex = 0;

    List<FilterEnum> availableFilterTypeList = new List<FilterEnum>();
    List<SortEnum> availableSortTypeList = new List<SortEnum>();

    public void Init(EX2D_ScrollView scrollView, ScrollViewListItemCreatorBase<ModelT> listItemCreator = null) {
        this.scrollView = scrollView;
        this.listItemCreator = listItemCreator;

        if (buttonFilter != null) {
            buttonFilter.SetOnPressedDelegate(OnFilterButtonPressed);
        }
        if (buttonSort != null) {
            buttonSort.SetOnPressedDelegate(OnSortButtonPressed);
        }

        // InitImpl runs before SetupViews, so types it registers already decide which buttons are
        // shown.
        this.InitImpl();

        SetupViews();
    }

    /// <summary>
    /// Resizes the background through an exSprite, or otherwise through an exSpriteBorder. If it
    /// has neither component, nothing changes.
    /// </summary>
    public void UpdateSize(float width) {
        var sprite = backgroundSprite.GetComponent<exSprite>();
        if (sprite != null) {
            sprite.width = width;
            sprite.Commit();
        } else {
            var spriteBorder = backgroundSprite.GetComponent<exSpriteBorder>();
            if (spriteBorder != null) {
                spriteBorder.width = width;
                spriteBorder.Commit();
            }
        }
    }

    /// <summary>
    /// Does not refresh the views. They are updated on the next AddAvailable call.
    /// </summary>
    public void ResetSorter() {
        currentFilterTypeIndex = 0;
        currentSortTypeIndex = 0;
        availableFilterTypeList.Clear();
        availableSortTypeList.Clear();
    }

    public void AddAvailableFilterType(FilterEnum filterType) {
        availableFilterTypeList.Add(filterType);

        SetupViews();
    }

    public void AddAvailableSortType(SortEnum sortType) {
        availableSortTypeList.Add(sortType);

        SetupViews();
    }

    public void SetFilterType(FilterEnum filterType) {
        // Generic structs cannot use ==, so equality is tested with CompareTo.
        int index = availableFilterTypeList.FindIndex(e => e.CompareTo(filterType) == 0);
        if (index < 0) {
            Debug.LogError("[ScrollViewSorterBase] " + filterType.ToString() + " is not available.");
            return;
        }

        currentFilterTypeIndex = index;
    }

    public void SetSortType(SortEnum sortType) {
        int index = availableSortTypeList.FindIndex(e => e.CompareTo(sortType) == 0);
        if (index < 0) {
            Debug.LogError("[ScrollViewSorterBase] " + sortType.ToString() + " is not available.");
            return;
        }

        currentSortTypeIndex = index;
    }

    public void SortByCurrentType() {
        // Moves through the sort types until the subclass accepts the pair. Example: with sorts A,
        // B, C, current A, and A not allowed with the filter, B is chosen. At least one sort must
        // be allowed for the current filter, or the loop never ends.
        while (IsAvailableCombination() == false) {
            SwitchSortType();
        }

        if (textSortType != null) {
            textSortType.SetKey(GetSortTypeText(currentSortType));
        }
        if (textFilterType != null) {
            textFilterType.SetKey(GetFilterTypeText(currentFilterType));
        }

        // The filter runs before the sort. Through the creator, both calls only mark the list as
        // changed. The items move in the creator's next LateUpdate, after the helper calls below.
        if (listItemCreator != null) {
            listItemCreator.Filter(e => FilterPredicate(e));
            listItemCreator.Sort((e, f) => SortComparison(e, f));

        } else {
            scrollView.Helper.Filter<ModelT>(FilterPredicate, GameObjectConverter);
            scrollView.Helper.Sort<ModelT>(SortComparison, GameObjectConverter);
        }

        scrollView.Helper.UpdateScrollContentSize(0, 0);
        scrollView.Helper.UpdateStartPosition();

        scrollView.ResetScrollPos();

        OnSorted();
    }

    public void EnableButton(bool filter, bool sort) {
        if (buttonFilter != null) {
            buttonFilter.gameObject.SetActive(filter);
        }

        if (buttonSort != null) {
            buttonSort.gameObject.SetActive(sort);
        }
    }

    void OnFilterButtonPressed(EX2D_Button btn) {
        SwitchFilterType();
        SortByCurrentType();
    }

    void OnSortButtonPressed(EX2D_Button btn) {
        SwitchSortType();
        SortByCurrentType();
    }

    void SwitchFilterType() {
        // The index wraps after the last type. With three types, index 2 goes to 0.
        currentFilterTypeIndex = (currentFilterTypeIndex + 1) % availableFilterTypeList.Count;
    }

    void SwitchSortType() {
        currentSortTypeIndex = (currentSortTypeIndex + 1) % availableSortTypeList.Count;
    }

    /// <summary>
    /// A button and its label are shown only when the show flag is set and at least one type is
    /// registered. The background stays visible if either button is shown.
    /// </summary>
    void SetupViews() {
        bool needFilter = showFilterButton && NeedFilter();
        bool needSort = showSortButton && NeedSort();

        if (backgroundSprite != null) {
            backgroundSprite.SetActive(needFilter || needSort);
        }

        if (buttonFilter != null) {
            buttonFilter.gameObject.SetActive(needFilter);
        }
        if (textFilterType != null) {
            textFilterType.gameObject.SetActive(needFilter);
        }
        if (needFilter && textFilterType != null) {
            textFilterType.SetKey(GetFilterTypeText(currentFilterType));
        }

        if (buttonSort != null) {
            buttonSort.gameObject.SetActive(needSort);
        }
        if (textSortType != null) {
            textSortType.gameObject.SetActive(needSort);
        }
        if (needSort && textSortType != null) {
            textSortType.SetKey(GetSortTypeText(currentSortType));
        }

        this.SetupViewsImpl();
    }

    bool IsAvailableCombination() {
        // The subclass rule is consulted only when both filter and sort types exist. Otherwise any
        // pair is accepted.
        if (NeedFilter() == false || NeedSort() == false) {
            return true;
        }

        return IsAvailableCombinationImpl();
    }

    protected bool NeedFilter() {
        return (availableFilterTypeList != null) && availableFilterTypeList.Count > 0;
    }

    protected bool NeedSort() {
        return (availableSortTypeList != null) && availableSortTypeList.Count > 0;
    }

    protected abstract void InitImpl();
    protected abstract void SetupViewsImpl();
    protected abstract void OnSorted();

    protected abstract Message.Common_msg GetFilterTypeText(FilterEnum filterType);
    protected abstract Message.Common_msg GetSortTypeText(SortEnum sortType);
    protected abstract bool FilterPredicate(ModelT obj);
    protected abstract int SortComparison(ModelT x, ModelT y);
    protected abstract ModelT GameObjectConverter(GameObject obj);

    protected abstract bool IsAvailableCombinationImpl();
}
