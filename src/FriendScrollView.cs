/*
 * Builds a scrollable list of friend items over several frames and re-raises an item's select
 * press as the ButtonSelectPressed event. SetFriends clears the view and then starts a coroutine.
 * The coroutine instantiates one item per model, adds it with or without a staggered animation,
 * and resizes and re-clips the view at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FriendScrollView : MonoBehaviour
{
    /// <summary>
    /// Item creation pauses for one frame whenever the item index is a multiple of this value.
    /// </summary>
    private const int LOAD_COUNT_THRESHOLD = 20;
    private const float ANIMATION_INITIAL_DELAY = 0.25f;
    private const float ANIMATION_INTERVAL = 0.05f;

    [SerializeField] private EX2D_ScrollView scrollView;
    [SerializeField] private ListItemFriend listItemFriendPrefab;

    public event Action<FriendModel> ButtonSelectPressed;

    public void Init()
    {
        scrollView.Helper.UpdateClipper(false);
    }

    public void SetParentController(EX2D_GUIController controller)
    {
        scrollView.Panel = controller;
    }

    public void SetFriends(List<FriendModel> friends, bool withAnimation)
    {
        // The existing items are cleared before the coroutine starts adding the new list.
        scrollView.Helper.Clear(true, false);
        StartCoroutine(CreateListItemCoroutine(friends, withAnimation));
    }

    private IEnumerator CreateListItemCoroutine(List<FriendModel> friends, bool withAnimation)
    {
        for (int i = 0; i < friends.Count; i++)
        {
            FriendModel friendModel = friends[i];
            ListItemFriend listItemFriend = Instantiate(listItemFriendPrefab) as ListItemFriend;
            // The boolean passed here is true only for models whose followStatus equals 2.
            listItemFriend.SetFriendInfo(friendModel, friendModel.followStatus == 2,  OnButtonSelectPressed);
            bool closeOnPress = false;
            
            if (withAnimation)
            {
                // The start delay grows with the index. For example, item 4 starts after 0.25 + 4
                // × 0.05 = 0.45 seconds.
                scrollView.Helper.AddItemAnimated(listItemFriend.gameObject, ANIMATION_INITIAL_DELAY + i * ANIMATION_INTERVAL, 1000.0f, true);
            } else {
                scrollView.Helper.AddItem(listItemFriend.gameObject, true, closeOnPress );
            }

            // With a threshold of 20, the yield comes after items 0, 20, 40 and so on, so the
            // first frame adds a single item.
            if (i%LOAD_COUNT_THRESHOLD == 0)
            {
                yield return null;
            }

        }

        // The content size, start position and clipper are recalculated only after the last item
        // has been added.
        scrollView.Helper.UpdateScrollContentSize(0.0f, 0.0f);
        scrollView.Helper.UpdateStartPosition();
        scrollView.Helper.UpdateClipper(false);
    }

    public void EnableFriendModels(bool enable)
    {
        scrollView.Helper.UpdateListItems((obj)=>{
            ListItemFriend listItemFriend = obj.GetComponent<ListItemFriend>();
            listItemFriend.EnableFriendModel(enable);
        });
    }

    public void ResetPosition()
    {
        scrollView.ResetScrollPos();
    }

    public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        scrollView.Scroll(inputPosition, deltaPosition);
    }

    private void OnButtonSelectPressed(FriendModel friendModel)
    {
        // A press is ignored while the view is scrolling, so a drag that ends over an item does
        // not select it.
        if (scrollView.IsScrolling())
        {
            return;
        }

        if (ButtonSelectPressed != null)
        {
            ButtonSelectPressed(friendModel);
        }
    }
}
