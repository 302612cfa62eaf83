/*
 * Lowers the dragon from MaxHeight to the ground along a tween curve, fires a shockwave near the
 * ground, then changes to NextState and optionally finishes the turn. Callers must set NextState,
 * and optionally FinishTurn, MaxHeight and FlyingDownSpeed, before entering. OnExit resets all
 * four, so they must be set again for each entry.
 */
using UnityEngine;

public class DragonFlyingDownState : State<CharacterBase>
{
    /// <summary>
    /// Only the x component is used, scaled by MaxHeight. With a MaxHeight of 5, progress 0 gives
    /// height 5 and progress 1 gives height 0, with a steeper fall near the end.
    /// </summary>
    private static readonly Vector3[] _flyingDownTweenPath = new[]
    {
        Vector3.one*1f, Vector3.one*0.9f, Vector3.one*0.5f, Vector3.one*0.25f, Vector3.one*0f,
    };

    public Logic_Character_State.STATE NextState = Logic_Character_State.STATE.NONE;
    public bool FinishTurn = false;
    public float MaxHeight = 5f;
    /// <summary>
    /// Progress gained per second; the default of 0.25 makes the descent last 4 seconds.
    /// </summary>
    public float FlyingDownSpeed = _defaultFlyingDownSpeed;

    private const float _defaultMaxHeight = 5f;
    private const float _defaultFlyingDownSpeed = 0.25f;

    private float _flyingDownProgress;

    public Dragon Owner
    {
        get { return (Dragon) base.Owner; }
    }

    public override void OnEnter()
    {
        _flyingDownProgress = 0f;
        Owner.CameraController.AddTarget(Owner);
        Owner.CameraController.StartDolly();

        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"), true);

        // FlyDown runs each frame until the clamped progress reaches 1.
        this.InvokeWhile(() => _flyingDownProgress < 1, FlyDown);

        // The shockwave fires once the height drops to 1.5 or below, before the descent is
        // complete.
        var waitShockwave = this.WaitUntil(()=>Owner.CacheTrans.position.y <= 1.5f);
        this.InvokeAfterCoroutine(waitShockwave, Shockwave);

        this.InvokeAfterCoroutine(this.WaitUntil(()=>_flyingDownProgress >= 1), Finish);
    }

    public override void OnExit()
    {
        Owner.CameraController.StopDolly();
        NextState = Logic_Character_State.STATE.NONE;
        FinishTurn = false;
        MaxHeight = _defaultMaxHeight;
        FlyingDownSpeed = _defaultFlyingDownSpeed;
    }

    void FlyDown()
    {
        _flyingDownProgress += FlyingDownSpeed * Time.deltaTime;
        _flyingDownProgress = Mathf.Clamp01(_flyingDownProgress);

        Owner.CacheTrans.position = Owner.CacheTrans.position.YReplacedBy(
            iTween.PointOnPath(_flyingDownTweenPath, _flyingDownProgress).x*MaxHeight);
    }

    void Shockwave()
    {
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Fly"), false);
        Owner.Shockwave(true);
    }

    void Finish()
    {
        // If NextState was never set, an error is logged and the state does not change.
        if(NextState == Logic_Character_State.STATE.NONE)
        {
            Debug.LogError("NextState is NONE.", this);
            return;
        }

        if (FinishTurn)
        {
            Owner.Operator.ExecuteOperations(new FinishTurnOperation());
        }

        Owner.State.Change(NextState);
    }
}
