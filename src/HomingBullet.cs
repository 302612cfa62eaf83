/*
 * Flies forward at Speed and turns toward target with a slerp rate that grows with the square of
 * elapsed time. It raises OnSelfDestroy when no living enemies remain or once limit_time seconds
 * have passed. Launch resets the timer and the collision record inherited from SlingSkillBullet.
 */
using UnityEngine;
using System;
using System.Linq;

public class HomingBullet : SlingSkillBullet {
	private float timer = 0f;

    public System.Action OnSelfDestroy;

    private float speed = 15f;
    public float Speed
    {
        set{ speed = value; }
        get{ return speed; }
    }
    private float chase_rate = 0.48f;
    public float ChaseRate
    {
        set{ chase_rate = value; }
        get{ return chase_rate; }
    }
    private float chase_rate_offset = 0.01f;

    private bool isHoming = true;

    private float limit_time = 2.3f;

    [SerializeField]
    public Vector3 target { get; set; }

	public void Launch() {
        timer = 0f;
        Clear();
	}

	void Update(){
        // This check runs every frame. With no living enemy the callback fires and the bullet does
        // not move, so the callback can repeat each frame.
        var characters = StageObjectUtils.Enemies(StageObjectManager.I.Characters).Alive<CharacterBase>();
        if(! characters.Any()){
            if(OnSelfDestroy != null) OnSelfDestroy();
            return;
        }

		timer += Time.deltaTime;
        
        // With rate 0.48 and timer 1, the slerp fraction is 0.48 × 1.01 ≈ 0.485; it reaches 1 near
        // 1.43 s. From then on, or within 1 unit of the target, turning stops and the bullet flies
        // straight.
        float goal_rate = chase_rate * ( timer*timer + chase_rate_offset );
        if( 1 <= goal_rate || Vector3.SqrMagnitude( CachedTransform.position - target ) < 1 ) {
            goal_rate = 1;
        }else{
            /* -- Homing -- */
            Vector3 tmp_dir = (target - CachedTransform.position).normalized;
            CachedTransform.localRotation = Quaternion.Slerp( CachedTransform.rotation, Quaternion.LookRotation( tmp_dir ), goal_rate );
        }

        /* -- Move -- */
        CachedTransform.position += CachedTransform.forward * Speed * Time.deltaTime;

        /* -- Destroy If Exceessive Time -- */
		if(limit_time <= timer && OnSelfDestroy != null) OnSelfDestroy();
	}
}
