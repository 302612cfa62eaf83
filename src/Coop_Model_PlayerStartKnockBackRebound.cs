/*
 * Carries the start of a player knock-back rebound as a new direction, a new speed, a duration and
 * a backward flag, copied field for field by the nested converter with no lookups.
 */
using UnityEngine;

[OperationPacket(typeof(PlayerStartKnockBackReboundOperation), typeof(Converter))]
public class Coop_Model_PlayerStartKnockBackRebound : Coop_Model_OperationPacket
{
	public Vector3 nd;
	public Vector3 NewDirection {
		get { return nd; }
		set { nd = value; }
	}
	public float ns;
	public float NewSpeed {
		get { return ns; }
		set { ns = value; }
	}
	/// <summary>
	/// Here dt holds Duration, whereas the combo link and running rebound packets use the same
	/// field name for Distance.
	/// </summary>
	public float dt;
	public float Duration {
		get { return dt; }
		set { dt = value; }
	}
	public bool rb;
	public bool ReboundsBackward {
		get { return rb; }
		set { rb = value; }
	}
	public Coop_Model_PlayerStartKnockBackRebound() {
		packet_type = PACKET_TYPE.PLAYER_START_KNOCK_BACK_REBOUND;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerStartKnockBackRebound;
			// All four values are plain value types, so the operation always ends up holding
			// exactly what the sender put in the packet.
			return new PlayerStartKnockBackReboundOperation
			{
				NewDirection = p.NewDirection,
				NewSpeed = p.NewSpeed,
				Duration = p.Duration,
				ReboundsBackward = p.ReboundsBackward,
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerStartKnockBackReboundOperation;
			return new Coop_Model_PlayerStartKnockBackRebound
			{
				NewDirection = o.NewDirection,
				NewSpeed = o.NewSpeed,
				Duration = o.Duration,
				ReboundsBackward = o.ReboundsBackward,
			};
		}
	}
}
