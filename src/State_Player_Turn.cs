/*
 * Rotates the owner from its facing at entry toward the move direction taken at entry, then
 * switches to NextStateNumber.
 */
using UnityEngine;

/// <summary>
/// キャラクターを回転するステート
/// </summary>
public class State_Player_Turn : State<CharacterBase> {

	float m_Timer;
	[SerializeField]
	float m_Speed = 105.0f;
	Logic_Character_State.STATE m_NextStateNumber;

	public Logic_Character_State.STATE NextStateNumber {
		get { return m_NextStateNumber; }
		set { m_NextStateNumber = value; }
	}

	Quaternion m_StartQuat = Quaternion.identity;
	Quaternion m_TargetQuat = Quaternion.identity;

	/// <summary>
	/// 開始
	/// </summary>
	public override void OnEnter() {

		m_Timer = 0.0f;

		m_TargetQuat = Quaternion.LookRotation(Owner.Move.MoveDir);
		m_StartQuat = Owner.CacheTrans.rotation;

	}

	private void Update() {
		// m_Timer is the slerp fraction and grows by m_Speed per second; at the default 105, a
		// 1/60 s frame adds 1.75, which clamps to 1 on the first frame.
		m_Timer += m_Speed * Time.deltaTime;

		// Clamped so the slerp below lands exactly on the target in the frame the state change is
		// requested.
		if (m_Timer >= 1.0f) {
			m_Timer = 1.0f;
			Owner.State.Change(NextStateNumber);
		}

		Owner.CacheTrans.rotation = Quaternion.Slerp(m_StartQuat, m_TargetQuat, m_Timer);
	}

	public override void OnExit() {
	}

}
