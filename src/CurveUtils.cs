using UnityEngine;

public static class CurveUtils
{
    /// <summary>
    /// Sums chord lengths. deltaPosition must be positive or the loop never ends; 0.1 takes about
    /// eleven samples.
    /// </summary>
    public static float GetDistance(this ICurve curve, float deltaPosition)
    {
        var length = 0.0f;
        Vector3 lastPosition = curve.Evaluate(0);
        var pos = 0.0f;
        while (pos < 1.0f)
        {
            pos += deltaPosition;
            var currentPosition = curve.Evaluate(pos);
            length += (currentPosition - lastPosition).magnitude;
            lastPosition = currentPosition;
        }
        // The last step may overshoot 1, so the final chord can count past the end.
        length += (curve.Evaluate(1) - lastPosition).magnitude;
        return length;
    }
}
