using UnityEngine;

public class TargetMarkerBillBoard : MonoBehaviour {
	
	private Transform m_CameraPos;
	// Use this for initialization
	void Start () {
		m_CameraPos = Singleton<BattleManager>.I.BattleCamera.transform;
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = m_CameraPos.position - transform.position;
		// Only the height difference to the camera is kept, so the look target is the camera
		// position moved to this object's height, keeping the marker upright.
		pos.x = pos.z = 0;
		transform.LookAt(m_CameraPos.position - pos);
	}
}
