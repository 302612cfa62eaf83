/*
 * Builds a bee monster from three prefab groups: a body model at the character's origin, a queen
 * placed QueenHeight above it, and a pool of WorkerNum hidden worker bees. The queen and worker
 * components are kept for the attack sub-states, which move them around and read BeeParam for
 * speeds, ranges and turn counts. AttackWaitTurnCount is seeded here from CompleteHomeTurnNum, and
 * the worker-calling sub-state counts it down.
 */
using UnityEngine;

public class Bee : CharacterBase
{
	override protected void Init(CharacterParameter param)
	{
		m_BeeParam = param as BeeParameter;

		// ビー
		{
            GameObject obj = Instantiate( Resources.Load( MODEL_PATH ) ) as GameObject;
			Transform trans = obj.transform;
			trans.parent = CacheTrans;
			trans.localPosition	= Vector3.zero;
			trans.localRotation	= Quaternion.AngleAxis( 0f, Vector3.up );
		}
		
		// クイーンビー
		{
            GameObject obj = Instantiate( Resources.Load( QUEEN_MODEL_PATH ) ) as GameObject;
			Transform trans = obj.transform;
			trans.parent = CacheTrans;
			// The queen hovers QueenHeight above the body. The attack coroutines fly it out from
			// this height and bring it back up to it.
			trans.localPosition	= new Vector3( 0f, BeeParam.QueenHeight, 0f );
			trans.localRotation	= Quaternion.AngleAxis( 0f, Vector3.up );
			
			m_QueenBee = obj.GetComponent<QueenBee>();
		}
		
		// ワーカービー
		{
            // The worker prefab is loaded once and instantiated WorkerNum times. Workers are not
            // parented to the bee, and they stay inactive until ComeBackHome activates them.
            Object workerObj = Resources.Load( WORKER_MODEL_PATH );
			m_WorkerBee = new WorkerBee[BeeParam.WorkerNum];
			for( int i = 0; i < m_WorkerBee.Length; i++ )
			{
				GameObject obj = Instantiate( workerObj ) as GameObject;
                m_WorkerBee[i] = obj.GetComponent<WorkerBee>();
                m_WorkerBee[i].SetActive( false );
			}
		}

		AttackWaitTurnCount = BeeParam.CompleteHomeTurnNum;
	}

	#region Member Property
	public CharacterBase AttackTarget		{ get{ return m_AttaclTarget; } set{ m_AttaclTarget = value; } }
	public BeeParameter BeeParam			{ get{ return m_BeeParam; } }
	public QueenBee QueenBee				{ get{ return m_QueenBee; } }
	public WorkerBee[] WorkerBee			{ get{ return m_WorkerBee; } }
	public int AttackWaitTurnCount			{ get{ return m_AttackWaitTurnCount; } set{ m_AttackWaitTurnCount = value; } }
	#endregion
	
	// Member Field
	private CharacterBase m_AttaclTarget;
	private BeeParameter m_BeeParam;
	private QueenBee m_QueenBee;
	private WorkerBee[] m_WorkerBee;
	private int m_AttackWaitTurnCount;
	
	private readonly string MODEL_PATH 			= "Model/Monster/bee/Bee";
	private readonly string QUEEN_MODEL_PATH	= "Prefabs/Battle/Monster/Bee/QueenBee";
	private readonly string WORKER_MODEL_PATH	= "Prefabs/Battle/Monster/Bee/WorkerBee";
}
