/*
 * Caches this object's exViewportPosition and can start an endless up-and-down bob of the object.
 */
using UnityEngine;

public class TurnDisp : MonoBehaviour {
	
	private exViewportPosition m_ViewportPosition;

	void Awake()
	{
		// The component is read from this object's own GameObject; the transform.gameObject step
		// returns the same object.
		m_ViewportPosition = gameObject.transform.gameObject.GetComponent<exViewportPosition>();
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void pingPongAnimation() {
		// Each call adds a tween from the current local y to 0.5 higher, with 0.5 seconds per leg,
		// that bounces back and forth for as long as it runs.
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"y", this.transform.localPosition.y + 0.5f,
			"time", 0.5f,
			"looptype", iTween.LoopType.pingPong,
			"easetype", iTween.EaseType.linear,
			"islocal", true));
	}
	
	public exViewportPosition ViewportPosition {
		get { return m_ViewportPosition; }
	}
}
