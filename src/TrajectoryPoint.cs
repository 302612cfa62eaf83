/*
 * Styles one trajectory marker sprite each frame: Update calls Evaluate, which applies the color
 * and then either turns the sprite toward the battle camera or lays it flat. Initialize sets the
 * speed, time offset and minimum size that subclasses read.
 */
using UnityEngine;

public class TrajectoryPoint : MonoBehaviour 
{
	[SerializeField]protected exSprite point;

	protected float speed = 1f;
	protected float baseTime ;
    protected float minSize = 0.5f;
	protected Color pointColor = Color.white;
    public bool IsBillboard = true;

	public virtual void Initialize(float speed, float baseTime,float minSize , Color pointColor)
	{
		this.speed = speed;
        this.baseTime = baseTime;
        this.minSize = minSize;
        this.pointColor = pointColor;
	}

	protected virtual void Evaluate()
	{
		if(point != null)
		{
			point.color = pointColor;
			point.Commit();
            if (IsBillboard)
            {
                this.point.scale = Vector2.one * 0.15f;
                // Without a battle manager or camera the sprite keeps its last rotation.
                if (BattleManager.I != null && BattleManager.I.BattleCamera != null)
                {
                    point.transform.LookAt(BattleManager.I.BattleCamera.transform);
                }
            }
            else{
                // Flat markers are 1.5 times larger, 0.225, and rotated 90 degrees about the x
                // axis.
                this.point.scale = Vector2.one * 0.15f * 1.5f;
                point.transform.rotation = Quaternion.AngleAxis(90f,Vector3.right);
            }
		}
	}


	void Update()
	{
		Evaluate();
	}
}
