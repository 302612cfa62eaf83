/*
 * Queen-bee attack sub-state run by a per-frame switch in Update: turn the queen toward
 * AttackTarget, fly it out, pause for the hit, fly it back, then return the owner to WAIT and end
 * the turn. Each step starts a coroutine and parks the switch in WAIT. The coroutine or its
 * callback sets the next step when it finishes. MoveDir, written while turning, steers the
 * outbound flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SubState_Bee_NormalAttack : State<CharacterBase>
{
	void Awake()
	{
		Singleton<EffectManager>.I.LoadEffect( HIT_EFFECT_PATH, 1 );
	}
	
	public override void OnEnter()
	{
		Bee owner = Owner as Bee;
		owner.QueenBee.Init( this );
		
		m_SubState = SUB_STATE.START_TURN;
	}
	
	private void Update()
	{
		Bee owner = Owner as Bee;
		
		switch( m_SubState )
		{
		case SUB_STATE.START_TURN:
			
			Vector3 targetVec = owner.AttackTarget.CacheTrans.position - Owner.CacheTrans.position;
			Quaternion targetQua = Quaternion.LookRotation( targetVec );
			owner.QueenBee.MoveDir = targetVec.normalized;
			
			StartCoroutine( AIUtil.RotateToAngle( owner.QueenBee.CacheTrans, owner.QueenBee.CacheTrans.rotation, targetQua, ROT_SPEED, ROT_LERP, () => {
					m_SubState = SUB_STATE.MOVE_TO_TRAGET;
				} ) );
			
			m_SubState = SUB_STATE.WAIT;
			break;
			
		case SUB_STATE.MOVE_TO_TRAGET:
			StartCoroutine( MoveToTarget() );
			
			m_SubState = SUB_STATE.WAIT;
			break;
			
		case SUB_STATE.WAIT_DAMAGE:
			StartCoroutine( WaitMomant( () => {
					m_SubState = SUB_STATE.COME_BACK;
				} ) );
			
			m_SubState = SUB_STATE.WAIT;
			break;
			
		case SUB_STATE.COME_BACK:
			StartCoroutine( CameBackHome() );
			
			m_SubState = SUB_STATE.WAIT;
			break;
			
		case SUB_STATE.FINAL:
			// 動作終了
			Owner.State.Change( Logic_Character_State.STATE.WAIT );
			Owner.Operator.ExecuteOperations( new FinishTurnOperation() );
			
			m_SubState = SUB_STATE.WAIT;
			break;
		}
	}
	
	private IEnumerator MoveToTarget()
	{
		Bee bee = Owner as Bee;
		
		Vector3 targetVec = bee.AttackTarget.CacheTrans.position - Owner.CacheTrans.position;
		// Flight length is the target distance capped at QueenRange. Because MoveDir is unit
		// length, the queen advances QueenSpeed per frame: distance 10, QueenRange 6 and
		// QueenSpeed 0.5 give 12 frames.
		float maxRange = System.Math.Min( targetVec.magnitude, bee.BeeParam.QueenRange );
		
		Vector3 addVec = bee.QueenBee.MoveDir * bee.BeeParam.QueenSpeed;
		float magunitude = addVec.magnitude;
		
		Vector3 targetPos = bee.QueenBee.MoveDir * maxRange + Owner.CacheTrans.position;
		Vector3 orgPos = bee.CacheTrans.position;

		// Unparented so the flight is in world space and is not carried along by the bee;
		// CameBackHome reattaches it.
		bee.QueenBee.CacheTrans.parent = null;
		
		float range = 0f;
		Vector3[] beePath = new Vector3[]{
			new Vector3( 0f, bee.BeeParam.QueenHeight, 0f ),
			Vector3.one
		};
		
		while(range < maxRange)
		{
			range += magunitude;
			if( range >= maxRange )
			{
				range = maxRange;
			}
			// range is clamped so the last frame lands exactly at t = 1. The height follows the
			// two-point path from QueenHeight down to 1.
			float t = range / maxRange;
			
			bee.QueenBee.CacheTrans.position = Vector3.Lerp( orgPos, targetPos, t );
			bee.QueenBee.CacheTrans.SetY( iTween.PointOnPath( beePath, t ).y );
			
			yield return null;
		}
		
		m_SubState = SUB_STATE.WAIT_DAMAGE;
	}

	private IEnumerator WaitMomant( System.Action onComplete )
	{
		yield return new WaitForSeconds( WAIT_TIME_OF_HIT );

		onComplete.Invoke();
	}
	
	private IEnumerator CameBackHome()
	{
		Bee bee = Owner as Bee;
		
		Vector3 targetVec = Owner.CacheTrans.position - bee.QueenBee.CacheTrans.position;
		float maxRange = targetVec.magnitude;
		
		// The step here is the whole distance times QueenSpeed, so the return takes about
		// 1/QueenSpeed frames at any distance: QueenSpeed 0.5 gives 2 frames.
		Vector3 addVec = targetVec * bee.BeeParam.QueenSpeed * -1;
		float magunitude = addVec.magnitude;
		
		Vector3 targetPos = bee.CacheTrans.position;
		Vector3 orgPos = bee.QueenBee.CacheTrans.position;
		
		float range = 0f;
		Vector3[] beePath = new Vector3[]{
			Vector3.one,
			new Vector3( 0f, bee.BeeParam.QueenHeight, 0f )
		};
		
		while(range < maxRange)
		{
			range += magunitude;
			if( range >= maxRange )
			{
				range = maxRange;
			}
			float t = range / maxRange;
			
			bee.QueenBee.CacheTrans.position = Vector3.Lerp( orgPos, targetPos, t );
			bee.QueenBee.CacheTrans.SetY( iTween.PointOnPath( beePath, t ).y );
			
			yield return null;
		}
		
		// Setting parent keeps the world position, so the queen rejoins the bee where the flight
		// ended.
		bee.QueenBee.CacheTrans.parent = Owner.CacheTrans;
		
		m_SubState = SUB_STATE.FINAL;
	}
	
	private enum SUB_STATE
	{
		WAIT			,
		START_TURN		,
		MOVE_TO_TRAGET	,
		ATTACK			,
		WAIT_DAMAGE		,
		COME_BACK		,
		FINAL
	}
	private const float ROT_SPEED			= 1f;
	private const float ROT_LERP			= 0.5f;
	private const float WAIT_TIME_OF_HIT	= 0.5f;

	private readonly string HIT_EFFECT_PATH 	= "Effects/Enemy/Bee";
	
	private SUB_STATE m_SubState;
}
