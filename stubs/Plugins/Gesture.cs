// Stand-in of the Input.Touches gesture plug-in: Gesture (touch and drag events) and DragInfo.
using UnityEngine;

/// <summary>A drag step: the move since the last event (since the touch began for the first, zero for the end).</summary>
public class DragInfo
{
	public Vector2 delta;

	public DragInfo(Vector2 delta)
	{
		this.delta = delta;
	}
}

/// <summary>
/// Events of touch 0, read from Input each frame by a
/// hidden object made at the first subscription: down, up, and a drag that starts once the touch has moved
/// DragStart pixels from where it began, then moves, then ends when it lifts.
/// </summary>
public static class Gesture
{
	public delegate void TouchHandler(Vector2 pos);
	public delegate void DragHandler(DragInfo info);

	const float DragStart = 5f;

	static TouchHandler touchDown, touchUp;
	static DragHandler dragStart, dragging, dragEnd;
	static bool polling, down, dragged;
	static Vector2 startPos, lastPos;

	public static event TouchHandler onTouchDownE { add { Listen(); touchDown += value; } remove { touchDown -= value; } }
	public static event TouchHandler onTouchUpE { add { Listen(); touchUp += value; } remove { touchUp -= value; } }
	public static event DragHandler onDraggingStartE { add { Listen(); dragStart += value; } remove { dragStart -= value; } }
	public static event DragHandler onDraggingE { add { Listen(); dragging += value; } remove { dragging -= value; } }
	public static event DragHandler onDraggingEndE { add { Listen(); dragEnd += value; } remove { dragEnd -= value; } }

	/// <summary>Removes every subscriber.</summary>
	public static void ClearAll()
	{
		touchDown = touchUp = null;
		dragStart = dragging = dragEnd = null;
	}

	static void Listen()
	{
		PluginLoop.Ensure();
		if (polling) return;
		polling = true;
		PluginLoop.Frame += Poll;
	}

	static void Poll()
	{
		if (!down) {
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) Down(Input.GetTouch(0).position);
			return;
		}
		Vector2 pos = lastPos;
		bool up = true;
		if (Input.touchCount > 0) {
			Touch t = Input.GetTouch(0);
			pos = t.position;
			up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
		}
		if (!dragged && (pos - startPos).magnitude >= DragStart) {
			dragged = true;
			if (dragStart != null) dragStart(new DragInfo(pos - startPos));
		} else if (dragged && pos != lastPos && dragging != null) {
			dragging(new DragInfo(pos - lastPos));
		}
		lastPos = pos;
		if (!up) return;
		down = false;
		if (dragged && dragEnd != null) dragEnd(new DragInfo(Vector2.zero));
		if (touchUp != null) touchUp(pos);
	}

	static void Down(Vector2 pos)
	{
		down = true;
		dragged = false;
		startPos = lastPos = pos;
		if (touchDown != null) touchDown(pos);
	}
}
