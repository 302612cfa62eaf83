/*
 * Builds and keeps one GameObject per model inside a scroll view, creates them over several
 * frames, and hides rows that are out of view. Init stores the models and callbacks; StartLoad, or
 * a Sort or Filter that LateUpdate picks up, restarts the creation coroutine. That coroutine moves
 * items between the helper's Items and ExcludedItems lists and places each one by its index in
 * displayingModelList. Each Update, CullingItems checks only a window of candidate rows around the
 * rows found visible last time. Models are matched to GameObjects only through matchPredicate, and
 * Find takes the first match, so the predicate should match one item per model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class ScrollViewListItemCreatorBase<T> : MonoBehaviour {

    const string COROUTINE_GAME_OBJECT_NAME = "ScrollViewCoroutine";

    [SerializeField] EX2D_ScrollView_Helper scrollViewHelper;
    /// <summary>
    /// The two counts control when CreationImpl yields. With 24 and 10, the first yield comes after
    /// index 25, so 26 items are built in the first frame. After that the loop yields every 10
    /// items, at indices 35, 45 and so on.
    /// </summary>
    public int limitCountInOneFrame = 24;
    public int ApplyCountPerFrame = 10;

    List<T> modelList = null;
    /// <summary>
    /// Holds the models that passed the last filter, in display order. A model's index here is the
    /// layout index used for its position and for culling.
    /// </summary>
    List<T> displayingModelList = new List<T>();
    /// <summary>
    /// Holds the models removed by the last Filter. Their items are parked in the helper's
    /// ExcludedItems list rather than destroyed.
    /// </summary>
    List<T> excludedModelList = new List<T>();

    System.Action<GameObject, T> applyProc = null;
    System.Func<GameObject, T, bool> matchPredicate = null;

    GameObject listItemPrefab = null;

    /// <summary>
    /// Holds the row indices that CullingItems checks on each Update. It is rebuilt after every
    /// check.
    /// </summary>
    List<int> _cullingCandidateRowList = new List<int>();

    /// <summary>
    /// Set by Sort and Filter and consumed in LateUpdate. Several changes in one frame therefore
    /// lead to a single rebuild.
    /// </summary>
    bool listUpdated = false;

    /// <summary>
    /// Coroutines run on a separate host object parented under the GUIManager. This means creation
    /// does not depend on this object's own active state. OnDestroy destroys the host.
    /// </summary>
    MonoBehaviour scrollViewCoroutine;

    void Awake() {

        GameObject gameObj = new GameObject(COROUTINE_GAME_OBJECT_NAME);
        scrollViewCoroutine = gameObj.AddComponent<ScrollViewCoroutineHost>();
        scrollViewCoroutine.transform.parent = Singleton<GUIManager>.I.transform;
        scrollViewCoroutine.transform.ClearLocal();
        scrollViewCoroutine.gameObject.SetActive(true);
    }

    void OnDestroy() {
        if (scrollViewCoroutine != null) {
            Destroy(scrollViewCoroutine.gameObject);
        }
    }

    void Update() {
        CullingItems();
    }

    void LateUpdate() {
        if (listUpdated) {
            // Passes false, so items that already exist are repositioned without calling applyProc
            // again.
            StartCreationCoroutine(false);
        }
        listUpdated = false;
    }

    /// <summary>
    /// Does not build anything itself. Call StartLoad afterwards to create the items. The models
    /// are copied into displayingModelList, so later Sort and Filter calls do not reorder the
    /// caller's list.
    /// </summary>
    public void Init(List<T> modelList, System.Action<GameObject, T> applyProc, System.Func<GameObject, T, bool> matchPredicate, GameObject listItemPrefab) {

        this.modelList = modelList;

        this.applyProc = applyProc;
        this.matchPredicate = matchPredicate;

        this.listItemPrefab = listItemPrefab;

        displayingModelList.Clear();
        excludedModelList.Clear();
        for (int i = 0; i < modelList.Count; i++) {
            displayingModelList.Add(modelList[i]);
        }


        scrollViewHelper.Clear();
    }

    public void StartLoad() {
        StartCreationCoroutine(true);
    }

	/// <summary>
	/// Stops any pass that is still running, so only one creation pass runs at a time. A restart
	/// always begins again from index 0.
	/// </summary>
	void StartCreationCoroutine(bool forceApply){
		
		scrollViewCoroutine.StopAllCoroutines();
        scrollViewCoroutine.StartCoroutine(CreationImpl(forceApply));
	}

    /// <summary>
    /// Re-lays out the items that already exist by their current index, without creating items or
    /// applying data. It then widens the culling candidates back to every row.
    /// </summary>
    public void RepositionItems() {
        scrollViewHelper.UpdateStartPosition();
        scrollViewHelper.UpdateScrollContentSize(0, 0);
        scrollViewHelper.UpdateClipper();

        for (int i = 0; i < displayingModelList.Count; i++) {
            T targetModel = displayingModelList[i];
            // Each model's item is found by a linear search, so a full pass costs items × models
            // predicate calls.
            GameObject item = scrollViewHelper.Items.Find(e => matchPredicate(e, targetModel));

            if (item == null) continue;

            Vector3 pos = scrollViewHelper.GetItemPosition(i, true);
            item.transform.localPosition = pos;
        }

        ResetCullingCandidateList();
    }

    /// <summary>
    /// Every item is deactivated first. AddItem then reactivates only the items in the view area,
    /// so items that were filtered out or are off screen stay hidden.
    /// </summary>
    private System.Collections.IEnumerator CreationImpl(bool forceApply) {
        scrollViewHelper.UpdateStartPosition();

        foreach (var obj in scrollViewHelper.Items) {
            obj.SetActive(false);
        }
        foreach (var obj in scrollViewHelper.ExcludedItems) {
            obj.SetActive(false);
        }

        for (int i = 0; i < excludedModelList.Count; i++) {
            T targetModel = excludedModelList[i];
            ExcludeItem(targetModel, forceApply);
        }

        for (int i = 0; i < displayingModelList.Count; i++) {
            T targetModel = displayingModelList[i];

            AddItem(targetModel, i, forceApply);

            // Recomputed after each add rather than once at the end, so the value is current on
            // every frame where the loop yields.
            scrollViewHelper.UpdateScrollContentSize(0, 0);

            // Trace with the defaults 24 and 10: at i = 25 the check gives (25 − 24 − 1) % 10 = 0,
            // so the loop yields. At i = 26 the result is 1, so the loop continues.
            if (i > limitCountInOneFrame && (i - limitCountInOneFrame - 1) % ApplyCountPerFrame == 0) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Only reorders the models. The items are moved in the next LateUpdate.
    /// </summary>
    public void Sort(System.Comparison<T> comparison) {
        displayingModelList.Sort(comparison);
        listUpdated = true;
    }

    /// <summary>
    /// All excluded models are restored before the predicate runs, so each filter is judged against
    /// every model, not against the last filtered result. Example: with A, B, C displayed and C
    /// excluded, a filter that keeps B and C first gives A, B, C, then excludes A. Restored models
    /// are appended at the end, so order follows the next Sort.
    /// </summary>
    public void Filter(System.Predicate<T> predicate) {
        displayingModelList.AddRange(excludedModelList);
        excludedModelList.Clear();

        foreach (var e in displayingModelList) {
            if (predicate(e) == false) {
                excludedModelList.Add(e);
            }
        }

        // Removal happens in a second loop because changing displayingModelList while enumerating
        // it would throw. Remove deletes the first equal element.
        foreach (var e in excludedModelList) {
            displayingModelList.Remove(e);
        }

        listUpdated = true;
    }

    /// <summary>
    /// Finds the item for the model in this order: the shown items, then the parked excluded items
    /// (moving the match back to Items), and otherwise a new instance. A new instance always gets
    /// applyProc. A reused item gets it only when forceApply is true.
    /// </summary>
    void AddItem(T targetModel, int index, bool forceApply) {

        GameObject item = scrollViewHelper.Items.Find(e => matchPredicate(e, targetModel));

        if (item == null) {
            item = scrollViewHelper.ExcludedItems.Find(e => matchPredicate(e, targetModel));
            if (item != null) {
                scrollViewHelper.ExcludedItems.Remove(item);
                scrollViewHelper.Items.Add(item);
            }
        }

        if (item == null) {
            item = GameObject.Instantiate(listItemPrefab) as GameObject;
            applyProc(item, targetModel);

            scrollViewHelper.Items.Add(item);

            scrollViewHelper.ScrollView.Add(item);

            // Instances take this object's layer so they render and receive input on the same
            // layer as the list.
            if (item.layer != gameObject.layer) {
                item.SetLayer(gameObject.layer);
            }

        } else {
            if (forceApply) {
                applyProc(item, targetModel);
            }
        }


        Vector3 pos = scrollViewHelper.GetItemPosition(index, true);
        item.transform.localPosition = pos;

        // The item is shown only if its index falls in the view area. CullingItems keeps this up
        // to date as the view scrolls.
        item.SetActive(scrollViewHelper.IsItemDisplayedInViewArea(index));

    }

    /// <summary>
    /// Parks the model's item in ExcludedItems and hides it. If the item was already parked, it is
    /// found there and reapplied only when forceApply is true.
    /// </summary>
    void ExcludeItem(T targetModel, bool forceApply) {

        GameObject item = scrollViewHelper.Items.Find(e => matchPredicate(e, targetModel));

        if (item != null) {

            item.SetActive(false);

            scrollViewHelper.Items.Remove(item);
            scrollViewHelper.ExcludedItems.Add(item);

            if (forceApply) {
                applyProc(item, targetModel);
            }

        } else {
            if (forceApply) {
                item = scrollViewHelper.ExcludedItems.Find(e => matchPredicate(e, targetModel));
                if (item != null) {
                    applyProc(item, targetModel);
                }
            }
        }
    }

    /// <summary>
    /// Line is the number of items per row, so row r starts at index r × Line. Visibility is tested
    /// on the first item of the row and applied to the whole row. The lowest and highest visible
    /// rows then narrow the next set of candidates.
    /// </summary>
    void CullingItems() {
        // The starting values make min greater than max when no candidate row is visible. That
        // sends UpdateCullingCandidateList to its fallback of all rows.
        var minEnableRow = int.MaxValue;
        var maxEnableRow = 0;
        foreach (int rowIndex in _cullingCandidateRowList) {
            int indexHead = rowIndex * scrollViewHelper.Line;
            if (indexHead >= displayingModelList.Count || indexHead < 0) { continue; }
            bool enableItem = scrollViewHelper.IsItemDisplayedInViewArea(indexHead);

            for (int i = 0; i < scrollViewHelper.Line; i++) {
                var index = indexHead + i;
                if (displayingModelList.Count <= index) { continue; }
                var item = scrollViewHelper.Items.Find(e => matchPredicate(e, displayingModelList[index]));
                if (item == null) { continue; }
                item.SetActive(enableItem);
            }
            if (enableItem) {
                if (rowIndex < minEnableRow) {
                    minEnableRow = rowIndex;
                }
                if (rowIndex > maxEnableRow) {
                    maxEnableRow = rowIndex;
                }
            }
        }

        if (_cullingCandidateRowList.Count > 0) {
            UpdateCullingCandidateList(minEnableRow, maxEnableRow);
        } else {
            ResetCullingCandidateList();
        }
    }

    public void ResetCullingCandidateList() {
        UpdateCullingCandidateList(0, scrollViewHelper.Items.Count / scrollViewHelper.Line);
    }

    void UpdateCullingCandidateList(int minEnableRow, int maxEnableRow) {
        _cullingCandidateRowList.Clear();
        var maxRow = 0;
        if (scrollViewHelper.Items.Count % scrollViewHelper.Line == 0) {
            maxRow = (scrollViewHelper.Items.Count / scrollViewHelper.Line) - 1;
        } else {
            maxRow = (scrollViewHelper.Items.Count / scrollViewHelper.Line);
        }

        if (minEnableRow <= maxEnableRow) {
            // Keeps three rows of margin on each side, so rows about to scroll in are already
            // checked. Example: visible rows 5 to 8 with maxRow 20 give candidates 2 to 11.
            var min = (minEnableRow - 3 > 0) ? minEnableRow - 3 : 0;
            var max = (maxEnableRow + 3 < maxRow) ? maxEnableRow + 3 : maxRow;
            for (var i = min; i <= max; i++) {
                _cullingCandidateRowList.Add(i);
            }
        } else {
            // If no row was visible, every row is watched again, so the visible rows can be found
            // on the next check.
            for (var i = 0; i <= maxRow; i++) {
                _cullingCandidateRowList.Add(i);
            }
        }
    }

    /// <summary>
    /// Runs proc on the item of each model in the candidate rows. Rows are bounded by the item
    /// count, and indices by the displayed model count.
    /// </summary>
    public void ForAllCullingCandidate(System.Action<GameObject> proc) {
        foreach (int rowIndex in _cullingCandidateRowList) {
            int indexHead = rowIndex * scrollViewHelper.Line;
            if (indexHead >= scrollViewHelper.Items.Count) { continue; }

            for (int i = 0; i < scrollViewHelper.Line; i++) {
                var index = indexHead + i;
                if (displayingModelList.Count <= index) { continue; }
                var item = scrollViewHelper.Items.Find(e => matchPredicate(e, displayingModelList[index]));
                if (item == null) { continue; }
                proc(item);
            }
        }
    }

    /// <summary>
    /// In the editor, draws a magenta wire box of item size around each candidate item, which shows
    /// the current culling window.
    /// </summary>
    void OnDrawGizmos() {
        Gizmos.color = Color.magenta;

        ForAllCullingCandidate(
            item => {
                var pos = item.transform.position;
                var size = scrollViewHelper.GetItemSize();
                Gizmos.DrawWireCube(pos, size);
            }
        );
    }
}

/// <summary>
/// Plain component that only hosts the creation coroutines.
/// </summary>
internal sealed class ScrollViewCoroutineHost : MonoBehaviour {
}
