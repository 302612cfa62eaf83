/*
 * Holds the queen bee's transform and move direction. Awake caches the transform and hangs the
 * queen model under it. The normal-attack sub-state writes MoveDir and then flies the queen along
 * it.
 */
using UnityEngine;

public class QueenBee : MonoBehaviour
{
	public Transform CacheTrans;

	private void Awake()
	{
		CacheTrans = transform;
		
		GameObject obj = Instantiate( Resources.Load( MODEL_PATH ) ) as GameObject;
		Transform trans = obj.transform;
		trans.parent = CacheTrans;
		trans.localPosition	= Vector3.zero;
		trans.localRotation	= Quaternion.AngleAxis( 0f, Vector3.up );
	}
	
	public void Init(SubState_Bee_NormalAttack owner)
	{
	}
	
	public Vector3 MoveDir			{ get{ return m_MoveDir; } set{ m_MoveDir = value; } }
	
	public void SetActive( bool flag )
	{
		gameObject.SetActive( flag );
	}

	private void OnCollisionEnter(Collision info)
	{
	}

	public Vector3 m_MoveDir;

	private readonly string MODEL_PATH 			= "Model/Monster/bee/QueenBee";
}
