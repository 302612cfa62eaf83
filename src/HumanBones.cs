/*
 * Start caches the object's transform and three named descendant bones, and throws if any of them
 * is missing; the properties are null until Start has run.
 */
using UnityEngine;
using System;


public class HumanBones : MonoBehaviour {
	private Transform _root;
	private Transform _hip;
	private Transform _rightHand;
	private Transform _leftHand;
	public Transform Root
	{
		get { return _root; }
	}

	public Transform Hip
	{
		get { return _hip; }
	}
	
	public Transform RightHand
	{
		get { return _rightHand; }
	}
	
	public Transform LeftHand
	{
		get { return _leftHand; }
	}
	
	private void Start ()
	{
		_root = transform;
		_hip = FindTransform (_root, "Hips_root", true);
		_rightHand = FindTransform (_root, "RightHand", true);
		_leftHand = FindTransform (_root, "LeftHand", true);
	}

	/// <summary>
	/// Searches depth-first, checking each child before its subtree, so the first match in child
	/// order wins. t itself is never matched, and only the outer call can throw because recursive
	/// calls leave enforceExisting false.
	/// </summary>
	private Transform FindTransform (Transform t, string name, bool enforceExisting = false)
	{
		foreach (Transform child in t) {
			if (child.name == name)
				return child;
			var next = FindTransform (child, name);
			if (next)
				return next;
		}
		
		if (enforceExisting) {
			string message = string.Format ("The bone `{0}' not found in the game object `{1}'.", name, this.gameObject.name);
			throw new System.InvalidOperationException (message);
		} else {
			return null;
		}
	}
}
