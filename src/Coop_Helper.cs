/*
 * Sets, for each network mode, whether this object's Operator runs operations locally, whether it
 * sends them as packets, and whether the network AI component is enabled. Awake subscribes
 * SendPackets to the operator's OperationsExecuting event. While sending is on, each operation in
 * a batch becomes a packet, must pass every packet filter on the object, and is stamped with the
 * battle's turn time, the owner id and the turn number before it goes out over the WebSocket.
 * Update attaches a one-time handler to the owner's network operator once that operator exists.
 */
using UnityEngine;
using System.Linq;


public class Coop_Helper : MonoBehaviour
{
	//--------------------------------------------------
	// Privates

	private static Logger _logger = Logging.GetLogger("root.coop-helper");

	private bool _packetSendingEnabled;

	private bool _networkOperatorInitialized;

	private COOP_NETWORK_MODE networkMode;

	private Logic_Character_NetworkAI _networkAI;

	private StageObjectBase Owner;

	private Operator _operator;

	/// <summary>
	/// Fetched lazily and cached; Unity's null check fetches it again if the cached component was
	/// destroyed.
	/// </summary>
	private Operator normal_operator {
		get {
			if (!_operator)
				_operator = GetComponent<Operator>();
			return _operator;
		}
	}

	private Logic_Character_NetworkAI networkAI {
		get {
			if (!_networkAI)
				_networkAI = GetComponent<Logic_Character_NetworkAI>();
			return _networkAI;
		}
	}

	private IOperationPacketFilter[] _filters;

	//--------------------------------------------------
	// Unity lifecycle interfaces

	public void Awake()
	{
		Owner = GetComponent<StageObjectBase>();
		normal_operator.OperationsExecuting += SendPackets;
		ChangeNetworkMode(COOP_NETWORK_MODE.OFFLINE);

		// get operation packet filters
		_filters = GetComponents(typeof(IOperationPacketFilter)).Cast<IOperationPacketFilter>().ToArray();
	}

	//--------------------------------------------------
	// Public APIs

	public void ChangeNetworkMode(COOP_NETWORK_MODE mode)
	{
		if (networkMode == mode)
			return;
		_logger.LogDebug("Change network mode from `{0}' into `{1}'@{2}.", this.networkMode, mode, Owner);
		this.networkMode = mode;

		// Only OFFLINE checks for a missing network AI; the other modes need the component on this
		// object.
		switch (networkMode) {
		case COOP_NETWORK_MODE.OFFLINE:
			normal_operator.IgnoreOperations = false;
			_packetSendingEnabled = false;
			if (this.networkAI != null)
				networkAI.enabled = false;
			break;
		case COOP_NETWORK_MODE.SENDER:
			normal_operator.IgnoreOperations = false;
			_packetSendingEnabled = true;
			networkAI.enabled = false;
			break;
		case COOP_NETWORK_MODE.RECEIVER:
			normal_operator.IgnoreOperations = true;
			_packetSendingEnabled = false;
			networkAI.enabled = true;
			break;
		case COOP_NETWORK_MODE.INTERCOMMUNICATION:
			normal_operator.IgnoreOperations = false;
			_packetSendingEnabled = true;
			networkAI.enabled = true;
			break;
		}
	}

	private void Update()
	{
		// NOTE: Force rubber state operations to be executed because of they are
		// not a part of game environment and re-executable!
		if (!_networkOperatorInitialized && Owner.NetworkOperator) {
			Owner.NetworkOperator.OperationsExecuting += (sender, e) => {
				foreach (var op in e.Operations.OfType<PlayerRubberStateOperation>())
					op.Force = true;
			};
			_networkOperatorInitialized = true;
		}
	}

	public void SendPackets(object sender, OperationsExecutionEventArgs e)
	{
		if (_packetSendingEnabled) {
			foreach (var op in e.Operations) {
				var packet = Coop_Model_OperationPacket.ToPacket(op);
				if (packet == null)
					Debug.LogError(string.Format("Convertion from operation `{0}' to packet is NOT defined!", op.GetType()), this);
				else {
					// All stops at the first filter that rejects. Every filter must accept for the
					// packet to be sent, and a rejected packet skips only itself.
					if (_filters.Length > 0
						&& !_filters.All(f => f.FilterPacket(packet))) {
						_logger.LogDebug("Packet REJECTED: {0}", packet);
						continue;
					}
					packet.time = Singleton<BattleManager>.I.TurnTime;
					packet.dest_object_id = Owner.Id;
					packet.turn_no = Singleton<BattleManager>.I.TurnNo;
					Singleton<ValnetixWebSocket>.I.Send(packet);
				}
			}
		}
	}
}
