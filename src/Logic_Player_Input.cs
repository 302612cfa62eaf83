/*
 * Turns a touch, or the left mouse button in the editor, into sling-rubber operations for the
 * owning player. Each frame, Update checks the input lock, co-op control rights, the battle state
 * and whether a rubber-pulling state component is enabled. It then either runs UpdateInput or
 * cancels a pull in progress. UpdateInput projects the screen point onto the Floor layer and
 * starts a drag when a new touch lands near the character. While dragging it sends PULL and UPDATE
 * operations, and on lift it sends RELEASE or CANCEL. The handler registered in Init records
 * whether the operator's latest executed batch held an UPDATE, and that flag gates both PULL and
 * RELEASE.
 */
using UnityEngine;

using System.Linq;

  //--------------------------------------------------
  // ロジッククラス, プレイヤーの実装部
  // 入力処理
  //--------------------------------------------------

/// <summary>
/// プレイヤー（入力処理）のロジッククラス
/// </summary>
public class Logic_Player_Input : Logic_Character_Base
{
  /// <summary>
  /// 移動力の限界値
  /// </summary>
  const float INPUT_POWER_MAX = 2.5f;

  /// <summary>
  /// キャラクターの半径からの入力受付オフセット
  /// </summary>
  const float INPUT_RADIUS_OFFSET = 0.85f;

  /// <summary>
  /// 所有者
  /// </summary>
  new public Player Owner { get { return (Player)base.Owner; } }

  /// <summary>
  /// ゴムの引っ張りを行っているか
  /// 操作が無効になるとfalseになる
  /// </summary>
  public bool IsPulling { get { return _isPulling; } }

  /// <summary>
  /// 入力をクリアします。
  /// </summary>
  public void ClearInput()
  {
    // Only the drag flag is cleared. The drag start and previous touch position are kept, so a
    // touch still held next frame cannot start a new drag.
    this._isPulling = false;
  }

  //--------------------------------------------------
  //   プレイヤーの入力
  //--------------------------------------------------

  /// <summary>
  /// プレイヤーの初期化を行う
  /// </summary>
  public override void Init(CharacterParameter parameter)
  {
    // The flag is overwritten by each batch reported through OperationsExecuted, so it reflects
    // only the most recent one.
    Owner.Operator.OperationsExecuted += (sender, e) => {
      var updateRubberStateOpsInThisFrame = e.Operations.Select(op => new { op = op, rubberStateOperation = op as PlayerRubberStateOperation })
        .Where(a => a.rubberStateOperation != null)
        .Where(a => a.rubberStateOperation.RubberState == RUBBER_STATE.UPDATE)
        .Select(a => a.op);

      _updatedLastFrame = updateRubberStateOpsInThisFrame.Any();
    };
  }

  /// <summary>
  /// 入力処理を更新する
  /// </summary>
  private void Update()
  {
    // 操作ロック中は無処理
    if (Singleton<InputManager>.I.InputLock.IsLocked) return;

    // 協力プレイ中
    if (Singleton<CoopManager>.I.IsCoop)
    {
      // While the all-sling skill is active, only a player the co-op manager marks controllable
      // reads input, and nothing is cancelled for the others.
      if (AllSlingSkillHelper.IsAllSlingSkillActive(Owner))
      {
        // 次に貼り付く対象のプレイヤーは移動を操作可能にする
        if (Singleton<CoopManager>.I.IsControllablePlayer(Owner.Id))
        {
          UpdateInput();
        }
      }
      else
      {
        if (this.Owner == Singleton<BattleManager>.I.CurrentPlayer
          && Singleton<CoopManager>.I.IsControllablePlayer(Singleton<BattleManager>.I.CurrentPlayerId)
          && Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN)
        {
          // Input is read only while an enabled State_Player_RubberPulling component exists on the
          // owner; returning early skips the cancel below.
          if (Owner.ComponentCache.GetComponents<State_Player_RubberPulling>().Any(s => s.enabled))
          {
            UpdateInput();
            return;
          }
        }
        // Reached whenever a condition above fails. CancelRubberPulling sends nothing unless the
        // rubber is in PULL or UPDATE, so repeated calls issue no extra operations.
        this.CancelRubberPulling();
      }
    }
    else
    {
      if (this.Owner == Singleton<BattleManager>.I.CurrentPlayer
        && Singleton<BattleManager>.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN)
      {
        if (Owner.ComponentCache.GetComponents<State_Player_RubberPulling>().Any(s => s.enabled))
        {
          UpdateInput();
          return;
        }
      }
      this.CancelRubberPulling();
      // The offline branch also drops the drag flag, so an interrupted drag can only restart from
      // a fresh touch near the character.
      this._isPulling = false;
    }
  }

  /// <summary>
  /// タッチが行われた座標のズレを算出する
  /// </summary>
  float? GetTouchPointDifference()
  {
      // Returns the squared movement of the touch or mouse. It returns 0 on an editor frame with
      // no previous position, and null when nothing is pressed.
      if (Application.isEditor)
      {
      // エディタではマウスで入力を受け付けるようにする
      if (Input.GetMouseButton(0))
      {
        if (!this._prevTouchPos.HasValue) return 0;
        return (Input.mousePosition - this._prevTouchPos.Value).sqrMagnitude;
      }
    }
    else
    {
      if (Input.touchCount >= 1)
      {
        // On devices the touch's own per-frame delta is squared; for example, a (3,4) pixel delta
        // gives 25.
        var diff = Input.GetTouch(0).deltaPosition.sqrMagnitude;
        return diff;
      }

      return null;
    }

    return null;
  }

