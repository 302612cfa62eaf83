/*
 * Makes a trajectory point pulse in size and opacity instead of using the base billboard styling.
 */
using UnityEngine;

public class TrajectoryImpactPoint : TrajectoryPoint
{
    
	protected override void Evaluate()
	{
		if(point != null)
		{
            // |sin(π·(baseTime+t)·speed)| clamped to [minSize,1] repeats every 1/speed seconds and
            // drives both alpha and scale.
            float alpha = Mathf.Clamp(Mathf.Abs(Mathf.Sin(Mathf.PI * (baseTime + Time.time) * speed)),minSize,1f);
            point.color = new Color(pointColor.r,pointColor.g,pointColor.b,alpha);
            point.transform.localScale = Vector3.one * alpha;
            point.Commit();
		}
	}
}
