/*
 * A worker bee that hangs its model under itself on Awake. Once Init gives it the calling
 * sub-state, ComeBackHome flies it home along a straight line. That sub-state runs the flight as a
 * coroutine and starts it while the worker is still inactive. ComeBackHome activates the bee,
 * moves its height along m_YPath, reports arrival and hides the bee again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkerBee : MonoBehaviour
{
	public Transform CacheTrans;
	
	private SubState_Bee_CallWorker Owner;
	
	private readonly Vector3[] m_YPath = new Vector3[]{
		new Vector3( 0f, 1f, 0f ),
		new Vector3( 0f, 3f, 0f )
	};
	
	private readonly string MODEL_PATH = "Model/Monster/bee/WorkerBee";
	
	private void Awake()
	{
		CacheTrans = transform;
		
		GameObject obj = Instantiate( Resources.Load( MODEL_PATH ) ) as GameObject;
		Transform trans = obj.transform;
		trans.parent = CacheTrans;
		trans.localPosition	= Vector3.zero;
		trans.localRotation	= Quaternion.AngleAxis( 0f, Vector3.up );
	}
	
	public void Init(SubState_Bee_CallWorker owner)
	{
		Owner = owner;
	}
	
	public void SetActive( bool flag )
	{
		gameObject.SetActive( flag );
	}
	
	public IEnumerator ComeBackHome( Vector3 startPos )
	{
		CacheTrans.position = startPos;
		CacheTrans.SetY( 1f );
		SetActive( true );
		
		Bee bee = Owner.Owner as Bee;
        Vector3 endPos = bee.CacheTrans.position;
        Vector3 vec = startPos - endPos;
        float maxRange = vec.magnitude;

        // Moves WorkerSpeed per frame: a 7-unit trip at 0.5 takes 14 frames, with the height going
        // from 1 to 3 over the trip.
        Vector3 addVec = vec.normalized * bee.BeeParam.WorkerSpeed;
        float magunitude = addVec.magnitude;

        float range = 0f;
        while (range < maxRange)
        {
            range += magunitude;
            if (range >= maxRange)
            {
                range = maxRange;
            }
            float t = range / maxRange;

			CacheTrans.position = Vector3.Lerp( startPos, endPos, t );
			CacheTrans.SetY( iTween.PointOnPath( m_YPath, t ).y );
			
			yield return null;
        }
		
		// Reported before deactivation, so the sub-state's counter reaches zero once the last
		// worker arrives.
		Owner.EndWorkerMove();
		SetActive( false );
	}
}
