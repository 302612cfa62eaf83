/*
 * Listens to the owner's packet receiver and turns each operation packet into an operation, which
 * the owner's network operator executes. A packet is queued for deletion afterwards unless it is
 * an operation packet whose done flag is false by then.
 */
using System.Linq;
using UnityEngine;

public class Logic_Character_NetworkAI : MonoBehaviour {
	private StageObjectBase _owner;
	private Coop_Helper _coopHelper;

	private void Awake() {
		_owner = gameObject.GetComponent<StageObjectBase>(true);
		_coopHelper = gameObject.GetComponent<Coop_Helper>(true);
		_owner.PacketReceiver.OnReceivePacket += DispatchPacket;
	}


	private void DispatchPacket(Coop_Model_Base packet) {
		var opPacket = packet as Coop_Model_OperationPacket;
		try {
			if (opPacket != null) {
				// Set before conversion, so a packet whose conversion fails is still deleted by
				// the finally block.
				opPacket.done = true;
				var op = opPacket.ToOperation();
				if (op == null) {
					Debug.LogError("Convertion from packet `{0}' to opeartion is not defined!".F(opPacket.GetType()), this);
					return;
				}
				var chara = _owner as CharacterBase;
				if (chara != null) {
					switch (chara.CharacterType) {
					case CHARA_TYPE.PLAYER:
						break;
					case CHARA_TYPE.ALLY:
						break;
					case CHARA_TYPE.ENEMY:
						break;
					case CHARA_TYPE.OTHER:
						break;
					default:
						break;
					}
				}

				_owner.NetworkOperator.ExecuteOperations(op);
			}
		} finally {
			if (opPacket != null) {
				if (opPacket.done) {
					_owner.PacketReceiver.AddDeleteQueue(packet);
				}
			} else {
				_owner.PacketReceiver.AddDeleteQueue(packet);
			}
		}
	}
	
	void Update () {
	}
}
