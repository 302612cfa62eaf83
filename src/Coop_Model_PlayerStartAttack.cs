/*
 * Sends the start of a player attack as the main target's stage object id and a hit normal vector,
 * with -1 standing for no target.
 */
using UnityEngine;

[OperationPacket(typeof(PlayerStartAttackOperation), typeof(Converter))]
public class Coop_Model_PlayerStartAttack : Coop_Model_OperationPacket
{
	public int mt;
	public int MainTarget {
		get { return mt; }
		set { mt = value; }
	}
	
	public Vector3 hn;
	public Vector3 HitNormal {
		get { return hn; }
		set { hn = value; }
	}
	
	public Coop_Model_PlayerStartAttack() {
		packet_type = PACKET_TYPE.PLAYER_START_ATTACK;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerStartAttack;
			// The id, -1 included, goes straight to GetStageObject; what an id with no object
			// returns depends on that lookup.
			return new PlayerStartAttackOperation
			{
				MainTarget = StageObjectManager.I.GetStageObject(p.MainTarget),
				HitNormal = p.HitNormal
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerStartAttackOperation;
			var packet = new Coop_Model_PlayerStartAttack();
			
			// MainTarget is tested as a bool; a false result sends -1.
			if(o.MainTarget) packet.MainTarget = o.MainTarget.Id;
			else packet.MainTarget = -1;
			
			packet.HitNormal = o.HitNormal;
			return packet;
		}
	}
}
