/*
 * Ties delayed callbacks to one visit of a state. The session counter rises on every exit, and a
 * callback runs only if the counter still matches the value captured when it was scheduled;
 * otherwise it is only logged.
 */
using UnityEngine;
using System;

public abstract class StateWithSession : State<CharacterBase>
{
	static Logger _logger = Logging.GetLogger("root.character-state-base");
	private int _currentSession;

	public UnityEngine.YieldInstruction InvokeAfterCoroutineWithinSession(
		UnityEngine.YieldInstruction coroutine,
		System.Action action
		)
	{
		// Captured now and compared when the coroutine ends, so a callback scheduled before an
		// exit is dropped.
		var session = _currentSession;

		return UnityUtils.InvokeAfterCoroutine(this, coroutine
			, () =>
			{
				if (_currentSession == session)
				{
					action();
				}
				else
				{
					_logger.LogDebug("The session of state `{0}' EXPIRED@`{1}'.", this, Owner);
				}
			}
		);
	}

	public override void OnExit()
	{
		base.OnExit();
		// Incremented after the base exit, which invalidates every callback still pending from
		// this visit.
		_currentSession++;
	}
}
