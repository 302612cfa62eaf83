/*
 * Drives a horizontal value slider between two marker transforms. Touches arrive through
 * TouchUpdated and TouchReleased, are turned into a 0–1 ratio along the markers, mapped to the
 * min–max range and passed through the snapping helpers; each change goes through the currentValue
 * setter, which raises ValueUpdated, and UpdateViews then moves the knob and stretches the filled
 * and empty border sprites. Reset sets range and value without raising the event, so it comes
 * before SetValue or touch handling.
 */
using System;
using UnityEngine;

public class EX2D_Slider : MonoBehaviour
{
    [SerializeField]
    private Vector2 touchAreaSize = Vector2.zero;

    [SerializeField]
    private GameObject slidingKnob;

    [SerializeField]
    private exSpriteBorder slideBgFilled;

    [SerializeField]
    private exSpriteBorder slideBgEmpty;

    [SerializeField]
    private Transform startPoint;

    [SerializeField]
    private Transform endPoint;

    [SerializeField]
    private float knobZ = -1;

    [SerializeField]
    private float knobWidth = 10;

    [SerializeField]
    private float interval;

    [SerializeField]
    private float dragThreshold = 0.3f;

    [SerializeField]
    private float snapThreshold;
    [SerializeField]
    private bool forceSnap;

    private bool isDrag = false;

    public event Action<float> ValueUpdated;

    private Vector3 touchStartPosition;

    private float minValue;

    private float maxValue = 1.0f;

    private bool beingTouched = false;

    private float __currentValue;
    /// <summary>
    /// Stores the softly snapped value but, with forceSnap, reports the nearest step, so listeners
    /// see a step while the stored value may still lie between steps until release.
    /// </summary>
    private float currentValue
    {
        get { return __currentValue; }
        set
        {
            var adjustedValue = SnapValueIfNeeded(value);

            if(forceSnap)
            {
                if (ValueUpdated != null)
                    ValueUpdated(NearestSnappedValue(adjustedValue));
            }
            else
            {
                if (ValueUpdated != null)
                    ValueUpdated(adjustedValue);
            }
            
            __currentValue = adjustedValue;
        }
    }

    public void Reset(float min, float max, float current)
    {
        minValue = min;
        maxValue = max;

        if(forceSnap)
        {
            // Writes the backing field directly so a reset raises no ValueUpdated.
            __currentValue = NearestSnappedValue(current);
        }
        else
        {
            __currentValue = SnapValueIfNeeded(current);
        }
        
        UpdateViews(currentValue);
    }

    public float GetCurrentValue()
    {
        float value = 0f;
        if(forceSnap)
        {
            value = NearestSnappedValue(currentValue);
        }
        else
        {
            value = SnapValueIfNeeded(currentValue);
        }

        return value;
    }

    public void SetValue(float value)
    {
        // Equal bounds would make NormalizeValue divide by zero.
        if (minValue == maxValue)
        {
            Debug.LogError("[EX2D_Slider] minValue and maxValue must have different value.");
            return;
        }

        currentValue = SnapValueIfNeeded(value);
        UpdateViews(currentValue);
    }

    public void TouchUpdated(Vector3 inputPosition)
    {
        if (!beingTouched)
        {
            touchStartPosition = inputPosition;
            beingTouched = true;
        }

        if (!isDrag)
        {
            // Squared lengths avoid a square root; the threshold is compared against raw input
            // coordinates before any camera conversion.
            if (dragThreshold * dragThreshold < (inputPosition - touchStartPosition).sqrMagnitude)
            {
                isDrag = true;
            }
            else
            {
                return;
            }
        }

        beingTouched = true;

        Vector3 targetPosition = Singleton<GUIManager>.I.GUICamera.ScreenToWorldPoint(inputPosition);
        // Projects the touch onto the x span between the markers in world space; the clamp keeps
        // touches past either end at 0 or 1.
        float ratio = (targetPosition.x - startPoint.position.x) / (endPoint.position.x - startPoint.position.x);
        currentValue = DenormalizeRatio(Mathf.Clamp01(ratio));
        UpdateViews(currentValue);
    }
    public void TouchReleased()
    {
        if (!beingTouched)
            return;

        beingTouched = false;
        isDrag = false;

        // On release a forced snap lands the stored value on a step, which the setter reports
        // again.
        if (forceSnap)
        {
            currentValue = NearestSnappedValue(currentValue);
        }

        UpdateViews(currentValue);
    }

    public bool IsInTouchArea(Vector3 inputPosition)
    {
        Vector3 targetPosition = Singleton<GUIManager>.I.GUICamera.ScreenToWorldPoint(inputPosition);
        return TouchAreaRect().Contains(new Vector2(targetPosition.x, targetPosition.y));
    }

