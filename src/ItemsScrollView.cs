/*
 * Shows a list of item models as ListItemItem rows in an EX2D scroll view, sizes the masks,
 * background and empty-list message around the view, and shows left and right arrows when rows lie
 * off-screen. SetItems clears the view and refills it in a coroutine a few rows per frame, then
 * sorts the rows and calls back. SetCount, SetEnable, SetSelected and SetSynergy later find rows
 * by matching them against models. Touch input arrives through TouchBegan, Scroll and
 * TouchRelease; these limit scrolling to the view's on-screen rect and pass moves and releases on
 * to every row. Update and the view's transform-modified event keep the clipper and layout in step
 * with position and size changes.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

/// <summary>
/// アイテム一覧のスクロールビュー
/// </summary>
public class ItemsScrollView : MonoBehaviour
{
  /// <summary>背景がこのサイズの時はピッタリ周りに合う</summary>
  private const float defaultBgWidth = 432f;

  /// <summary>枠のサイズ(px)</summary>
  private const float borderWidth = 8f;

  /// <summary>ボタンコンテナの高さ(px)</summary>
  private const float buttonContainerHeight = 0f;

  /// <summary>
  /// Number of rows added per batch before SetItemsImpl yields a frame. The check is completed % 5
  /// == 4, so it yields after the 4th, 9th, 14th row and so on.
  /// </summary>
  private const int INTERVAL = 5;

  [SerializeField] private EX2D_ScrollView scrollView;
  [SerializeField] private ItemScrollViewSorter scrollViewSorter;

  /// <summary>スクロール領域のマスク:ヘッダ側</summary>
  [SerializeField]
  private BoxCollider collisionMaskHeader;

  /// <summary>スクロール領域のマスク:フッタ側</summary>
  [SerializeField]
  private BoxCollider collisionMaskFooter;

  /// <summary>ボタンコンテナ</summary>
  [SerializeField]
  private GameObject buttonContainer;

  /// <summary>メッセージ出力文字列の背景ボーダー</summary>
  [SerializeField]
  private exSpriteBorder backgroundBorder;

  /// <summary>メッセージ出力文字列の背景スプライト</summary>
  [SerializeField]
  private exSprite[] backgroundSprites;

  /// <summary>スクロール可能です！的矢印(左)</summary>
  [SerializeField]
  private exSprite leftArrow;

  /// <summary>スクロール可能です！的矢印(右)</summary>
  [SerializeField]
  private exSprite rightArrow;

  /// <summary>表示するアイテム情報</summary>
  [SerializeField]
  private ListItemItem listItemItemPrefab;

  /// <summary>アイテムがないときに表示するメッセージ</summary>
  [SerializeField]
  private GameObject noItemMessage;

  /// <summary>前フレーム押下状態(左)</summary>
  private bool prevLeft;

  /// <summary>前フレーム押下状態(右)</summary>
  private bool prevRight;

  /// <summary>生成済みのアイテム数</summary>
  private int completed;

  #region リサイズチェック

  /// <summary>前回のサイズ</summary>
  private Vector2 previousSize;

  /// <summary>前回のポジション</summary>
  private Vector3 previousPosition;

  #endregion

  #region　EX2DInputAdapter

  /// <summary>
  /// Set by TouchBegan and cleared by TouchRelease; Scroll ignores movement while it is false.
  /// </summary>
  private bool isTouched;
  private Vector3 touchStartedPosition;

  #endregion

  /// <summary>
  /// Start
  /// </summary>
  void Start()
  {
    Init();
  }

  /// <summary>
  /// Update
  /// </summary>
  /// <remarks>位置やサイズが変わったときにクリッパーを更新する</remarks>
  private void Update()
  {
    // Compares against the values stored at the end of the previous frame, so the clipper is
    // refreshed on the first frame the view moves or resizes.
    if (transform.position != previousPosition || scrollView.ScrollViewSize != previousSize)
    {
      scrollView.Helper.UpdateClipper();
    }

    // Stored every frame whether or not anything changed, so the next frame compares against this
    // one.
    previousSize = scrollView.ScrollViewSize;
    previousPosition = transform.position;
  }

  #region Initializer

  /// <summary>
  /// 初期化処理
  /// </summary>
  public void Init()
  {
    // リサイズチェック
    previousPosition = transform.position;

    // 背景
    ResizeViews(scrollView);
    // Removing the handler before adding it keeps exactly one subscription when the public Init
    // runs more than once.
    scrollView.ScrollViewTransformModified -= ResizeViews;
    scrollView.ScrollViewTransformModified += ResizeViews;
  }

  #endregion

  /// <summary>
  /// 描画の更新
  /// </summary>
  public void ResizeViews()
  {
    ResizeViews(scrollView);
  }

  /// <summary>
  /// 描画の更新
  /// </summary>
  public void ResizeViews(EX2D_ScrollView s)
  {
    // ビューサイズ
    var viewSize = scrollView.ScrollViewSize;

    scrollView.Helper.UpdateClipper();
    #region マスク

    // The header mask is placed so its bottom edge meets the view's top edge. With view height
    // 400, mask height 100 and the view at y 0, the mask centre goes to 200 + 50 = 250; its x and
    // z are kept.
    if (collisionMaskHeader != null)
    {
      // ヘッダ
      var layitem = collisionMaskHeader.transform.localPosition;
      var cSize = collisionMaskHeader.size;
      collisionMaskHeader.transform.localPosition = new Vector3(
      	layitem.x,
        scrollView.transform.localPosition.y + viewSize.y / 2f + cSize.y / 2f,
        layitem.z);
    }

    // Mirror of the header: the footer's top edge meets the view's bottom edge, so the same
    // numbers put it at -250.
    if (collisionMaskFooter != null)
    {
      // フッタ
      var layitem = collisionMaskFooter.transform.localPosition;
      var cSize = collisionMaskFooter.size;
      collisionMaskFooter.transform.localPosition = new Vector3(
      	layitem.x,
        scrollView.transform.localPosition.y - viewSize.y / 2f - cSize.y / 2f,
        layitem.z);
    }

    #endregion

    // The background reaches one border width (8) past each side of the view. A 416-wide view gets
    // a 432-wide background, which equals defaultBgWidth, so the empty-list message below gets a
    // scale of 1.
    var backgroundSize_x = scrollView.ScrollViewSize.x + borderWidth * 2;
    var backgroundSize_y = scrollView.ScrollViewSize.y + borderWidth * 2;

    #region 背景色

    if (backgroundBorder != null)
    {
      backgroundBorder.width = backgroundSize_x;
      backgroundBorder.height = backgroundSize_y;
      backgroundBorder.Commit();

      var tmpPos = backgroundBorder.transform.localPosition;
      // Only y follows the view; the border keeps its own x and z.
      backgroundBorder.transform.localPosition =
        new Vector3(tmpPos.x, scrollView.transform.localPosition.y, tmpPos.z);
    }

    // Every background sprite gets the same size and vertical placement as the border.
    foreach (var e in backgroundSprites)
    {
      // 横幅
      e.width = backgroundSize_x;
      e.height = backgroundSize_y;
      e.Commit();

      var tmpPos = e.transform.localPosition;
      e.transform.localPosition =
        new Vector3(tmpPos.x, scrollView.transform.localPosition.y, tmpPos.z);
    }

    #endregion

    #region ボタンのコンテナ

    if (buttonContainer != null)
    {
      // The button container is hidden on every resize, whatever its previous state.
      buttonContainer.gameObject.SetActive(false);
    }

    #endregion

    // アイテムが無いときのガイド表示
    noItemMessage.gameObject.transform.localScale = backgroundSize_x / defaultBgWidth * Vector3.one;
  }

  /// <summary>
  /// クリッパーのアップデート
  /// </summary>
  public void UpdateClipper()
  {
    // Passes true to the helper, unlike the parameterless call used when resizing.
    scrollView.Helper.UpdateClipper(true);
  }

  public void SetParentController(EX2D_GUIController controller)
  {
    scrollView.Panel = controller;
  }

  /// <summary>
  /// アイテム一覧をセット
  /// </summary>
  public void SetItems(List<ItemModel> itemModels, EX2D_GUIController controller, Action<ListItemItem> onItemSelected, Action onLoadCompleted = null)
  {
    // SetItemsImpl runs as a coroutine on this component, and Unity only starts coroutines on an
    // active object.
    if (!this.gameObject.activeSelf)
    {
      this.gameObject.SetActive(true);
    }

    // Stops a fill still running from an earlier SetItems call, so two coroutines never add rows
    // to the same view; the new fill clears the view first.
    StopAllCoroutines();
    StartCoroutine(SetItemsImpl(itemModels, controller, onItemSelected, onLoadCompleted));

    // Uses the unfiltered count, so the empty message and the right arrow depend on the models
    // passed, not on how many rows pass the filter in SetItemsImpl. The left arrow starts hidden,
    // and the right arrow shows whenever any model is given.
    var isEmpty = itemModels.Count == 0;
    ShowNoItemMessageTexts(isEmpty);
    SetArrowsEnable(false, !isEmpty);
  }

  public bool IsScroll()
  {
    return scrollView.IsScrolling();
  }

  /// <summary>
  /// Clears the view and adds a row for each model that passes the filter, in order, yielding every
  /// INTERVAL rows. It then sets up the sorter for rarity, sorts by the sorter's current type, and
  /// only after that calls onLoadCompleted.
  /// </summary>
  private IEnumerator SetItemsImpl(List<ItemModel> itemModels, EX2D_GUIController controller, Action<ListItemItem> onItemSelected, Action onLoadCompleted)
  {
    completed = 0;
    scrollView.Helper.Clear();
    foreach (var item in itemModels)
    {
      // 個数が0以下、素材種別またはレアリティが無いものはアイテム一覧に表示しない
      if (item.count <= 0 || item.GetMaterialType() == MATERIAL_TYPE.NONE || item.GetRarity() == RARITY_TYPE.NONE)
      {
        continue;
      }
      var listItem = (ListItemItem)Instantiate(listItemItemPrefab);
      listItem.SetItemInfo(item);
      listItem.SetCount(item.count);
      listItem.SetGUIControllerToDelegate(controller);
      // A selection is passed on during a long press or while the view is not scrolling, so a
      // plain tap made during a scroll is dropped.
      listItem.OnItemSelected = (e) =>
      {
        if (e.IsBeingLongPressed() || !IsScroll()) { onItemSelected.Invoke(e); }
      };
      // Rows start without the synergy highlight; SetSynergy sets it later.
      listItem.SetSynergy(false);

      scrollView.Helper.AddItem(listItem.gameObject);
      completed++;
      if (completed % INTERVAL == INTERVAL - 1)
      {
        yield return null;
      }
    }
    scrollViewSorter.AddAvailableSortType(ITEM_SORT_TYPE.RARITY);
    scrollViewSorter.Init(scrollView);
    scrollViewSorter.SortByCurrentType();
    if (onLoadCompleted != null)
    {
      onLoadCompleted.Invoke();
    }
  }

  public void SetItemTop(ItemModel itemModel)
  {
    // Models with no row, including those filtered out in SetItemsImpl, give -1 and are ignored.
    var index = GetIndex(itemModel);
    if (index < 0) { return; }
    // CheckScrollPosition is handed to the helper as the callback that refreshes the arrows.
    scrollView.Helper.SetItemTop(index, CheckScrollPosition);
  }

  public bool IsDisplayed(ItemModel itemModel)
  {
    var index = GetIndex(itemModel);
    if (index < 0) { return false; }
    return scrollView.Helper.IsItemDisplayedInViewArea(index);
  }

  public void SetSynergy(MATERIAL_TYPE synergyMaterial)
  {
    ForAllItem((listItemitem) =>
    {
      // Every row is switched on or off, so rows of other material types lose any earlier
      // highlight.
      listItemitem.SetSynergy(listItemitem.GetItemInfo().GetMaterialType() == synergyMaterial);
    });
  }

  public bool HasSynergy(MATERIAL_TYPE synergyMaterial)
  {
    // True as soon as any row has the given material type; false for an empty view.
    return AnyItem((listItemitem) =>
    {
      return listItemitem.GetItemInfo().GetMaterialType() == synergyMaterial;
    });
  }

  public void SetCount(ItemModel itemModel, int count)
  {
    // Only the first matching row is updated, because ForSameItem stops at its first match.
    ForSameItem(itemModel, (listItemitem) =>
    {
      listItemitem.SetCount(count);
    });
  }

  public void SetEnable(ICollection<ItemModel> itemModels, bool enable)
  {
    // Each model in the collection is matched on its own, one row per model.
    ForSameItem(itemModels, (listItemitem) =>
    {
      listItemitem.SetEnable(enable);
    });
  }

  public void SetSelected(ICollection<ItemModel> itemModels, bool selected)
  {
    ForSameItem(itemModels, (listItemitem) =>
    {
      listItemitem.SetSelected(selected);
    });
  }

  #region orientation

  private void OnOrientationChanged(OrientationManager.Orientation o)
  {
    // Runs the same layout pass that the view's transform-modified event triggers.
    ResizeViews(scrollView);
  }

  #endregion

  #region EX2DInputAdapter

  public void TouchBegan(Vector3 inputPosition)
  {
    isTouched = true;
    touchStartedPosition = inputPosition;
  }

  public void Scroll(Vector3 inputPosition, Vector3 deltaPosition)
  {
    // タッチ中かつスクロール領域内のみ
    if (!isTouched || !IsInScrollArea(inputPosition)) { return; }
    // Moves are passed on to the rows when they are mostly vertical or when the horizontal step is
    // over 10. A delta of (12, 3) is passed on and (5, 2) is not; the view itself scrolls in both
    // cases.
    if (Mathf.Abs(deltaPosition.y) > Mathf.Abs(deltaPosition.x) || Mathf.Abs(deltaPosition.x) > 10f)
    {
      ItemsTouchMoved(inputPosition, deltaPosition);
    }
    scrollView.Scroll(inputPosition, deltaPosition);
  }

  public void TouchRelease(Vector3 inputPosition)
  {
    // Rows get the release before the arrows are recomputed for the final scroll position.
    isTouched = false;
    ItemsTouchRelease(inputPosition);
    CheckScrollPosition();
  }

  #region スクロール領域判定

  public bool IsInScrollArea(Vector3 inputPosition)
  {
    // inputPosition is compared in screen space, because GetScrollAreaPositions returns screen
    // points.
    return IsInScrollAreaWidth(inputPosition) && IsInScrollAreaHeight(inputPosition);
  }

  public bool IsInScrollAreaHeight(Vector3 inputPosition)
  {
    Vector3 leftTop; Vector3 rightBottom;
    GetScrollAreaPositions(out leftTop, out rightBottom);
    // Screen y grows upward, so the top corner has the larger y and the test is bottom <= y <=
    // top.
    return rightBottom.y <= inputPosition.y && inputPosition.y <= leftTop.y;
  }

  public bool IsInScrollAreaWidth(Vector3 inputPosition)
  {
    Vector3 leftTop; Vector3 rightBottom;
    GetScrollAreaPositions(out leftTop, out rightBottom);
    // Bounds are inclusive, so a touch exactly on an edge counts as inside.
    return leftTop.x <= inputPosition.x && inputPosition.x <= rightBottom.x;
  }

  #endregion

  private void ItemsTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
  {
    ForAllItem((listItemItem) =>
    {
      listItemItem.OnTouchMoved(inputPosition, deltaPosition);
    });
  }

  private void ItemsTouchRelease(Vector3 inputPosition)
  {
    ForAllItem((listItemItem) =>
    {
      listItemItem.OnTouchRelease(inputPosition);
    });
  }

  private void GetScrollAreaPositions(out Vector3 leftTop, out Vector3 rightBottom)
  {
    // World-space rect centred on the scroll view's transform. A view at x 0 that is 416 wide
    // spans -208 to 208.
    var scrollViewRect = new Rect(
      scrollView.transform.position.x - scrollView.ScrollViewSize.x / 2f,
      scrollView.transform.position.y - scrollView.ScrollViewSize.y / 2f,
      scrollView.ScrollViewSize.x, scrollView.ScrollViewSize.y);

    // Corners are converted with the GUI camera so they can be compared with screen-space touch
    // positions.
    leftTop = Singleton<GUIManager>.I.GUICamera.WorldToScreenPoint(new Vector3(scrollViewRect.xMin, scrollViewRect.yMax)); // 左上
    rightBottom = Singleton<GUIManager>.I.GUICamera.WorldToScreenPoint(new Vector3(scrollViewRect.xMax, scrollViewRect.yMin)); // 右下
  }

  #endregion

  private void ShowNoItemMessageTexts(bool enable)
  {
    noItemMessage.gameObject.SetActive(enable);
  }

  private int GetIndex(ItemModel itemModel)
  {
    // Rows are matched with ListItemItem.Equals against the model; the result is -1 when no row
    // matches.
    var index = scrollView.Helper.Items.FindIndex(obj =>
    {
      var result = obj.GetComponent<ListItemItem>();
      return result.Equals(itemModel);
    });
    return index;
  }

  private void ForAllItem(Action<ListItemItem> proc)
  {
    foreach (var obj in scrollView.Helper.Items)
    {
      var listItemitem = obj.GetComponent<ListItemItem>();
      proc(listItemitem);
    }
  }

  private void ForSameItem(ItemModel itemModel, Action<ListItemItem> proc)
  {
    foreach (var obj in scrollView.Helper.Items)
    {
      var listItemitem = obj.GetComponent<ListItemItem>();
      // The break limits the search to the first match, so other rows that match the same model
      // are left unchanged.
      if (listItemitem.Equals(itemModel))
      {
        proc(listItemitem);
        break;
      }
    }
  }

  private void ForSameItem(ICollection<ItemModel> itemModels, Action<ListItemItem> proc)
  {
    foreach (var itemModel in itemModels)
    {
      ForSameItem(itemModel, proc);
    }
  }

  private bool AnyItem(Predicate<ListItemItem> predicate)
  {
    foreach (var obj in scrollView.Helper.Items)
    {
      var listItemitem = obj.GetComponent<ListItemItem>();
      if (predicate(listItemitem))
      {
        return true;
      }
    }
    return false;
  }

  #region scroll arrow

  private void CheckScrollPosition()
  {
    bool left = true;
    bool right = true;

    // When the first row is visible, the left arrow hides and the right arrow stays on even if the
    // last row is also visible. The right arrow hides only when the first row is off-screen and
    // the last is on, for example when scrolled to the end.
    if (scrollView.Helper.IsItemDisplayedInViewArea(0))
    {
      left = false;
    }
    else if (scrollView.Helper.IsItemDisplayedInViewArea(scrollView.Helper.Items.Count - 1))
    {
      right = false;
    }
    SetArrowsEnable(left, right);
  }

  private void SetArrowsEnable(bool left, bool right)
  {
    leftArrow.gameObject.SetActive(left);
    rightArrow.gameObject.SetActive(right);

    // The punch tween plays only when the state changes, and only for arrows being shown, so
    // repeated calls with the same flags do not replay it.
    if ((prevLeft != left || prevRight != right))
    {
      if (left)
      {
        leftArrow.GetComponent<PunchScaleTween>().Play();
      }

      if (right)
      {
        rightArrow.GetComponent<PunchScaleTween>().Play();
      }
    }

    // Stored for the change check on the next call; both start false.
    prevLeft = left;
    prevRight = right;
  }

  #endregion
}
