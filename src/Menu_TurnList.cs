/*
 * Displays the battle turn order as a vertical column of TurnListItem entries under listAnchor,
 * animated with iTween. Refresh and Reflesh rebuild every item. SetPosition stacks items downward
 * by item height and nudges row 1 left by 20. UpdateOrderNumber numbers the mobile items from 1 in
 * list order. UpdateTurnList plays the turn advance: the front item slides out to the right, takes
 * its new number and row, the others glide to their rows, and then the front item slides back in.
 * IsSorting blocks a second advance, and SwapItem, for one second after it starts. Pressing an
 * item pans the battle camera to its group's members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Menu_TurnList : EX2D_GUIController
{

    private static Logger _logger = Logging.GetLogger("root.menu-turn-list");

    /// <summary>
    /// Length in seconds of the IsSorting window; it is not tied to how long the tweens actually
    /// run.
    /// </summary>
    private const float SORTING_DURATION = 1.0f;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private Transform listAnchor;

    /// <summary>
    /// Both speeds are passed to iTween as "speed" rather than as a fixed time.
    /// </summary>
    private float verticalSpeed = 4f;
    private float horizontalSpeed = 6.4f;
    private float sortingStartedAt = 0.0f;

    private List<TurnListItem> items = new List<TurnListItem>();

    /// <summary>
    /// State for cycling the camera through a multi-member group on repeated presses.
    /// </summary>
    private EX2D_Button currentButton;
    private EX2D_Button prevButton;
    private int lookCount = 0;

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        currentButton = iButton;
        var group = iButton.GetComponent<TurnListItem>().Atb.GetGroup();
        // Pressing a different button restarts the cycle at the first reachable member.
        if (currentButton != prevButton)
        {
            lookCount = 0;
        }

        // A single-member group pans straight to its member without the dead or inactive check.
        if (group.Members.Count() == 1)
        {
            BattleManager.I.BattleCamera.Pan(
                iButton.gameObject.GetComponent<TurnListItem>().Atb.Owner.CacheTrans.position,
                0.5f
            );
        }
        else
        {
            // Dead or inactive members are skipped; if none are left, there is nothing to pan to.
            var reachableChars = group.Members
                .Where(c => !c.Owner.IsDead && c.gameObject.activeSelf)
                .ToArray();
            if (reachableChars.Length == 0) return;
            // Resets when the group has shrunk since the last press, so the index stays in range.
            if (lookCount >= reachableChars.Length) lookCount = 0;

            var chara = reachableChars[lookCount].Owner.CacheTrans.position;

            BattleManager.I.BattleCamera.Pan(
                chara,
                0.5f);
            // Example with 3 reachable members: presses pan to members 0, 1 and 2, and after the
            // third press 3 % 3 wraps lookCount back to 0.
            ++lookCount;
            lookCount %= reachableChars.Length;

            prevButton = currentButton;
        }
    }

    /// <summary>
    /// With updateList, the sort animation runs even when the panel is already open; the guard
    /// below only skips the slide-in.
    /// </summary>
    public void Open(bool updateList = false)
    {
        _logger.LogDebug("Open(updateList = {0})", updateList);

        if (updateList)
        {
            UpdateTurnList();
        }
        if (this.GetState() == State.Opened || this.GetState() == State.Opening) return;

        base.Open("None");

        iTween.Stop(listAnchor.gameObject);

        // The list starts 200 units to the right of where it was. Each update lerps from its
        // current position toward zero, so the motion eases out and reaches zero exactly at t = 1.
        listAnchor.transform.localPosition = listAnchor.transform.localPosition.AddX(200.0f);

        var args = new Hashtable();
        args["from"] = 0;
        args["to"] = 1.0f;
        args["speed"] = horizontalSpeed;
        args["onupdate"] = (Action<float>)((t) =>
        {
            this.listAnchor.transform.localPosition = Vector3.Lerp(
                this.listAnchor.transform.localPosition,
                Vector3.zero,
                t
            );
        });
        iTween.ValueTo(listAnchor.gameObject, args);
    }

    public override void Close(string animationName)
    {
        _logger.LogDebug("Close(animationName = {0})", animationName);

        // Repeated Close calls are ignored, and the base close only runs in oncomplete, after the
        // list has slid out.
        if (this.GetState() == State.Closed || this.GetState() == State.Closing) return;

        iTween.Stop(listAnchor.gameObject);

        // Snaps to the rest position first, so the slide-out starts from zero even if a slide-in
        // was cut short.
        this.listAnchor.transform.localPosition = Vector3.zero;

        var args = new Hashtable();
        args["from"] = 0;
        args["to"] = 1.0f;
        args["speed"] = horizontalSpeed;
        args["onupdate"] = (Action<float>)((t) =>
        {
            this.listAnchor.transform.localPosition = Vector3.Lerp(
                this.listAnchor.transform.localPosition,
                Vector3.right * 200f,
                t);
        });
        args["oncomplete"] = (Action)(() =>
        {
            base.Close("None");
        });

        iTween.ValueTo(listAnchor.gameObject, args);
    }

    public bool IsSorting
    {
        get
        {
            // Purely time based: true until SORTING_DURATION seconds after the setter last
            // received true; assigning false does nothing.
            return ((sortingStartedAt + SORTING_DURATION) > Time.time);
        }
        private set
        {
            if (value)
            {
                sortingStartedAt = Time.time;
            }
        }
    }

    /// <summary>
    /// One item per group, labelled by its first member. Groups whose members are all Immobile get
    /// a hidden item at Vector3.forward and use no index. Example: groups A, B (all immobile), C
    /// put A in row 1 and C in row 2.
    /// </summary>
    public void Refresh()
    {
        _logger.LogDebug("Refresh()");

        this.ClearListItems();

        // Starts at 1 because SetPosition puts the row one item height below the anchor for each
        // index step.
        int index = 1;
        foreach (var group in BattleManager.I.Groups)
        {
            var item = (Instantiate(this.itemPrefab) as GameObject).GetComponent<TurnListItem>();
            item.Initialize(group.Members.First());
            this.items.Add(item);

            item.CacheTrans.parent = this.listAnchor;

            if (group.Members.All(m => m.Immobile))
            {
                item.CacheTrans.localPosition = Vector3.forward;
                item.gameObject.SetActive(false);
                continue;
            }
            else
            {
                this.SetPosition(item, index);
                index++;
            }
        }

        this.UpdateOrderNumber();
    }

    private void SetPosition(TurnListItem item, int index)
    {
        // Example: item height 40 and index 3 give y = -120; index 1 gives y = -40 and x = -20.
        item.CacheTrans.localPosition = Vector3.zero + Vector3.down * item.Size.y * index;
        if (index == 1)
        {
            item.CacheTrans.localPosition += Vector3.left * 20f;
        }
    }

    /// <summary>
    /// Does no Immobile check and does not add the item to items; callers do that.
    /// </summary>
    private TurnListItem CreateItem(SpeedCounter counter, int index)
    {
        var item = (Instantiate(this.itemPrefab) as GameObject).GetComponent<TurnListItem>();
        item.Initialize(counter);
        item.CacheTrans.parent = this.listAnchor;
        this.SetPosition(item, index);
        return item;
    }

    /// <summary>
    /// エフェクトなしで強制的にすべてのリスト項目をリフレッシュする
    /// </summary>
    public void Reflesh(List<SpeedCounter> counters)
    {
        // Every counter gets a visible row in the given order, even immobile ones, though
        // UpdateOrderNumber skips those when numbering.
        _logger.LogDebug("Reflesh(List = {0})", counters.Count);

        this.ClearListItems();

        var index = 1;
        foreach (var counter in counters)
        {
            var item = this.CreateItem(counter, index);
            this.items.Add(item);
            ++index;
        }

        this.UpdateOrderNumber();
    }

    public void SwapItem(SpeedCounter from, SpeedCounter to)
    {
        _logger.LogDebug("SwapItem(from = {0}, to = {1})", from, to);

        // Ignored during the sort window.
        if (this.IsSorting) return;

        // Only the first item whose Atb is from gets replaced; if none matches, nothing changes.
        // The new item takes row index + 1 and keeps the old item's order number instead of being
        // renumbered.
        var index = this.items.FindIndex(i => i.Atb == from);
        if (index >= 0)
        {
            var order = items[index].OrderNumber;
            _logger.LogDebug("order = {0}, index = {1}", order, index);

            Destroy(this.items[index].gameObject);
            this.items[index] = this.CreateItem(to, index + 1);
            this.items[index].UpdateOrderNum(order);
        }
    }

    public void UpdateTurnList()
    {
        _logger.LogDebug("UpdateTurnList()");

        if (this.items == null)
        {
            Debug.LogError("items is null");
            return;
        }

        // A deferred query, so Count, Last and First each enumerate items again.
        var mobles = this.items
            .Where(i => !i.Atb.Immobile);

        if (mobles.Count() == 0)
        {
            Debug.LogError("items is Empty");
            return;
        }

        if (this.IsSorting) return;
        // Starts the one-second window, blocking repeat calls and SwapItem.
        this.IsSorting = true;

        var lastItem = mobles.Last();
        var firstItem = mobles.First();

        // Stops running tweens and snapshots positions, so the vertical lerp starts from fixed
        // CacheLocalPosition values rather than from moving ones.
        this.UpdateCachePositions();

        var args = new Hashtable();
        args["from"] = 0.0f;
        args["to"] = 1.0f;
        args["speed"] = verticalSpeed;
        args["onupdate"] = (Action<float>)((t) =>
        {
            this.UpdateListItemPosition(firstItem, lastItem, t);
        });
        args["easetype"] = iTween.EaseType.easeInOutQuad;
        args["oncomplete"] = (Action)(() =>
        {
            ShowFirstListItem(firstItem);
        });

        // Chain: hide the front item, then on completion run the vertical pass, and when that
        // completes slide the front item back in.
        this.HideFirstListItem(firstItem, () =>
        {
            iTween.ValueTo(this.gameObject, args);
        });
    }

    private void UpdateListItemPosition(TurnListItem firstItem, TurnListItem lastItem, float t)
    {
        _logger.LogDebug("UpdateListItemPosition()");

        foreach (var item in items)
        {
            // The first item is skipped here; its place was already set when it was hidden.
            if (item == firstItem) continue;

            if (!item.Atb.Immobile)
            {
                item.gameObject.SetActive(true);

                var x = 0.0f;
                // Only the order-1 row eases toward x = -20, matching SetPosition's nudge; every
                // other row is set to x = 0 at once.
                if (item.OrderNumber == 1)
                {
                    _logger.LogDebug("first item: {0}", item);
                    x = Mathf.Lerp(item.CacheTrans.localPosition.x, -20.0f, t);
                }

                // Example: height 40, order 2, cached y -120; at t = 0.5, y = -100, ending at -80.
                // z = (order - 1) / 10 layers the rows, e.g. order 3 gets 0.2.
                var y = Mathf.Lerp(item.CacheLocalPosition.y, item.Size.y * -item.OrderNumber, t);
                item.CacheTrans.localPosition = new Vector3(x, y, (item.OrderNumber - 1) / 10.0f);
            }
            else
            {
                // Immobile items are hidden, parked 200 units right of the front item, and their
                // tweens stopped.
                item.CacheTrans.localPosition = firstItem.CacheTrans.localPosition.AddX(200.0f);
                item.gameObject.SetActive(false);

                iTween.Stop(item.gameObject);
            }
        }
    }

    private void UpdateOrderNumber()
    {
        _logger.LogDebug("UpdateOrderNumber()");

        // Items marked Immobile keep their previous number; mobile ones count up from 1 in list
        // order.
        var orderNum = 1;
        foreach (var item in this.items)
        {
            if (!item.Atb.Immobile)
            {
                item.UpdateOrderNum(orderNum);
                _logger.LogDebug("updated: {0}", item);
                ++orderNum;
            }
        }
    }

    private void HideFirstListItem(TurnListItem item, Action onComplete)
    {
        _logger.LogDebug("HideFirstListItem(item = {0})", item);

        var fromX = item.CacheTrans.localPosition.x;
        // Slides the item right by its own width, out of view.
        var toX = item.CacheTrans.localPosition.x + item.Size.x;

        var args = new Hashtable();
        args["from"] = 0;
        args["to"] = 1.0f;
        args["speed"] = horizontalSpeed;
        args["onupdate"] = (Action<float>)((t) =>
        {
            item.CacheTrans.localPosition = item.CacheTrans.localPosition.MergeX(Mathf.Lerp(fromX, toX, t));
        });
        args["easetype"] = iTween.EaseType.easeInQuad;
        args["oncomplete"] = (Action<float>)((t) =>
        {
            // Renumbers first, then drops the item to the row matching its new order number,
            // before the vertical pass begins.
            UpdateOrderNumber();
            item.CacheTrans.localPosition = item.CacheTrans.localPosition.MergeY(item.Size.y * -item.OrderNumber);
            onComplete();
        });

        iTween.ValueTo(item.gameObject, args);
    }

    private void ShowFirstListItem(TurnListItem item)
    {
        _logger.LogDebug("ShowFirstListItem(item = {0})", item);
        // Unity's overloaded == makes a destroyed item compare as null, so a list rebuilt
        // mid-animation ends the chain here.
        if (item == null || item.gameObject == null) return;

        iTween.Stop(item.gameObject);

        var fromX = item.CacheTrans.localPosition.x;
        // -20 is the same first-row nudge used by SetPosition.
        var toX = -20f;

        var args = new Hashtable();
        args["from"] = 0.0f;
        args["to"] = 1.0f;
        args["speed"] = horizontalSpeed;
        args["onupdate"] = (Action<float>)((t) =>
        {
            item.CacheTrans.localPosition = item.CacheTrans.localPosition.MergeX(Mathf.Lerp(fromX, toX, t));
        });
        args["easetype"] = iTween.EaseType.easeInOutQuad;

        iTween.ValueTo(item.gameObject, args);
    }

    private void UpdateCachePositions()
    {
        _logger.LogDebug("UpdateCachePositions()");

        foreach (var item in this.items)
        {
            // Tweens are stopped before the snapshot so the cached position no longer changes.
            iTween.Stop(item.gameObject);
            item.UpdateCachePosition();
        }
    }

    public void ClearListItems()
    {
        foreach (var item in this.items)
        {
            // Destroy is deferred to the end of the frame, but the list is emptied at once.
            Destroy(item.gameObject);
        }
        this.items.Clear();
    }
}
