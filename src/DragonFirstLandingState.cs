/*
 * Plays the dragon's opening descent. It fixes the battle camera, lifts the dragon to height 12
 * and lowers it at 2 units per second, switching animator flags near the ground before returning
 * to WAIT. A fire shockwave goes off when the animator reaches the state tagged
 * FIRST_LANDING_FLAP, and a camera dolly starts 2 seconds later.
 */
using UnityEngine;

public class DragonFirstLandingState : State<CharacterBase>
{
    public Dragon Owner
    {
        get { return (Dragon) base.Owner; }
    }

    public override void OnEnter()
    {
        // Chasing is cleared so that the fixed yaw, pitch, distance and target set below are not
        // overridden.
        Owner.CameraController.BattleCam.GetComponent<ChaseCameraController>().ChasingTarget = null;

        Owner.CameraController.BattleCam.Yaw = 0;
        Owner.CameraController.BattleCam.Pitch = 20;
        Owner.CameraController.BattleCam.Distance = 20;
        Owner.CameraController.BattleCam.TargetPoint = Vector3.up*4;
        Owner.CameraController.BattleCam.UpdateTransform();

        Owner.FreezeRigidbody();
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"),true);
        // Falling from 12 at 2 units per second takes about 4.75 seconds to reach 2.5 and 6
        // seconds to reach the ground.
        Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(12f);

        var waitFlapping = this.WaitUntil(()=>Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("FIRST_LANDING_FLAP"));
        this.InvokeAfterCoroutine(waitFlapping, ()=>
        {
            Owner.Shockwave(true);
            this.InvokeAfterSeconds(2f, ()=>
            {
                Owner.CameraController.BattleCam.Dolly(Owner.CacheTrans,10f,0.8f);
            });
        });
    }
    
    private bool finish;

    void Update()
    {
        Owner.CacheTrans.position += -Vector3.up*2f*Time.deltaTime;

        // Below 2.5 units the landing animation flags are set on every frame until touchdown.
        if(Owner.CacheTrans.position.y <= 2.5f)
        {
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("FirstLanding"),true);
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"),false);
        }

        if(Owner.CacheTrans.position.y <= 0f)
        {
            // Clamped because Update keeps moving the dragon down on every frame, even after it
            // has landed.
            Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(0f);
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("FirstLanding"),false);

            // The flag keeps Finish from being scheduled again on later idle frames during the
            // 0.64-second wait; Finish clears it.
            if(Owner.Animation.AnimatorStateInfo.tagHash == AnimatorHashes.GetHash("IDLE") && !finish)
            {
                finish = true;
                this.InvokeAfterSeconds(0.64f, Finish);
            }
        }
    }

    /// <summary>
    /// Snaps to the ground again, since Update ran during the delay.
    /// </summary>
    void Finish()
    {
        Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(0f);
        Owner.State.Change(Logic_Character_State.STATE.WAIT);
        finish = false;
    }
}
