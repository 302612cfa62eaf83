using UnityEngine;
using System.Collections.Generic;

public static class CurveUtils
{
    /// <summary>
    /// Sums chord lengths. deltaPosition must be positive or the loop never ends; 0.1 takes about
    /// eleven samples.
    /// </summary>
    public static float GetDistance(this ICurve curve, float deltaPosition = 0.1f)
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

    /// <summary>
    /// A straight piece between two points.
    /// </summary>
    public struct Line
    {
        public Vector3 point1;
        public Vector3 point2;
    }

    /// <summary>
    /// The curve cut into divisions straight pieces of equal parameter steps.
    /// </summary>
    public static IEnumerable<Line> GetLines(this ICurve curve, int divisions)
    {
        for (int i = 0; i < divisions; i++)
        {
            yield return new Line { point1 = curve.Evaluate((float)i / divisions), point2 = curve.Evaluate((float)(i + 1) / divisions) };
        }
    }

    /// <summary>
    /// The pieces joining each point to the next.
    /// </summary>
    public static IEnumerable<Line> GetLines(this IList<Vector3> points)
    {
        for (int i = 0; i + 1 < points.Count; i++)
        {
            yield return new Line { point1 = points[i], point2 = points[i + 1] };
        }
    }
}
