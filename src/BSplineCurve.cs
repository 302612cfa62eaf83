/*
 * Evaluates a B-spline whose degrees field holds the order: control points are summed with weights
 * from B, the recursive Cox–de Boor basis.
 */
using UnityEngine;

public struct BSplineCurve : ICurve{

	// コントロールポイント
	public Vector3[] controlPoints;
	// ノット
	public float[] knots;
	// 自由度（次数+1）
	public int degrees;

	public BSplineCurve(Vector3[] controlPoints, float[] knots, int degrees){
		this.controlPoints = controlPoints;
		this.knots = knots;
		this.degrees = degrees;
	}

	// Sの曲線を求める
	public Vector3 Evaluate (float t) {
		// The index works out to degrees+1, so t maps linearly from knots[1] to knots[degrees+1].
		float x = Mathf.Lerp(knots[1], knots[degrees+2-1-1+1], t);
		return BSplineFunction(controlPoints,knots,degrees,x);
	}

	// 位置計算
	public static Vector3 BSplineFunction(Vector3[] controlPoints, float[] knots, int degrees, float x){
		Vector3 result = Vector3.zero;

		// knots.Count()-degrees-2 =は加算される各重みの数
		for (int i = 0; i < knots.Length - degrees - 1; ++i) {
			result+=controlPoints[i]*B(knots,degrees,x,i);
		}
		return result;
	}

	
	public static float B(float[] knots, int degrees, float x, int i){
		if(degrees==1){
			if(x>=knots[i] && x<knots[i+1]) return 1;
			else return 0;
		}
		
		float B_I_N = 0f;
		
		float ttn0 = knots[ i+degrees - 1] - knots[ i ];
		// A zero-width knot span drops its term instead of dividing by zero.
		if(ttn0!=0){
			B_I_N+=B(knots,degrees-1,x,i)*((x-knots[i])/ttn0);
		}
		
		float ttn1 = knots[ i + degrees ] - knots[ i + 1 ];
		if( ttn1 != 0 ){
			B_I_N+=B(knots,degrees-1,x,i+1)*((knots[i+degrees]-x)/ttn1);
		}
		return B_I_N;
	}
}
