/*
 * Worker-calling sub-state driven by a per-frame switch in Update. It sends every worker bee from
 * a ring around the bee back toward it and counts arrivals through EndWorkerMove. It then tweens
 * the bee taller and counts down the attack wait. Finally it returns the owner to WAIT and ends
 * the turn. While the switch idles in WAIT, coroutine and tween callbacks move it forward.
 */
using UnityEngine;

public class SubState_Bee_CallWorker : State<CharacterBase>
{
	public override void OnEnter()
	{
		Bee owner = Owner as Bee;
		
		if( !m_IsInit )
		{
			foreach( WorkerBee bee in owner.WorkerBee )
			{
				bee.Init( this );
			}
			
			m_IsInit = true;
		}
		
		m_SubState = SUB_STATE.START_MOVING;
	}

	private void Update()
	{
		Bee owner = Owner as Bee;
		
		switch( m_SubState )
		{
		case SUB_STATE.START_MOVING:
			m_MovingWorker = owner.WorkerBee.Length;
			
			int i = 0;
			foreach( WorkerBee bee in owner.WorkerBee )
			{
				// Spacing uses integer division: 4 workers give 90° steps (0, 90, 180, 270), while
				// 7 give 51° steps. Each start is START_RANGE along the reversed forward, rotated
				// by that angle.
				float angle = 360 / owner.WorkerBee.Length * i;
				Vector3 startPos = Quaternion.AngleAxis( angle, Vector3.up ) * Owner.CacheTrans.forward * START_RANGE * -1;
				StartCoroutine( bee.ComeBackHome( startPos ) );
				i++;
			}
			
			m_SubState = SUB_STATE.WAIT_MOVING;
			break;
			
		case SUB_STATE.WAIT_MOVING:
			if( m_MovingWorker == 0 )
			{
				m_SubState = SUB_STATE.GROW_UP;
			}
			
			break;

		case SUB_STATE.GROW_UP:
			GrowUp();
			m_SubState = SUB_STATE.WAIT;
			break;
			
		// Reached from the grow tween's oncomplete. With CompleteHomeTurnNum 3, AttackToAll runs
		// on every third pass and the counter resets to 3.
		case SUB_STATE.ATTACK:
			owner.AttackWaitTurnCount--;
			if( owner.AttackWaitTurnCount <= 0 )
			{
				owner.AttackWaitTurnCount = owner.BeeParam.CompleteHomeTurnNum;
				AttackToAll();
			}
			
			m_SubState = SUB_STATE.FINAL;
			break;
			
		case SUB_STATE.FINAL:
			// 動作終了
			Owner.State.Change( Logic_Character_State.STATE.WAIT );
			Owner.Operator.ExecuteOperations( new FinishTurnOperation() );

			m_SubState = SUB_STATE.WAIT;
			break;
		}
	}

	public void EndWorkerMove()
	{
		m_MovingWorker--;
	}
	
	private void GrowUp()
	{
		Vector3 from = Owner.CacheTrans.localScale;
		Vector3 to = new Vector3( from.x, from.y + BEE_GROW, from.z );
		
		iTween.ValueTo( gameObject, iTween.Hash(
			"from", from,
			"to", to,
			"time", BEE_GROW_TIME,
			"name", "BeeGrowUp",
			"onupdate", (System.Action<Vector3>)( ( value ) => {
				Owner.CacheTrans.localScale = value;
			} ),
			"oncomplete", (System.Action)( () => {
				m_SubState = SUB_STATE.ATTACK;
		    } ),
		    "easetype", iTween.EaseType.easeInOutQuart
		) );
	}

	private void AttackToAll()
	{
	}
	
	private enum SUB_STATE
	{
		WAIT			,
		START_MOVING	,
		WAIT_MOVING		,
		GROW_UP			,
		ATTACK			,
		FINAL
	}
	
	private const float START_RANGE		= 7f;
	private const float BEE_GROW		= 1f;
	private const float BEE_GROW_TIME	= 0.5f;

	private SUB_STATE m_SubState;
	private int m_MovingWorker;
	private bool m_IsInit;
}
