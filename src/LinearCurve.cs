/*
 * Evaluates a polyline by arc length, so t from 0 to 1 moves at an even speed whatever the segment
 * lengths.
 */
using UnityEngine;
using System.Linq;

public class LinearCurve : ICurve
{

    public Vector3[] Points;

    public LinearCurve(params Vector3[] points)
    {
        Points = points;

    }

    public float CalculateTotalDistance()
    {
        var distance = 0.0f;
        for (var i = 0; i < Points.Length - 1; i++)
        {
            distance += (Points[i + 1] - Points[i]).magnitude;
        }
        return distance;
    }

    public Vector3 Evaluate(float t)
    {

        var totalDistance = CalculateTotalDistance();
        var position = 0.0f;
        for (var i = 0; i < Points.Length - 1; i++)
        {

            var point1 = Points[i];
            var point2 = Points[i + 1];
            var distance = (point2 - point1).magnitude;
            var lastPosition = position;
            position += distance / totalDistance;

            // Points (0,0,0), (1,0,0), (4,0,0) have length 4; t 0.5 falls in the second segment at
            // (0.5-0.25)/0.75, giving (2,0,0). The second clause catches a t lost to rounding on
            // the last segment.
            if (t <= position || (i == Points.Length - 2 && t <= 1.0f && totalDistance > 0f))
            {
                return Vector3.Lerp(point1, point2, (t - lastPosition) / (distance / totalDistance));
            }
        }

        // Reached for a single point, a zero total length, or t above 1.
        return Points.First();
    }


}
