using UnityEngine;

/// <summary>
/// Point1 から Point2 への放物線。Height は中間点での直線からの高さ。
/// </summary>
public struct ParabolicCurve : ICurve
{
    public Vector3 Point1;

    public Vector3 Point2;

    public float Height;

    public ParabolicCurve(Vector3 point1, Vector3 point2, float height)
    {
        Point1 = point1;
        Point2 = point2;
        Height = height;
    }

    public Vector3 Evaluate(float t)
    {
        // 4t(1 - t) is 0 at both ends and 1 at t = 0.5.
        return Vector3.Lerp(Point1, Point2, t) + Vector3.up * (Height * 4.0f * t * (1.0f - t));
    }
}
