/*
 * Evaluates a Bézier curve of any degree as the sum of its control points weighted by Bernstein
 * polynomials, with binomial coefficients built from float factorials.
 */
using UnityEngine;

public struct BezierCurve : ICurve
{
    public Vector3[] controlPoints;

    // Bezier曲線(任意個数指定可能)
    public BezierCurve(params Vector3[] controlPoints)
    {
        this.controlPoints = controlPoints;
    }

    public Vector3 Evaluate(float t)
    {
        return BezierCurveFunction(controlPoints, t);
    }

    static Vector3 BezierCurveFunction(Vector3[] controlPoints, float t )
    {
        // A null or empty array yields the zero vector.
        if (controlPoints == null)
        {
            return Vector3.zero;
        }
        int count = controlPoints.Length;
        
        Vector3 result = Vector3.zero;
        for(int i=0;i<count;++i)  
        {
            result += controlPoints[i]*Bernstein(i,count-1,t);
        }

        return result;
    }

    static float Bernstein(int i, int n, float t)
    {
        // For n 2, i 1 and t 0.5 this gives 2 × 0.5 × 0.5 = 0.5.
        return Binaminal(i,n) * Mathf.Pow(t,i) * Mathf.Pow(1-t,n-i);
    }

    static float Binaminal(int i, int n)
    {
        return Factorial(n)/(Factorial(i)*Factorial(n-i));
    }
     
    static float Factorial(int n)
    {
        float count = 1;
        // Starting at 2 makes both 0! and 1! equal 1.
        for(int i = 2;i <= n;++i)
        {
            count *= i;
        }
        return count;
    }
}