  /// <summary>
  /// タッチが行われた座標を、Floorにレイを飛ばしてWorld座標で返す。
  /// </summary>
  Vector3? GetTouchPositionOnFloor()
  {
      Vector2? touchPosition = null;

      if (Application.isEditor)
      {
      // エディタではマウスで入力を受け付けるようにする
      if (Input.GetMouseButton(0))
      {
        touchPosition = Input.mousePosition;
      }
    }
    else
    {
      if (Input.touchCount >= 1)
      {
        var touch = Input.GetTouch(0);
        touchPosition = touch.position;
      }
    }
    
    // Only a screen point that hits the Floor layer yields a position. A touch over anything else
    // counts as no touch, which UpdateInput reads as a release.
    if (touchPosition.HasValue)
    {
      Ray ray = Singleton<BattleManager>.I.BattleCamera.camera.ScreenPointToRay(touchPosition.Value);
      Vector3? intersecton;

      if (IntersectsWithFloor(ray, out intersecton))
      {
        return intersecton.Value;
      }
    }

    return null;
  }

  /// <summary>
  /// ゴムの引っ張りをキャンセルする
  /// </summary>
  void CancelRubberPulling()
  {
    if (Owner.Sling.RubberState == RUBBER_STATE.PULL
      || Owner.Sling.RubberState == RUBBER_STATE.UPDATE)
    {
      Owner.Operator.ExecuteOperations(new PlayerRubberStateOperation()
      {
        RubberState = RUBBER_STATE.CANCEL,
      });
    }
  }

  /// <summary>
  /// 入力を取得して更新する
  /// </summary>
  void UpdateInput()
  {
    var wTouchPos = GetTouchPositionOnFloor();
    bool isTouching = wTouchPos.HasValue;

    if (isTouching)
    {
        // Distance is measured from the character, not from the drag start, and it drives both the
        // drag start check and the power.
        var direction = wTouchPos.Value - Owner.CacheTrans.position;
        var distance = direction.magnitude;

      if (_isPulling)
      {
        // Power grows linearly with distance and is capped at 1: 1.0 units gives 0.4, 0.5 gives
        // 0.2, and anything beyond 2.5 gives 1.
        float power = Mathf.Clamp01(distance / INPUT_POWER_MAX);

        // At or below 0.3, which is within 0.75 units of the character, the pull is cancelled but
        // _isPulling stays true, so moving out again resumes the drag.
        if (power > 0.3f)
        {
          // The direction points from the touch back toward the drag start, opposite to the
          // finger's motion. For example, dragging from (0,0,0) to (0,0,-2) gives (0,0,1).
          var normalizedPulling = (_dragStartPos.Value - wTouchPos.Value).normalized;

          _lastDirection = normalizedPulling;
          _lastPower = power;

          // PULL is sent only when the latest batch held no UPDATE, as on the first pulling frame
          // or after a cancel. UPDATE follows on every pulling frame.
          if (!this._updatedLastFrame)
          {
            Owner.Operator.ExecuteOperations(new PlayerRubberStateOperation()
            {
              RubberState = RUBBER_STATE.PULL,
              Direction = normalizedPulling,
              Power = power,
            });
          }

          Owner.Operator.ExecuteOperations(new PlayerRubberStateOperation()
          {
          RubberState = RUBBER_STATE.UPDATE,
            Direction = normalizedPulling,
            Power = power,
          });
        }
        else
        {
          // 引っ張りが足りない
          CancelRubberPulling();
        }
      }
      else if (_prevTouchPos == null)
      {
        // 指がキャラクターの半径内でタッチされた
        if (distance <= Owner.Radius + INPUT_RADIUS_OFFSET)
        {
          // A drag starts only on the first frame of a touch that lands within the radius plus
          // 0.85; for example, a radius of 0.5 accepts up to 1.35 units.
          _dragStartPos = wTouchPos.Value;
          _isPulling = true;
        }
      }
    }
    else
    {
      // 指が離された
      if (_isPulling)
      {
                  // Release needs sling power and an UPDATE in the latest batch. It reuses the
                  // cached direction and power, because no touch position exists now.
                  if (Owner.Sling.Power > 0.0f  && this._updatedLastFrame)
        {
          Owner.Operator.ExecuteOperations(new PlayerRubberStateOperation()
          {
            RubberState = RUBBER_STATE.RELEASE,
            Direction = this._lastDirection,
            Power = this._lastPower,
          });
        }
        else
        {
          CancelRubberPulling();
        }

        _dragStartPos = null;
        _isPulling = false;
      }
    }
    
    // Stored every frame, including null, so after a lift the next touch counts as new.
    _prevTouchPos = wTouchPos;
  }

  bool IntersectsWithFloor(Ray ray, out Vector3? intersecton)
  {
      RaycastHit hit;
      // Casts with unlimited length against only the Floor layer and takes the first hit point.
      if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Floor")))
      {
          intersecton = hit.point;
          return true;
      }

      intersecton = null;
      return false;
  }

  Vector3? _dragStartPos = null;    //!< ドラッグ開始位置
  Vector3? _prevTouchPos = null;    //!< 前フレームのタッチ位置
  bool _isPulling = false;
  /// <summary>
  /// Written by the OperationsExecuted handler from Init and read by UpdateInput.
  /// </summary>
  bool _updatedLastFrame = false;
  Vector3 _lastDirection;
  float _lastPower;
}
