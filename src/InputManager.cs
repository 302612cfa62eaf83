/*
 * Relays touch and drag gestures from the Gesture events to subscribers, dropping them while
 * InputLock is locked. Initialize subscribes the handlers. A drag start is classified by comparing
 * its delta with TOUCH_RANGE, and the resulting flags gate the vertical callbacks until OnDragEnd
 * clears them.
 */
using UnityEngine;

public class InputManager : Singleton<InputManager>
{
	public System.Action<Vector2> TouchUp;
	public System.Action<Vector2> TouchDown;
	public DragHandler VerticalDrag;
	public DragHandler HorizenDrag;
	public enum DIRECTION
	{
		NONE,
		VERTICAL,
		HORIZEN,
	}
	
	DIRECTION m_Drection = DIRECTION.NONE;
    private Locker _inputLock = new Locker();

    public Locker InputLock
    {
        get { return _inputLock; }
    }

	//ドラッグスタートの判定用閾値
	readonly Vector2 TOUCH_RANGE = new Vector2(3.5f, 8f);
	
    protected override void Initialize()
    {
		Gesture.onTouchDownE  += OnTouchDown;
		Gesture.onTouchUpE  += OnTouchUp;
		Gesture.onDraggingStartE  += OnDragStart;
		Gesture.onDraggingE  += OnDragging;
		Gesture.onDraggingEndE  += OnDragEnd;
    }
    
	public bool IsVerticalDrag
	{
		get;
		private set;
	}

	public bool IsHorizontalDrag
	{
		get; 
		private set;
	}
	
	public void OnTouchUp(Vector2 pos)
	{
        if (_inputLock.IsLocked) return;
		
		if(TouchUp != null) TouchUp(pos);
	}

	public void OnTouchDown(Vector2 pos)
	{
        if (_inputLock.IsLocked) return;
 		
		if(TouchDown != null) TouchDown(pos);
	}
	
	/// <summary>
	/// Vertical is tried first: |delta.y| over 8 starts a vertical drag and skips horizontal;
	/// otherwise |delta.x| over 3.5 starts horizontal. So (5, 9) is vertical and (5, 2) horizontal.
	/// </summary>
	public void OnDragStart(DragInfo info)
	{
		if(VerticalDrag != null)
		{
			if(Mathf.Abs(info.delta.y) > TOUCH_RANGE.y)
			{
                if (_inputLock.IsLocked) return;
				
				IsVerticalDrag = true;
	 			VerticalDrag(DRAG_STATE.START, info);
				return;
			}
        }

		if(HorizenDrag !=null) 
		{
			if(Mathf.Abs(info.delta.x) > TOUCH_RANGE.x)
			{
                if (_inputLock.IsLocked) return;
				
				IsHorizontalDrag = true;
	 			HorizenDrag(DRAG_STATE.START, info);
				
			}
		}
	}
	
	public void OnDragging(DragInfo info)
	{
		// Horizontal subscribers get every drag update whether or not a horizontal start happened;
		// vertical ones get updates only after a vertical start.
		if(HorizenDrag !=null && !_inputLock.IsLocked)
		{
			HorizenDrag(DRAG_STATE.DRAGGING, info);
		}
		
		if( IsVerticalDrag && VerticalDrag !=null && !_inputLock.IsLocked)
		{
			VerticalDrag(DRAG_STATE.DRAGGING, info);
		}
	}
	
	public void OnDragEnd(DragInfo info)
	{
		if( IsVerticalDrag && VerticalDrag !=null && !_inputLock.IsLocked)
		{
			VerticalDrag(DRAG_STATE.END, info); 
		}
		
		// Both flags reset even when the lock blocked the END callback.
		IsVerticalDrag = false;
		IsHorizontalDrag = false;
	}
	
	public enum DRAG_STATE
	{
		START,
		DRAGGING,
		END
	}
	
	public delegate void DragHandler(DRAG_STATE state, DragInfo info);
	
}
