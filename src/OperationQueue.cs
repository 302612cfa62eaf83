/*
 * Queues actions to run in a MonoBehaviour's Update once a delay, measured from when each was
 * added, has passed. Each frame, under the same lock AddOperation takes, it snapshots the due
 * entries, runs them, logs any exception without stopping the rest, and then removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OperationQueue : MonoBehaviour {
	struct Operation
	{
		public DateTime Time;
		public Action Action;
		public TimeSpan Delay;
	}
	
	List<Operation> _waitingOperations = new List<Operation>();
	
	public void AddOperation(Action operation, TimeSpan delay)
	{
		lock (_waitingOperations)
		{
			_waitingOperations.Add(new Operation()
			{ 
				Time = System.DateTime.Now, 
				Action = operation,
				Delay = delay
			});
		}
	}

	public void AddOperation(Action operation)
	{
		AddOperation(operation, TimeSpan.Zero);
	}

	void Update()
	{
		lock (_waitingOperations)
		{
			// Actions run while the lock is held; an action that adds another operation re-enters
			// the lock on the same thread, and the new entry is not in this snapshot.
			var executableOperations = _waitingOperations.Where(o => DateTime.Now - o.Time >= o.Delay).ToArray();
			foreach (var operation in executableOperations)
			{
				try
				{
					operation.Action();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString(), this);
				}
			}
			// Remove each executed entry once, so equal entries that are not yet due stay queued.
			foreach (var operation in executableOperations)
			{
				_waitingOperations.Remove(operation);
			}
		}
	}
}
