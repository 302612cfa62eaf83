/*
 * Lets an opened EX2D_Select list be dragged vertically when it is taller than a visible window:
 * it enables itself only while the list is open, remembers the selector's position once setup
 * completes, and clamps this object's y between that position and the overflow.
 */
using UnityEngine;

public class EX2D_Select_Scroller : MonoBehaviour {

    [AutoSet(false)][SerializeField]
    private EX2D_Select selector;

    [SerializeField]
    private float bottomLimitOffset;

    [SerializeField]
    private float scrollEnableHeight;

    private Vector3 defaultPosition;
    
    void Awake()
    {
        selector.onSetupComplete += OnSetupComplete;
        selector.onChangeOpenState += OnChangeOpenState;
    }

    private void OnSetupComplete()
    {
        defaultPosition = selector.transform.localPosition;
    }
    private void OnChangeOpenState(bool open)
    {
        enabled = open;
    }

    public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
    {
        if (!enabled || scrollEnableHeight > selector.height)
        {
            return;
        }

        var pos = transform.localPosition;
        pos.y += deltaPosition.y;
        // The upper bound is the overflow plus bottomLimitOffset, e.g. list 130, window 100 and
        // offset 10 allow 40 above the start.
        pos.y = Mathf.Clamp(pos.y, defaultPosition.y, defaultPosition.y + (selector.height - scrollEnableHeight) + bottomLimitOffset);
        transform.localPosition = pos;
    }

    public void SetScrollEnableHeight(float height)
    {
        scrollEnableHeight = height;
        // A zero drag re-applies the clamp for the new window height.
        OnTouchMoved(Vector3.zero, Vector3.zero);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 centerPos = transform.position;
        centerPos.y -= scrollEnableHeight * 0.5f;
        Gizmos.DrawWireCube(centerPos, new Vector3(100, scrollEnableHeight, 0));
    }
  
}
