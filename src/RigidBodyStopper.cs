/*
 * Removes the object's rigidbody and constant force when a stop is triggered. A stop comes each
 * frame when any registered update predicate returns true, on a collision when any collide
 * predicate returns true, or through ForceStop. willStop fires before the removal and onStopped
 * fires after it. The condition lists skip duplicates by delegate equality.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RigidBodyStopper : MonoBehaviour
{
	public event Action<GameObject> willStop;
	public event Action<GameObject> onStopped;

	List<Predicate<GameObject>> updateConditions;
	List<Predicate<Collision>> collideConditions;

	void Awake()
	{
		updateConditions = new List<Predicate<GameObject>>();
		collideConditions = new List<Predicate<Collision>>();
	}

	void Update()
	{
		// Once the rigidbody has been destroyed, the update predicates are no longer evaluated.
		if (rigidbody == null) return;

		// TrueForAll over the negation is true only when no predicate matches, so the stop runs
		// when at least one returns true; an empty list never stops.
		if (!updateConditions.TrueForAll(p => !p(gameObject)))
		{
			if (willStop != null)
				willStop(gameObject);
			StopRigidbody();
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (!collideConditions.TrueForAll(p => !p(collision)))
		{
			if (willStop != null)
				willStop(gameObject);
			StopRigidbody();
		}
	}

	public void ForceStop()
	{
		if (willStop != null)
			willStop(gameObject);
		StopRigidbody();
	}

	void StopRigidbody()
	{
		if (constantForce != null)
			Destroy(constantForce);
		if (rigidbody != null)
			Destroy(rigidbody);
		if (onStopped != null)
			onStopped(gameObject);
	}

	public void AddUpdateCondition(Predicate<GameObject> condition)
	{
		if (!updateConditions.Contains(condition))
			updateConditions.Add(condition);
	}

	public void RemoveUpdateCondition(Predicate<GameObject> condition)
	{
		if (updateConditions.Contains(condition))
			updateConditions.Remove(condition);
	}

	public void AddCollideCondition(Predicate<Collision> condition)
	{
		if (!collideConditions.Contains(condition))
			collideConditions.Add(condition);
	}

	public void RemoveCollideCondition(Predicate<Collision> condition)
	{
		if (collideConditions.Contains(condition))
			collideConditions.Remove(condition);
	}
}
