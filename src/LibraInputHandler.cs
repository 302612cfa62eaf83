/*
 * Opens the Libra menu for an enemy after the player holds one touch on it long enough. Each
 * physics step it checks that no drag, input lock, GUI hit or open menu is in the way, then
 * raycasts the first touch against the character layer. It adds up time while the same enemy stays
 * under the finger, and resets when the touch ends, moves off or hits something else.
 */
using UnityEngine;

public class LibraInputHandler : Singleton<LibraInputHandler>
{
  private Menu_Libra _libra;
  private Menu_Libra libra
  {
    get
    {
      if (_libra == null)
        _libra = GUIManager.GetMenu<Menu_Libra>();
      return _libra;
    }
  }

  private Camera _myCamera;
  private Camera myCamera
  {
    get
    {
      if (_myCamera == null)
        _myCamera = Singleton<BattleManager>.I.BattleCamera.camera;
      return _myCamera;
    }
  }

  private CharacterBase touchBeginChara;
  private float time;
  /// <summary>
  /// Seconds of continuous hold; with a 0.02 s physics step, 32 steps reach it.
  /// </summary>
  private float threadsholdTime = 0.64f; // libra出現条件にかかる時間

  public bool IsLockLibra { get; private set; }

  protected override void Initialize()
  {
  }

  private void FixedUpdate()
  {
    // Outside the user's turn with the menu open, the hold is reset and no check runs.
    if (!Singleton<BattleManager>.I.IsUserTurn && libra.GetState() != EX2D_GUIController.State.Closed)
    {
      ResetTimer();
      return;
    }

    if (!IsLockLibra && !Singleton<InputManager>.I.InputLock.IsLocked)
    {
      CheckRaycastTouch();
    }
  }

  /// <summary>
  /// タッチ判定チェック
  /// </summary>
  private void CheckRaycastTouch()
  {
    if (Singleton<InputManager>.I.IsHorizontalDrag || Singleton<InputManager>.I.IsVerticalDrag)
    {
      // ドラッグ中
      return;
    }

    if (Singleton<BattleManager>.I.IsPlayerProceeding) { return; }

    // Libra が開いている場合
    if (libra.GetState() != EX2D_GUIController.State.Closed)
    {
      return;
    }

    // タッチされていない場合
    if (Input.touchCount == 0)
    {
      return;
    }

    // 押され終わった場合、カウントをリセットする
    if (Input.touches[0].phase == TouchPhase.Canceled || Input.touches[0].phase == TouchPhase.Ended)
    {
      ResetTimer();
      return;
    }

    // Any collider hit by the GUI camera ray counts as GUI, so touches on interface elements never
    // start a hold.
    if (IsHitGUI(Input.touches[0].position))
    {
      ResetTimer();
      return;
    }

    // キャラレイヤーのみ
    int mask = 1 << 22;

    var touch = Input.touches[0];
    var ray = myCamera.ScreenPointToRay((Vector3)touch.position);
    RaycastHit hit;

    // Libra を表示するためのタッチ処理
    if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, mask))
    {
      // コライダーの親情報(キャラ情報が取れることを前提)を獲得
      var avatar_battle = hit.collider.transform.root.GetComponent<CharacterBase>();

      // Libra発動条件チェック
      if (touchBeginChara == null && avatar_battle != null && avatar_battle.PlayerType == PLAYER_TYPE.ENEMY)
      {
        // The first step on an enemy only records it; counting starts on the next step.
        ResetTimer();
        touchBeginChara = avatar_battle;
      }
      else if (touchBeginChara == avatar_battle && avatar_battle != null)
      {
        // 既にタッチしていた対象が、発動対象と同じ場合はカウントを進める
        CountUp();

        // Libra出現条件を満たした場合 表示する
        if (time >= threadsholdTime)
        {
          // Resets after showing, so a continued hold must start over.
          libra.Show(touchBeginChara);
          ResetTimer();
        }
      }
      else
      {
        ResetTimer();
      }
    }
    else
    {
      ResetTimer();
    }
  }

  private bool IsHitGUI(Vector2 inputPos)
  {
    // GUI表示物に触れている場合
    var soundRay = Singleton<GUIManager>.I.GUICamera.ScreenPointToRay(inputPos);
    RaycastHit soundHit;
    if (Physics.Raycast(soundRay.origin, soundRay.direction, out soundHit, Mathf.Infinity))
    {
      if (soundHit.collider != null)
      {
        // GUIタップ時はカウントはしない
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// タイマーのリセット処理
  /// </summary>
  private void ResetTimer()
  {
    touchBeginChara = null;
    time = 0f;
  }

  /// <summary>
  /// タイマーカウントアップ
  /// </summary>
  private void CountUp()
  {
    // Called from FixedUpdate, where Time.deltaTime is the fixed step.
    time += Time.deltaTime;
  }
}
