/*
 * Lists chat messages as balloon items in a scroll view. Init stores the viewer's user ID, which
 * decides whether each balloon is drawn as the viewer's own. SetMessages clears the view and
 * starts a coroutine that creates one balloon per message, each added plainly or animated. After
 * the last balloon, the coroutine updates the content size and start position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チャットのメッセージを吹き出しで並べるスクロールビュー
/// </summary>
public class MessageBalloonScrollView : MonoBehaviour
{
	const int LOAD_COUNT_THRESHOLD = 20;
	const float ANIMATION_INITIAL_DELAY = 0.25f;
	const float ANIMATION_INTERVAL = 0.05f;

	[SerializeField]
	EX2D_ScrollView scrollView;

	[SerializeField]
	ListItemMessageBalloon listItemMessageBalloonPrefab;

	/// <summary>
	/// Messages from this user are drawn as mine.
	/// </summary>
	int myUserId;

	public void Init(int myUserId)
	{
		this.myUserId = myUserId;
		scrollView.Helper.UpdateClipper();
	}

	public void SetParentController(EX2D_GUIController controller)
	{
		scrollView.Panel = controller;
	}

	public void SetMessages(List<MessageModel> messages, bool withAnimation)
	{
		scrollView.Helper.Clear(true, false);
		StartCoroutine(CreateListItemCoroutine(messages, withAnimation));
	}

	private IEnumerator CreateListItemCoroutine(List<MessageModel> messages, bool withAnimation)
	{
		for (int i = 0; i < messages.Count; i++)
		{
			var balloon = Instantiate(listItemMessageBalloonPrefab) as ListItemMessageBalloon;
			balloon.SetMessageInfo(messages[i], messages[i].IsMyMessage(myUserId));

			if (withAnimation)
			{
				// Item i starts after 0.25 + 0.05·i seconds, e.g. the fourth item (i = 3) starts
				// at 0.4 s.
				scrollView.Helper.AddItemAnimated(balloon.gameObject, ANIMATION_INITIAL_DELAY + i * ANIMATION_INTERVAL, 1000f);
			}
			else
			{
				scrollView.Helper.AddItem(balloon.gameObject);
			}

			// Waits a frame after items 0, 20, 40 and so on, so 45 messages pause three times, the
			// first right after the first balloon.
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

	public void UpdateClipper()
	{
		scrollView.Helper.UpdateClipper();
	}
}
