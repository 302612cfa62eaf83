/*
 * Holds a head look-at flag and a target rotation for the dragon, and caches the Dragon component
 * on Awake. Its own frame callbacks have empty bodies, so these values only matter where other
 * code reads them.
 */
using UnityEngine;

public class DragonHeadController : MonoBehaviour {
	private bool _lookTarget = false;
	private Dragon _owner;
	private Quaternion _to = Quaternion.identity;

	public bool LookTarget {
		get { return this._lookTarget; }
		set { this._lookTarget = value; }
	}

	public Quaternion To {
		get { return this._to; }
		set { this._to = value; }
	}

	private void Awake()
	{
		this._owner = this.GetComponent<Dragon>();
	}

	// Use this for initialization
	private void Start() {
	}
	
	// Update is called once per frame
	private void Update() {
	}

	private void LateUpdate()
	{
	}
}
