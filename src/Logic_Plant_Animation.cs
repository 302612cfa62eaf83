/*
 * Drives the plant's procedural animation on top of its Animator. A vine-attack coroutine sets
 * Attack animator values and starts a one-second capture motion. LateUpdate plays that motion by
 * stretching both arm transforms toward the target and dragging a hit target back. RotateNeck
 * tweens a direction that LateUpdate applies to the neck bone. Wither and DieCompletely tween the
 * renderer's _Blending shader value, set the Dead animator integer and return a one-second wait
 * for the caller to yield. The capture fields are written by PlayVineAttackImpl and consumed, then
 * cleared, by LateUpdate.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Logic_Plant_Animation : CharacterAnimation
{
    /// <summary>
    /// Upper clamp, in world units, for how far the arms stretch toward the target in LateUpdate.
    /// </summary>
    public const float MAX_VINE_RANGE = 7.0f;

    // 捕食アニメーションを開始してからプレイヤーを吸い込むまでの時間
    private const float CAPTURE_ANIMATION_TIME = 1.0f;
    
    /// <summary>
    /// Set by RotateNeck and the RotationNeck setter; while true, LateUpdate overrides the neck
    /// rotation every frame.
    /// </summary>
    private bool _RatotationNeck;
    /// <summary>
    /// World-space direction the neck turns toward, written on each step of the RotateNeck tween.
    /// </summary>
    private Vector3 _NeckDirVector;
    /// <summary>
    /// Capture motion state: set by PlayVineAttackImpl, advanced each frame by LateUpdate, and
    /// reset once the motion time reaches CAPTURE_ANIMATION_TIME.
    /// </summary>
    private bool _isPlayingEatingMotion;
    private float _eatingMotionTime;
    private CharacterBase _eatingTarget;
    private bool _isVineHitTarget;
    
    private SkinnedMeshRenderer _skinnedMeshRenderer;

    //
    // Member vars
    //

    public new Plant Owner
    {
        get { return ( Plant )base.Owner; }
    }

    public bool RotationNeck
    {
        set { _RatotationNeck = value; }
    }

    public Vector3 NeckDirVector
    {
        get { return _NeckDirVector; }
    }

    private SkinnedMeshRenderer SkinnedMeshRenderer
    {
        get
        {
            // Finds the first SkinnedMeshRenderer under this object on first use and caches it for
            // the shader tweens.
            if ( _skinnedMeshRenderer == null )
            {
                _skinnedMeshRenderer = GetComponentInChildren< SkinnedMeshRenderer >();
            }
            return _skinnedMeshRenderer;
        }
    }

    //
    // Implementation of CharacterAnimation
    //

    public YieldInstruction PlayVineAttack( CharacterBase target, bool isVineHitTarget, System.Action<CharacterBase> onTargetEaten )
    {
        return StartCoroutine( PlayVineAttackImpl( target, isVineHitTarget, onTargetEaten ) );
    }

    public YieldInstruction SpitUp( CharacterBase target )
    {
        return StartCoroutine( SpitUpImpl( target ) );
    }

    public YieldInstruction Wither()
    {
        // Fades _Blending linearly from 0 to 1 over one second; Unity's material accessor gives
        // this renderer its own material instance, so other renderers keep their value.
        Hashtable ht = new Hashtable();
        ht[ "from" ] = 0.0f;
        ht[ "to" ] = 1.0f;
        ht[ "time" ] = 1.0f;
        ht[ "onupdate" ] = new System.Action< float >( ( t ) =>
        {
            SkinnedMeshRenderer.material.SetFloat( "_Blending", t );
        } );
        ht[ "easetype" ] = iTween.EaseType.linear;
        iTween.ValueTo( gameObject, ht );
        
        // The wither effect fires halfway through the fade.
        AIUtil.InvokeAfterSeconds( Owner, () =>
        {
            Owner.Effect.WitherEffect();
        }, 0.5f );
        
        Owner.CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Dead" ), 1 );

        return new WaitForSeconds( 1.0f );
    }
    
    public YieldInstruction DieCompletely()
    {
        // _Blending follows 1 - sin(πt): it is 1 at t = 0, 0 at t = 0.5 and 1 again at t = 1, so
        // the value dips and returns within the second; Dead is set to 2 where withering uses 1.
        Hashtable ht = new Hashtable();
        ht[ "from" ] = 0.0f;
        ht[ "to" ] = 1.0f;
        ht[ "time" ] = 1.0f;
        ht[ "onupdate" ] = new System.Action< float >( ( t ) =>
        {
            SkinnedMeshRenderer.material.SetFloat( "_Blending", 1.0f - Mathf.Sin( Mathf.PI * t ) );
        } );
        ht[ "easetype" ] = iTween.EaseType.linear;
        iTween.ValueTo( gameObject, ht );
        
        Owner.CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Dead" ), 2 );

        return new WaitForSeconds( 1.0f );
    }

    public void BeginEating()
    {
        // BeginEating and EndEating pair the Eating animator bool with the eating text effect
        // session.
        CacheAnimator.SetBool( "Eating", true );
        Owner.Effect.EatingMojiEffect.Begin();
    }
    
    public void EndEating()
    {
        CacheAnimator.SetBool( "Eating", false );
        Owner.Effect.EatingMojiEffect.End();
    }

    public void RotateNeck( Vector3 fromVec, Vector3 toDirVec, System.Action oncomplete )
    {
        // The tween runs over 0.5 seconds, and each step stores the interpolated vector normalized
        // so it is usable as a direction; the flag stays on after the tween ends, so the final
        // direction keeps being applied.
        _RatotationNeck = true;
        
        Vector3 from = fromVec;
        Vector3 to = toDirVec;

        iTween.ValueTo( Owner.Neck.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 0.5f,
            "onupdate", new System.Action<Vector3>( ( vector3 ) =>
            {
                _NeckDirVector = vector3.normalized;
            } ),
            "oncomplete", new System.Action( () =>
            {
                if( oncomplete != null )
                {
                    oncomplete();
                }
            } )
        ) );
    }
    
    /// <summary>
    /// Timeline: Attack=1; after 0.57 s the bite effect; on a hit, the callback runs and the target
    /// shrinks to 0.001 scale (0.2 s delay, 0.5 s); then Attack=2, and after another 0.85 s
    /// Attack=0, about 1.42 s in all. The capture motion in LateUpdate runs alongside for one
    /// second.
    /// </summary>
    private IEnumerator PlayVineAttackImpl( CharacterBase target, bool isVineHitTarget, System.Action< CharacterBase > onTargetEaten )
    {
        _eatingTarget = target;
        _isVineHitTarget = isVineHitTarget;
        
        RotateNeck(
            Owner.CacheTrans.forward,
            ((_eatingTarget.CacheTrans.position - Owner.CacheTrans.position).normalized),
            null
        );

        // Resetting the time to 0 restarts the capture motion even if one is already running.
        _isPlayingEatingMotion = true;
        _eatingMotionTime = 0f;

        CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Attack" ), 1 );
        yield return new WaitForSeconds( 0.57f );
        Owner.Effect.EatMojiEffect();
        if( _isVineHitTarget )
        {
            onTargetEaten( _eatingTarget );
            iTween.ScaleTo( _eatingTarget.gameObject, iTween.Hash(
                "scale", Vector3.one * 0.001f,
                "time", 0.5f,
                "delay", 0.2f
            ) );
            // 0.7 s equals the shrink delay plus its duration, so the shrunken target is moved
            // onto the plant when the shrink ends; this relies on Owner.Status.EatingTarget being
            // set by then.
            AIUtil.InvokeAfterSeconds( this, () =>
            {
                Owner.Status.EatingTarget.CacheTrans.position = Owner.CacheTrans.position;
            }, 0.7f );
        }
        CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Attack" ), 2 );
        yield return new WaitForSeconds( 0.85f );

        CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Attack" ), 0 );
    }
    
    /// <summary>
    /// Holds Attack=3 for 0.8 s, returns it to 0, then regrows the target to scale 1 with an
    /// elastic ease; the target must be a Player for the cast, and the final 1 s wait lets callers
    /// yield until the regrow ends.
    /// </summary>
    private IEnumerator SpitUpImpl( CharacterBase target )
    {
        CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Attack" ), 3 );
        yield return new WaitForSeconds( 0.8f );
        
        CacheAnimator.SetInteger( AnimatorHashes.GetHash( "Attack" ), 0 );
        Owner.Effect.SpitUpMojiEffect();
        
        iTween.ScaleTo(
            ( ( Player )target ).gameObject,
            iTween.Hash(
                "scale", Vector3.one,
                "time", 1.0f,
                "easetype", iTween.EaseType.easeOutElastic
            )
        );

        yield return new WaitForSeconds( 1.0f );
    }

    //
    // Implementation of UnityEngine.MonoBehaviour
    //

    private void LateUpdate()
    {
        // LateUpdate runs after the Animator, so this rotation sits on top of the animated pose:
        // the rotation from the plant's forward to _NeckDirVector is prepended to the neck's
        // animated world rotation (parent rotation times local rotation).
        if( _RatotationNeck )
        {
            Quaternion neckParentRotation =
                Quaternion.identity;
            neckParentRotation.SetFromToRotation(
                Owner.CacheTrans.forward,
                _NeckDirVector
            );
            Owner.Neck.rotation = neckParentRotation * Owner.Neck.parent.rotation * Owner.Neck.localRotation;
        }

        if ( !_isPlayingEatingMotion )
        {
            return;
        }

        // t runs from 0 to 1 over CAPTURE_ANIMATION_TIME.
        float t = _eatingMotionTime;

        // The first factor reduces to (1-t)^3; times sin(πt), it peaks near t ≈ 0.218 at about
        // 0.3025, and 3.3057525 lifts that peak to about 1, so xScaleT goes 0, then about 1, then
        // 0.
        float xScaleT = ( 1.0f - ( 1.0f - Mathf.Pow( 1.0f - t, 3f ) ) ) * ( Mathf.Sin( Mathf.PI * t ) ) * 3.3057525f;

        // Ramps from 0 to 1 over t in [0, 0.25] (0.09 / 0.36 = 0.25), holds at 1 until 0.75, then
        // falls back to 0 at t = 1; for example, t = 0.1 and t = 0.9 both give 0.4.
        float positionBlendingT;
        if ( t <= 0.09f / 0.36f )
        {
            positionBlendingT = t / ( 0.09f / 0.36f );
        }
        else if ( t <= 0.75f )
        {
            positionBlendingT = 1f;
        }
        else
        {
            positionBlendingT = ( 1f - t ) / ( ( 1.0f - 0.75f ) );
        }

        Vector3 vecToTarget = ( _eatingTarget.CacheTrans.position - Owner.CacheTrans.position );
        float BASE_ARM_SCALE = 1.0f / 0.7f;
        float MAX_VINE_DISTANCE = MAX_VINE_RANGE;

        // Distance is clamped to [1/0.7 ≈ 1.43, 7]. A target 5 units away at the peak gives
        // armLength ≈ 5 and an x-scale of 3.5. At xScaleT = 0, armLength is 1.43, and 0.7 times
        // that is scale 1.
        float dist = Mathf.Clamp( vecToTarget.magnitude, BASE_ARM_SCALE, MAX_VINE_DISTANCE );

        float armLength = BASE_ARM_SCALE + ( dist - BASE_ARM_SCALE ) * xScaleT;

        float actualArmLength = armLength * 0.7f;

        // Lerp and Slerp start from the current pose by positionBlendingT, so near the start and
        // end the arms only partly reach the stretched pose, and at t = 1 they stay where they
        // are.
        Owner.LeftArm.localScale = Vector3.Lerp( Owner.LeftArm.localScale, new Vector3( actualArmLength, 1f, 1f ), positionBlendingT );
        Owner.LeftArm.localRotation = Quaternion.Slerp( Owner.LeftArm.localRotation, Quaternion.Euler( 0, -90, -5 ), positionBlendingT );
        Owner.RightArm.localScale = Vector3.Lerp( Owner.RightArm.localScale, new Vector3( actualArmLength, 1f, 1f ), positionBlendingT );
        Owner.RightArm.localRotation = Quaternion.Slerp( Owner.RightArm.localRotation, Quaternion.Euler( 0, 90, -5 ), positionBlendingT );
        
        // This is the t where xScaleT peaks, i.e. full reach; from then on a hit target rides the
        // arm tip back as armLength shrinks.
        const float TIME_FOR_HITTING_VINE_TIP_TO_TARGET = 0.218344f;
        if ( _isVineHitTarget && t >= TIME_FOR_HITTING_VINE_TIP_TO_TARGET )
        {
            _eatingTarget.CacheTrans.position = Owner.CacheTrans.position + vecToTarget.normalized * armLength;
        }

        // Once the time reaches CAPTURE_ANIMATION_TIME (1), the motion stops and the target
        // reference is dropped, so LateUpdate no longer moves it.
        _eatingMotionTime += Time.deltaTime / CAPTURE_ANIMATION_TIME;
        if ( _eatingMotionTime >= CAPTURE_ANIMATION_TIME )
        {
            _eatingTarget = null;
            _isVineHitTarget = false;
            _isPlayingEatingMotion = false;
        }
    }
}
