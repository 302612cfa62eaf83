/*
 * Fills a scroll view with one list item per present. SetPresents destroys the old items and
 * builds the new ones in a coroutine, with optional staggered slide-in animation. Content size and
 * start position are updated only after the last item is added. Each item's receive button is
 * forwarded as ButtonReceivePressed unless the view is scrolling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PresentScrollView : MonoBehaviour
{
    /// <summary>
    /// The coroutine yields one frame every 20 items.
    /// </summary>
    const int LOAD_COUNT_THRESHOLD = 20;
    const float ANIMATION_INITIAL_DELAY = 0.25f;
    const float ANIMATION_INTERVAL = 0.05f;

    [SerializeField]
    EX2D_ScrollView scrollView;

    [SerializeField]
    ListItemPresent listItemPresentPrefab;

    public event Action<PresentModel> ButtonReceivePressed;

    public void Init()
    {
        scrollView.Helper.UpdateClipper();
    }

    public void SetParentController(EX2D_GUIController controller)
    {
        scrollView.Panel = controller;
    }

    public void SetPresents(List<PresentModel> presents, bool withAnimation)
    {
        scrollView.Helper.Clear(destroyObject: true);
        StartCoroutine(CreateListItemCoroutine(presents, withAnimation));
    }

    private IEnumerator CreateListItemCoroutine(List<PresentModel> presents, bool withAnimation)
    {
        for (int i = 0; i < presents.Count; i++)
        {
            var presentModel = presents[i];

            var listItemPresent = Instantiate(listItemPresentPrefab) as ListItemPresent;
            listItemPresent.SetPresentInfo(presentModel, OnButtonRecievePressed);

            if (withAnimation)
            {
                // Delays are staggered: item 4 starts at 0.25 + 4 * 0.05 = 0.45 s.
                scrollView.Helper.AddItemAnimated(
                    listItemPresent.gameObject,
                    ANIMATION_INITIAL_DELAY + i * ANIMATION_INTERVAL,
                    distance: 1000f);
            }
            else
            {
                scrollView.Helper.AddItem(listItemPresent.gameObject);
            }

            // Index 0 also matches, so the first frame adds only item 0. Items 1 to 20 come on the
            // next frame, items 21 to 40 on the one after, and so on.
            if (i % LOAD_COUNT_THRESHOLD == 0)
            {
                yield return null;
            }
        }

        scrollView.Helper.UpdateScrollContentSize();
        scrollView.Helper.UpdateStartPosition();
    }
    
    public void ResetPosition()
    {
        scrollView.ResetScrollPos();
    }

    public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        scrollView.Scroll(inputPosition, deltaPosition);
    }

    void OnButtonRecievePressed(PresentModel presentModel)
    {
        // 画面がスクロール中ならボタンタップを無視する
        if (scrollView.IsScrolling())
        {
            return;
        }
        // 当たり判定の制御は外部に任せて単純にイベントを投げる
        if (ButtonReceivePressed != null)
        {
            ButtonReceivePressed(presentModel);
        }
    }
}
