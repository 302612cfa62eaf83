/*
 * Throttles outgoing rubber-state packets; every other packet type passes unchanged.
 */
using UnityEngine;

public class RubberStatePacketFilter : MonoBehaviour, IOperationPacketFilter
{
	private RUBBER_STATE? _lastRubberState;
	private float? _lastSent;

	#region IOperationPacketFilter Members

	public bool FilterPacket(Coop_Model_OperationPacket packet)
	{
		var rubberStatePacket = packet as Coop_Model_PlayerRubberState;
		if (rubberStatePacket == null)
			return true;

		// A packet is dropped only if its state matches the last one sent and under one second has
		// passed. For example, the same state after 0.4 s is dropped, while a changed state or the
		// first packet is sent and recorded.
		if (!(_lastRubberState != rubberStatePacket.GlobalRubberState || !_lastRubberState.HasValue) &&
			_lastSent.HasValue && Time.realtimeSinceStartup - _lastSent.Value < 1)
			return false;

		_lastRubberState = rubberStatePacket.GlobalRubberState;
		_lastSent = Time.realtimeSinceStartup;
		return true;
	}

	#endregion
}