    private float SnapValueIfNeeded(float value)
    {
        if (interval < float.Epsilon)
            return value;

        if (snapThreshold >= interval)
        {
            Debug.LogError("[EX2D_Slider] Snap Threshold must be smaller than interval.");
            return value;
        }

        var nearestSnappedValue = NearestSnappedValue(value);
        // Snaps only within snapThreshold of a step; with range 0–1, interval 0.25 and threshold
        // 0.05, 0.52 becomes 0.5 while 0.6 stays 0.6.
        if (nearestSnappedValue - snapThreshold <= value &&
            value <= nearestSnappedValue + snapThreshold)
        {
            return nearestSnappedValue;
        }

        return value;
    }

    private void UpdateViews(float value)
    {
        var ratio = NormalizeValue(value);
        if (slidingKnob != null)
        {
            slidingKnob.transform.localPosition = KnobPosition(ratio);
        }

        if (slideBgFilled != null)
        {
            slideBgFilled.transform.localPosition = FilledSpritePosition(ratio);
            slideBgFilled.width = FilledSpriteWidth(ratio);
            slideBgFilled.Commit();
        }

        if (slideBgEmpty != null)
        {
            slideBgEmpty.transform.localPosition = EmptySpritePosition(ratio);
            slideBgEmpty.width = EmptySpriteWidth(ratio);
            slideBgEmpty.Commit();
        }
    }

    private float NearestSnappedValue(float value)
    {
        if (interval < float.Epsilon)
            return value;

        var temp = minValue;
        var i = 0;
        // Walks steps of size interval from minValue, the last one cut at maxValue, and returns
        // the nearer end of the enclosing step; with range 0–1 and interval 0.4, 0.95 lies in
        // 0.8–1.0 above the midpoint 0.9, so it gives 1.0.
        while (temp <= maxValue)
        {
            temp = minValue + interval * i;
            var next = temp + interval;
            if (next >= maxValue)
                next = maxValue;

            if (temp <= value && value <= next)
            {
                if (value <= (temp + next) / 2) // The nearer the more priority
                    return temp;
                else
                    return next;
            }
            i++;
        }

        return maxValue;
    }

    private Vector3 KnobPosition(float ratio)
    {
        // Linear blend of the two marker local positions, with knobZ applied through AddZ.
        return ((1.0f - ratio) * startPoint.localPosition + ratio * endPoint.localPosition).AddZ(knobZ);
    }

    private Vector3 LeftPosition()
    {
        return startPoint.localPosition.AddX(-knobWidth / 2);
    }

    private Vector3 RightPosition()
    {
        return endPoint.localPosition.AddX(knobWidth / 2);
    }

    private Vector3 FilledSpritePosition(float ratio)
    {
        // The filled sprite spans from half a knob left of the start marker to the knob centre;
        // with markers at x 0 and 100, knob 10 and ratio 0.3 the centre is 12.5 and the width 35,
        // covering -5 to 30.
        return (LeftPosition() + KnobPosition(ratio)) / 2;
    }

    private float FilledSpriteWidth(float ratio)
    {
        return BgWidth() * ratio + knobWidth / 2;
    }

    private Vector3 EmptySpritePosition(float ratio)
    {
        // Mirror of the filled part: the same example gives centre 67.5 and width 75, covering 30
        // to 105.
        return (RightPosition() + KnobPosition(ratio)) / 2;
    }

    private float EmptySpriteWidth(float ratio)
    {
        return BgWidth() * (1.0f - ratio) + knobWidth / 2;
    }

    private float BgWidth()
    {
        return Mathf.Abs(startPoint.localPosition.x - endPoint.localPosition.x);
    }

    private float NormalizeValue(float value)
    {
        return Mathf.Clamp01((value - minValue) / (maxValue - minValue));
    }

    private float DenormalizeRatio(float ratio)
    {
        return (1.0f - ratio) * minValue + ratio * maxValue;
    }

    private Rect TouchAreaRect()
    {
        Vector3 centerPosition = (startPoint.position + endPoint.position) / 2.0f;
        // Width is at least the marker span plus one knob; height comes only from touchAreaSize.y,
        // so a zero y size makes a rect that contains no touch.
        float width = Mathf.Max(Mathf.Abs(startPoint.position.x - endPoint.position.x) + knobWidth, touchAreaSize.x);
        Vector2 origin = new Vector2(centerPosition.x - width / 2.0f, centerPosition.y - touchAreaSize.y / 2.0f);

        return new Rect(origin.x, origin.y, width, touchAreaSize.y);
    }

    [SerializeField]
    private float debugRatio;

    void OnDrawGizmos()
    {
        var touchAreaRect = TouchAreaRect();
        // draw touch area
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(new Vector3(touchAreaRect.center.x, touchAreaRect.center.y, transform.position.z),
            new Vector3(touchAreaRect.width, touchAreaRect.height, 0));

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(startPoint.position, 10);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(endPoint.position, 10);

        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(slidingKnob.transform.position, new Vector3(knobWidth, touchAreaRect.height, 0));

        // In edit mode the views preview debugRatio; with the default 0–1 range it maps straight
        // to a ratio.
        if (Application.isPlaying) return;
        UpdateViews(debugRatio);
    }
}
