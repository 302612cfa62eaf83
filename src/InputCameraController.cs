/*
 * Turns drag gestures into orbit moves of the NewBattleCamera on the same object. It listens only
 * while enabled. Drags are ignored while InputLocker is locked, outside the user's turn, or while
 * any live player's input is pulling.
 */
using UnityEngine;
using System.Linq;

public class InputCameraController : MonoBehaviour
{
	private NewBattleCamera _targetCamera;
	private Locker _inputLocker = new Locker();

	public Locker InputLocker { get { return _inputLocker; } }

	void Awake()
	{
		_targetCamera = GetComponent<NewBattleCamera>();
	}

	void OnEnable()
	{
		Gesture.onDraggingE += OnDragging;
	}

	void OnDisable()
	{
		Gesture.onDraggingE -= OnDragging;
	}

	void OnDragging(DragInfo info)
	{
		if(_inputLocker.IsLocked)
			return;

		// 自ターン中しか処理しない
		if(!Singleton<BattleManager>.I.IsUserTurn)
			return;

		var alivePlayers = StageObjectManager.I.NonReservePlayers.Alive<Player>();
		// The bool cast uses Unity's object truth test, so players with no input component are
		// dropped.
		var aliveInputs = alivePlayers.Select(c => c.ComponentCache.GetComponent<Logic_Player_Input>(enforceExisting:false)).Where(input => (bool)input);
		// ドラッグ中は処理しない
		if(aliveInputs.Any(input => (input.enabled && input.IsPulling)))
			return;

		// しきい値を超えたら縦ドラッグオンリー
		if(info.delta.x != 0 && Mathf.Abs(info.delta.y / info.delta.x) > 1.3f) {
			// When the drag is mostly vertical, the horizontal part is dropped. For example, delta
			// (2,3) gives 1.5 > 1.3, so yaw stays still. A zero x skips the test and avoids
			// dividing by zero.
			info.delta.x = 0;
		}
		
		_targetCamera.Yaw   += 15f * info.delta.x * Time.deltaTime;
		_targetCamera.Pitch += 2.5f * -info.delta.y * Time.deltaTime;
		_targetCamera.Pitch = Mathf.Clamp(_targetCamera.Pitch, _targetCamera.MinPitch, _targetCamera.MaxPitch);

		// 上昇角が角度の最大最小値に近づくに従ってカメラを低くする
		float rate = Mathf.Clamp01((_targetCamera.Pitch - _targetCamera.MinPitch) / (_targetCamera.MaxPitch - _targetCamera.MinPitch));
		// アスペクト比によって補正値を調整する
		float aspectRate = Mathf.Clamp01(_targetCamera.CachedCamera.aspect - 1f);
		// rate runs from 0 at min pitch to 1 at max pitch. At aspect 1.78, aspectRate is 0.78, so
		// max pitch shifts by -0.234. An aspect of 1 or less gives no shift.
		_targetCamera.VerticalShift = -0.3f * rate * aspectRate;
		
		_targetCamera.UpdateTransform();
	}
}
