/*
 * Evaluates a path from Point1 to Point2 made of BounceCount parabolic hops, each using an equal
 * share of t. Hop i is Bounciness^i times Height tall and covers a share of the horizontal
 * distance in that same proportion.
 */
using UnityEngine;
using System.Linq;

public struct BounceCurve : ICurve
{
    public Vector3 Point1;

    public Vector3 Point2;

    public float Height;

    public int BounceCount;

    public float Bounciness;

    public BounceCurve(Vector3 point1, Vector3 point2, float height, int bounceCount = 1, float bounciness = 0f)
    {
        Point1 = point1;
        Point2 = point2;
        Height = height;
        BounceCount = bounceCount;
        Bounciness = bounciness;
    }

    public Vector3 Evaluate(float t)
    {
        return Bounce(Point1, Point2, Height, BounceCount, Bounciness, t);
    }

    private static Vector3 Bounce(Vector3 point1, Vector3 point2, float height, int bounceCount, float bounciness, float t)
    {
        // Sum of the geometric series 1 + b + ... + b^(n-1); with b 0.5 and 2 hops it is 1.5, so
        // the hops cover 2/3 and 1/3 of the way.
        var sumCount = (Mathf.Pow(bounciness, bounceCount) - 1) / (bounciness - 1);
        var lastMaxPoint = 0.0f;
        var lastMinPoint = 0.0f;
        var minPoint = 0.0f;
        var maxPoint = 0.0f;


        foreach (var i in Enumerable.Range(0, bounceCount))
        {
            var currentHeight = Mathf.Pow(bounciness, i);
            lastMinPoint = minPoint;
            minPoint += 1.0f / bounceCount;

            lastMaxPoint = maxPoint;
            maxPoint += (currentHeight / sumCount);
            if (t <= minPoint)
            {
                var p1 = Vector3.Lerp(point1, point2, lastMaxPoint);
                var p2 = Vector3.Lerp(point1, point2, maxPoint);
                // Only the first hop starts at point1's height; every hop lands at point2.y.
                if(i <= 0) {
                    p2.y = point2.y;
                }else {
                    p1.y = point2.y;
                    p2.y = point2.y;
                }
                // Maps t into the current hop: with 2 hops, t 0.75 gives 0.5, the top of the
                // second hop.
                var p3 = (t - lastMinPoint) / (1.0f / bounceCount);
                return new ParabolicCurve(p1, p2, height * currentHeight).Evaluate(p3);
            }
        }

        // Reached only when t is past the end of the last hop.
        return new Vector3();
    }
}
