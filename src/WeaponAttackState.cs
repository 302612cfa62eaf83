/*
 * Drives a character's slingshot-style dash attack as a state: entering waits one physics step,
 * then launches the owner at a speed and distance scaled by sling power and move buff, and Update
 * advances the move until it ends. Collisions against the movement direction stop the dash and,
 * outside receiver network mode, queue synced operations for an ally combo link, a rebound off
 * reflectors or walls, or an attack on an opponent. Rebounds, tween-driven knockbacks and the
 * combo-link coroutine each restart or pause the same move through _updateMove, which Update reads
 * every frame. Subclasses customise the attack, running hooks and effects through the virtual
 * methods.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public abstract class WeaponAttackState : State<CharacterBase>, ICollisionDetectorObserver, IComponentInterface
{
    /// <summary>
    /// Tween name used both to start the knockback tween and to stop it by name in
    /// AbortKnockBackRebound.
    /// </summary>
    private const string KNOCK_BACK_REBOUND_TWEEN_NAME = "knock_back_rebound";
    /// <summary>
    /// When set, the owner's collider is disabled for the whole state and Update lets the dash
    /// continue while overlapping other stage objects.
    /// </summary>
    protected bool IsChargeMode = false;

    /// <summary>
    /// True while Update should advance Owner.Move; cleared by Stop, knockbacks and combo links,
    /// set by Launch and StartRunningRebound.
    /// </summary>
    private bool _updateMove = false;
    /// <summary>
    /// Counts running rebounds since OnEnter; each rebound shrinks speed and distance by a further
    /// factor of 0.9.
    /// </summary>
    private int _runningReboundCount;
    private CharacterCollisionInfo _savedInfo;
    /// <summary>
    /// Multiplier on rebound speed and distance used only when the owner bounces off an ally.
    /// </summary>
    public float AllyReboundBonus = 1.0f;

    protected float RunningInitialSpeed = 29f;
    protected float RunningMaxDistance = 24f;
    protected float RunningReboundSpeed = 14f;
    protected float RunningReboundDistance = 14f;

    private static Logger _logger = Logging.GetLogger("root.weapon-attack");

    /// <summary>
    /// Only the x components are used: the knockback velocity factor follows this path from 1 down
    /// to 0.35 over the tween.
    /// </summary>
    private static readonly Vector3[] KNOCK_BACK_REBOUND_PATH = new Vector3[]
    {
        new Vector3(1f, 0f, 0f), new Vector3(0.65f, 0f, 0f), new Vector3(0.5f,0f,0f), new Vector3(0.35f,0f,0f)
    };

    /// <summary>
    /// These component properties query the owner's component cache on every access rather than
    /// storing the result.
    /// </summary>
    protected WeaponSettings WeaponSettings
    {
        get { return Owner.ComponentCache.GetComponent<WeaponSettings>(true); }
    }

    protected Sling Sling
    {
        get { return Owner.ComponentCache.GetComponent<Sling>(true); }
    }

    protected ComboCounter ComboCounter
    {
        get { return Owner.ComponentCache.GetComponent<ComboCounter>(false); }
    }

    protected WeaponAttackEffectPlayer EffectPlayer
    {
        get { return Owner.ComponentCache.GetComponent<WeaponAttackEffectPlayer>(false); }
    }

    /// <summary>
    /// Converts a percent buff into a multiplier, e.g. a MOVE buff of 20 gives (100 + 20) / 100 =
    /// 1.2; no buff gives 1.0.
    /// </summary>
    private float MoveBuff
    {
        get { return (100.0f + this.Owner.Buff.GetBuffValue(BUFF_TYPE.MOVE)) / 100f; }
    }

    public override void OnEnter()
    {
        if (IsChargeMode)
        {
            Owner.CacheCollider.enabled = false;
        }

        _runningReboundCount = 0;
        // Collisions stay ignored until Launch runs after the next fixed update, so stale contacts
        // from before the dash are not reported.
        Owner.CollisionDetector.SetIgnoreCollisionDetection(true);
        Owner.CollisionDetector.ClearCache();
        this.InvokeAfterCoroutine(Launch, new WaitForFixedUpdate());

        if (Owner.CameraController)
        {
            Owner.CameraController.StartDolly();
        }
    }

    /// <summary>
    /// Undoes OnEnter and also ends any run, knockback tween and Update-driven movement, leaving
    /// the rigidbody stopped and frozen.
    /// </summary>
    public override void OnExit()
    {
        if (IsChargeMode)
        {
            Owner.CacheCollider.enabled = true;
        }

        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), false);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), false);
        EndRunEffects();

        Owner.StopRigidbody();
        Owner.FreezeRigidbody();
        AbortKnockBackRebound();
        this._updateMove = false;

        if (Owner.CameraController)
        {
            Owner.CameraController.StopDolly();
        }
    }

    /// <summary>
    /// Same movement teardown as OnExit but without restoring the collider, animator flags or
    /// camera, so the state can keep running and start a rebound or attack.
    /// </summary>
    public void Stop()
    {
        EndRunEffects();

        Owner.StopRigidbody();
        Owner.FreezeRigidbody();
        AbortKnockBackRebound();
        this._updateMove = false;
    }

    void OnDrawGizmos()
    {
        if (_savedInfo == null)
        {
            return;
        }

        foreach (var contact in _savedInfo.Contacts)
        {
            Gizmos.DrawSphere(contact.point, 0.1f);
        }
    }

    /// <summary>
    /// Sphere-casts from the move's starting position along MoveDir against stage-object and wall
    /// layers, keeps only hits on the given object and takes the nearest one.
    /// </summary>
    private bool TryFixCollisionPoint(GameObject go, out Vector3 position, out Vector3 normal)
    {
        var sphere = Owner.GetSphere();
        sphere.center = Owner.Move.InitialPosition;
        Vector3 dir = Owner.Move.MoveDir;

        // Shift binds tighter than |, so the mask has both layer bits set.
        int layer_mask = 1 << Layers.GetLayer("StageObject") | 1 << Layers.GetLayer("Wall");
        var result = StageObjectUtils.CastToGameObjects(sphere, dir.normalized, float.PositiveInfinity, layer_mask)
            .Where(x => x.collider.gameObject == go)
            .OrderBy(x => x.distance);

        if (result.Count() > 0)
        {
            var first = result.First();
            // The corrected position lies on the move's line at the cast distance, e.g. start
            // (0,0,0), direction (0,0,2) and distance 3 give (0,0,3).
            position = Owner.Move.InitialPosition + dir.normalized * first.distance;
            normal = first.normal;

            return true;
        }
        else
        {
            position = Vector3.zero;
            normal = Vector3.zero;
            return false;
        }
    }

    public void OnCollisionDetected(CollisionDetector detector, CharacterCollisionInfo info)
    {
        _logger.LogDebug("The character `{0}' detects a collision.", Owner);

        //　相手の位置に補正

        ContactPoint cp = info.Contacts.First();

        // The normal is flattened to the horizontal plane so slopes do not tilt the reflection.
        Vector3 hitNormal = Vector3Utils.ProjectOnPlane(cp.normal, Vector3.up);

        // A normal not opposing the move direction means the character is sliding past or moving
        // away, so the contact is ignored.
        if (Vector3.Dot(hitNormal, Owner.Move.MoveDir) >= 0f)
        {
            return;
        }

        // Movement stops and the position is corrected on every peer, but only non-receivers go on
        // to issue the follow-up operations.
        Stop();

        Vector3 fixed_pos, fixed_normal;
        if (TryFixCollisionPoint(info.HitGameObject, out fixed_pos, out fixed_normal))
        {
            Owner.CacheTrans.position = fixed_pos;
            hitNormal = Vector3Utils.ProjectOnPlane(fixed_normal, Vector3.up);
        }

        if (Singleton<CoopManager>.I.CurrentNetworkMode == COOP_NETWORK_MODE.RECEIVER)
        {
            return;
        }

        if (info.HitStageObject)
        {
            // Same PlayerType counts as an ally; the character bounces off it, linking the combo
            // when the ally has an active combo.
            if (info.HitStageObject.PlayerType == Owner.PlayerType) // Ally
            {
                _logger.LogDebug("The character `{0}' collided with the ally `{1}'.", Owner, info.HitStageObject);

                // Each branch sends a transform sync together with its action so peers apply the
                // corrected position before the new motion.
                SyncTransformOperation syncOp = new SyncTransformOperation(Owner.CacheTrans);
                var allyComboCounter = info.HitStageObject.GetComponent<ComboCounter>();
                if (allyComboCounter != null && allyComboCounter.ComboCount > 0)
                {
                    var op = new PlayerStartComboLinkOperation()
                    {
                        NewDirection = Vector3.Reflect(Owner.Move.MoveDir, hitNormal),
                        NewSpeed = RunningReboundSpeed * AllyReboundBonus,
                        Distance = RunningReboundDistance * AllyReboundBonus,
                        HitCharaId = info.HitStageObject.Id
                    };
                    Owner.Operator.ExecuteOperations(syncOp, op);
                }
                else
                {
                    var op = new PlayerStartRunningReboundOperation()
                    {
                        NewDirection = Vector3.Reflect(Owner.Move.MoveDir, hitNormal),
                        NewSpeed = RunningReboundSpeed * AllyReboundBonus,
                        Distance = RunningReboundDistance * AllyReboundBonus
                    };
                    Owner.Operator.ExecuteOperations(syncOp, op);
                }
            }
            else if (info.HitStageObject.GetComponent<Reflector>())
            {
                _logger.LogDebug("The character `{0}' collided with the opponent `{1}' as reflector.", Owner, info.HitStageObject);

                SyncTransformOperation syncOp = new SyncTransformOperation(Owner.CacheTrans);
                var op = new PlayerStartRunningReboundOperation()
                {
                    NewDirection = Vector3.Reflect(Owner.Move.MoveDir, hitNormal),
                    NewSpeed = RunningReboundSpeed,
                    Distance = RunningReboundDistance
                };
                Owner.Operator.ExecuteOperations(syncOp, op);

                if (EffectPlayer)
                {
                    EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.WallRebound, cp.point);
                }
            }
            else
            {
                _logger.LogDebug("The character `{0}' collided with the opponent `{1}'.", Owner, info.HitStageObject);

                // Collisions stay off until the attack's completion handler in StartAttack turns
                // them back on.
                Owner.CollisionDetector.SetIgnoreCollisionDetection(true);

                SyncTransformOperation syncOp = new SyncTransformOperation(Owner.CacheTrans);
                PlayerStopOperation op1 = new PlayerStopOperation();
                PlayerStartAttackOperation op2 = new PlayerStartAttackOperation()
                {
                    HitNormal = hitNormal,
                    MainTarget = info.HitStageObject
                };
                Owner.Operator.ExecuteOperations(syncOp, op1, op2);
            }
        }
        else
        {
            _logger.LogDebug("The character `{0}' collided with the wall `{1}'.", Owner, info.HitGameObject);
            SyncTransformOperation syncOp = new SyncTransformOperation(Owner.CacheTrans);
            var op = new PlayerStartRunningReboundOperation()
            {
                NewDirection = Vector3.Reflect(Owner.Move.MoveDir, hitNormal),
                NewSpeed = RunningReboundSpeed,
                Distance = RunningReboundDistance
            };
            Owner.Operator.ExecuteOperations(syncOp, op);

            if (EffectPlayer)
            {
                EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.WallRebound, cp.point);
            }

            OnHitWall();
        }
    }

    protected virtual void OnHitWall()
    {
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Player_Rebound);
    }

    /// <summary>
    /// Also counts one combo link in the battle achievement parameters on every call, whatever the
    /// inherited amount.
    /// </summary>
    public void InheritComboCountFrom(ComboCounter otherComboCounter)
    {
        Singleton<BattleManager>.I.achievementParams.CurrentComboLinkNum++;

        int prevCount = ComboCounter.ComboCount;
        ComboCounter.InheritComboCount(otherComboCounter);
        int newCount = ComboCounter.ComboCount;

        _logger.LogDebug("The character `{0}' inherits the combo count from the character `{1}' and its combo count is increased from {2} to {3}.", Owner, otherComboCounter.name, prevCount, newCount);
    }

    /// <summary>
    /// Guard makes a second call while already moving do nothing.
    /// </summary>
    public void Launch()
    {
        if (_updateMove)
        {
            return;
        }

        Owner.CollisionDetector.ClearCache();
        Owner.CollisionDetector.SetIgnoreCollisionDetection(false);

        if (EffectPlayer)
        {
            EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.Dash, Owner.CacheTrans.position);
        }

        BeginRunEffects();

        // Sling power is clamped to 0..1, e.g. power 0.5 with no buff gives speed 29 * 0.5 = 14.5
        // and distance 24 * 0.5 = 12.
        float rate = Mathf.Clamp01(Sling.Power);
        float speed = RunningInitialSpeed * rate * MoveBuff;
        float distance = RunningMaxDistance * rate * MoveBuff;

        Owner.Move.StartMove(speed, distance);
        Owner.UnfreezeRigidbody();
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("IsMoving"), true);

        _updateMove = true;
    }

    public void StartAttack(StageObjectBase mainTarget, Vector3 hitNormal)
    {
        Stop();
        // Subclasses decide when the completion handler runs; collision detection stays disabled
        // until then.
        Attack(mainTarget, hitNormal, () =>
        {
            Owner.CollisionDetector.SetIgnoreCollisionDetection(false);
        });
    }

    public void StartRunningRebound(Vector3 newDirection, float newSpeed, float distance)
    {
        // Buff applies first, then decay: with no buff and speed 14, the first rebound keeps 14,
        // the second 12.6 and the third about 11.3.
        newSpeed *= MoveBuff;
        distance *= MoveBuff;

        ++_runningReboundCount;
        float rate = Mathf.Pow(0.9f, _runningReboundCount - 1);

        newSpeed *= rate;
        distance *= rate;

        _logger.LogDebug("Running rebound count: {0}, x{1}", _runningReboundCount, rate);

        // Cancels any knockback tween so it cannot keep overwriting the rigidbody velocity during
        // the rebound.
        AbortKnockBackRebound();

        Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("ReboundType"), 0);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Rebound"), true);
        BeginRunEffects();

        Owner.CacheTrans.rotation = Quaternion.LookRotation(newDirection);
        Owner.Move.MoveDir = newDirection;
        Owner.Move.StartMove(newSpeed, distance);
        Owner.UnfreezeRigidbody();

        _updateMove = true;
    }

    /*
     * 新ノックバックの処理
     */

    public void StartKnockBackRebound(Vector3 newDirection, float newSpeed, float duration, bool reboundsBackward)
    {
        newSpeed *= MoveBuff;
        // The buff multiplier also lengthens the duration, not a distance.
        duration *= MoveBuff;

        // Update must not drive Owner.Move here; the tween below sets the velocity directly
        // instead.
        _updateMove = false;

        // Stopping any earlier tween of the same name lets a new knockback replace one already
        // running.
        AbortKnockBackRebound();

        Owner.CacheAnimator.SetInteger(AnimatorHashes.GetHash("ReboundType"), reboundsBackward ? -1 : 1);
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Rebound"), true);
        BeginRunEffects();

        // A backward rebound faces the character opposite to its travel direction while still
        // moving along newDirection.
        Owner.CacheTrans.rotation = Quaternion.LookRotation(newDirection * (reboundsBackward ? -1.0f : 1.0f));
        Owner.Move.MoveDir = newDirection;

        Owner.UnfreezeRigidbody();
        Owner.Move.StoreMove();

        Hashtable args = new Hashtable();
        args["name"] = KNOCK_BACK_REBOUND_TWEEN_NAME;
        args["from"] = 0.0f;
        args["to"] = 1.0f;
        args["time"] = duration;
        args["onupdate"] = (Action<float>)((float t) =>
        {
            // Velocity is recomputed each tween update from the path's x value, so speed eases
            // from full down to 0.35 of newSpeed.
            Owner.CacheRigidbody.velocity = newDirection * newSpeed * iTween.PointOnPath(KNOCK_BACK_REBOUND_PATH, t).x;
        });
        // Ending the tween naturally finishes the attack; AbortKnockBackRebound stops it without
        // reaching this handler.
        args["oncomplete"] = (Action)(() =>
        {
            Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Rebound"), false);
            FinishAttack();
        });

        iTween.ValueTo(Owner.gameObject, args);
    }

    public void AbortKnockBackRebound()
    {
        Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("Rebound"), false);
        iTween.StopByName(Owner.gameObject, KNOCK_BACK_REBOUND_TWEEN_NAME);
    }

    /// <summary>
    /// Both operations go through the operator together so the state change and turn end are issued
    /// as one batch.
    /// </summary>
    public void FinishAttack()
    {
        CharacterStateOperation op1 = new CharacterStateOperation();
        FinishTurnOperation op2 = new FinishTurnOperation();
        Owner.Operator.ExecuteOperations(op1, op2);
    }

    public void StartComboLink(Vector3 newDirection, float newSpeed, float distance, int hit_chara_id)
    {
        StartCoroutine(ComboLinkImpl(newDirection, newSpeed, distance, hit_chara_id));
    }

    IEnumerator ComboLinkImpl(Vector3 newDirection, float newSpeed, float distance, int hit_chara_id)
    {
        // Collisions, movement and every animator are paused for the link sequence and restored
        // after the zoom hold.
        Owner.CollisionDetector.SetIgnoreCollisionDetection(true);

        // コンボ継承
        bool prevUpdateMove = _updateMove;
        _updateMove = false;
        Owner.StopRigidbody();
        Owner.FreezeRigidbody();
        StageObjectManager.I.DisableAllAnimators();
        var hit_chara = StageObjectManager.I.GetCharacter(hit_chara_id);
        var allyComboCounter = hit_chara.GetComponent<ComboCounter>();
        if (this.ComboCounter && allyComboCounter)
        {
            InheritComboCountFrom(allyComboCounter);
        }

        Player player = Owner as Player;
        if (player)
        {
            player.Sound.PlayComboLinkVoice();
        }

        // Camera
        var battle_camera = Singleton<BattleManager>.I.BattleCamera;
        var chaseCameraController = battle_camera.GetComponent<ChaseCameraController>();
        float org_distance = battle_camera.Distance;
        float timer = 0.0f;

        // カメラズームイン演出
        if (this.EffectPlayer)
        {
            this.EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.ComboLink_Hand, Vector3.zero);
            this.EffectPlayer.PlayEffectOneShot(WeaponAttackEffectID.ComboLink_Floor, Vector3.zero);
        }
        // Zooms in by up to 6 units over 0.15 s; Lerp clamps its factor, so the final frame lands
        // exactly on 6.
        while (timer <= 0.15f)
        {
            timer += Time.deltaTime;
            float diff = Mathf.Lerp(0, 6.0f, timer / 0.15f);
            chaseCameraController.Distance = org_distance - diff;
            yield return null;
        }

        yield return new WaitForSeconds(0.45f);

        // Clearing the override lets the chase camera resume its own distance.
        chaseCameraController.Distance = null;
        StageObjectManager.I.EnableAllAnimators();

        Owner.CollisionDetector.ClearCache();
        Owner.CollisionDetector.SetIgnoreCollisionDetection(false);

        // The saved flag is restored before the rebound check; StartRunningRebound sets it true
        // again when a rush follows.
        _updateMove = prevUpdateMove;

        // ラッシュ開始す
        if (newSpeed > 0.0f && distance > 0.0f)
        {
            Owner.UnfreezeRigidbody();
            StartRunningRebound(newDirection, newSpeed, distance);
        }

        // 引き目重
        timer = 0.0f;
        // Eases the camera from its current distance back to the one saved before the link over
        // 0.3 s.
        float zoom_distance = battle_camera.Distance;
        float zoom_out_speed = 0.3f;
        while (timer <= zoom_out_speed)
        {
            timer += Time.deltaTime;
            float normal_distance = Mathf.Lerp(zoom_distance, org_distance, (timer) / zoom_out_speed);
            battle_camera.Distance = normal_distance;
            yield return null;
        }
    }

    /// <summary>
    /// While moving, runs the per-frame hook and advances the move; a false result from UpdateMove
    /// ends the run unless charge mode is overlapping another stage object.
    /// </summary>
    protected virtual void Update()
    {
        if (_updateMove)
        {
            OnRunningUpdate();

            bool finishedMove = Owner.Move.UpdateMove();
            if (!finishedMove)
            {
                if (IsChargeMode && StageObjectUtils.StageObjectsIntersectsWith(Owner.GetSphere()).Any(stageObj => stageObj != Owner))
                {
                    // Forcing speed to 10 and adding one unit of distance each such frame keeps a
                    // charging character moving until it clears the overlap.
                    Owner.Move.CurrentSpeed = 10.0f;
                    ++Owner.Move.TargetDistance;
                }
                else
                {
                    _updateMove = false;
                    OnRunningStop();
                }
            }
        }
    }

    /// <summary>
    /// The base attack does nothing and completes immediately, which re-enables collision detection
    /// at once.
    /// </summary>
    protected virtual void Attack(StageObjectBase mainTarget, Vector3 hitNormal, Action completionHandler)
    {
        completionHandler();
    }

    protected virtual void OnRunningUpdate()
    {

    }

    /// <summary>
    /// By default the end of a run finishes the attack and the turn.
    /// </summary>
    protected virtual void OnRunningStop()
    {
        FinishAttack();
    }

    protected virtual void BeginRunEffects()
    {
        if (EffectPlayer)
        {
            EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.RunningTrail).Begin();
            EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.RunningDust).Begin();
        }
    }

    protected virtual void EndRunEffects()
    {
        if (EffectPlayer)
        {
            EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.RunningTrail).End();
            EffectPlayer.GetLoopedEffect(WeaponAttackEffectID.RunningDust).End();
        }
    }

    /// <summary>
    /// Plays the attack voice only when the owner is a Player; other characters stay silent.
    /// </summary>
    protected void PlayAttackVoice()
    {
        Player player = Owner as Player;
        if (player)
        {
            player.Sound.PlayAttackVoice();
        }
    }
}
