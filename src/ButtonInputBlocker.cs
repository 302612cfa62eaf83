/*
 * Blocks input around or behind its object by adding child GameObjects with large box colliders on
 * layer 9 when Start runs. When the object has an exSprite, four colliders frame its BoxCollider
 * bounds and leave the object itself uncovered; otherwise one collider sits behind it.
 * OnButtonPressed fires the OnForward callback once and then removes the component, whose
 * OnDestroy tears down the blockers it created.
 */
using UnityEngine;
using System;

public class ButtonInputBlocker : MonoBehaviour
{
	private GameObject simpleBlocker;
	private GameObject[] blockers = new GameObject[4];

	private float colliderSize = 2000;

	public Action OnForward;

	// Use this for initialization
	void Start ()
	{
		SetBlocker ();
	}

	private void SetBlocker ()
	{
		if (GetComponent<exSprite> ()) {
			SetSplitBlockers ();
		} else {
			SetSimpleBlocker ();
		}
	}

	private void SetSimpleBlocker ()
	{
		if (simpleBlocker == null) {
			simpleBlocker = new GameObject ("InputBlocker");
			simpleBlocker.transform.parent = transform;
			simpleBlocker.transform.localPosition = new Vector3 (0, 0, 2);
			simpleBlocker.AddComponent<BoxCollider> ();
			simpleBlocker.layer = 9;
			simpleBlocker.GetComponent<BoxCollider> ().size = new Vector3 (colliderSize, colliderSize, 1);
		}
	}

	private void SetSplitBlockers ()
	{
		// Needs a BoxCollider on this object, because its bounds size sets where the four frames
		// begin.
		var size = GetComponent<BoxCollider> ().bounds.size;
		if (blockers [0] == null) {
			for (var i = 0; i < 4; i++) {
				var blocker = new GameObject ("SplitInputBlocker" + i);
				blocker.transform.parent = transform;
				blocker.transform.localPosition = Vector3.zero;
				blocker.AddComponent<BoxCollider> ();
				blocker.layer = 9;
				blocker.GetComponent<BoxCollider> ().size = new Vector3 (colliderSize, colliderSize, 1);
				var boxCol = blocker.GetComponent<BoxCollider> ();
				switch (i) {
				case 0:
					// The offset is half the bounds plus half a blocker, so the blocker's inner
					// edge meets the bounds edge: a height of 100 gives a centre y of 1050,
					// spanning 50 to 2050.
					boxCol.center = Vector3Utils.AddY (boxCol.center, size.y / 2f + colliderSize / 2f);
					break;
				case 1:
					boxCol.center = Vector3Utils.AddY (boxCol.center, -1 * (size.y / 2f + colliderSize / 2f));
					break;
				case 2:
					boxCol.center = Vector3Utils.AddX (boxCol.center, size.x / 2f + colliderSize / 2f);
					break;
				case 3:
					boxCol.center = Vector3Utils.AddX (boxCol.center, -1 * (size.x / 2f + colliderSize / 2f));
					break;
				}
				boxCol.center = Vector3Utils.AddZ (boxCol.center, -500);

				blockers [i] = blocker;
			}
		}
	}

	public void OnButtonPressed ()
	{
		if (OnForward != null) {
			OnForward ();
			OnForward = null;
		}
		Destroy (this);
	}

	private void OnDestroy ()
	{
		foreach (var blocker in blockers) {
			Destroy (blocker);
		}
		if (simpleBlocker != null) {
			Destroy (simpleBlocker);
		}
	}
}
