/*
 * Carries the start of a player running rebound as a new direction, a new speed and a distance,
 * plain values that the nested converter copies both ways unchanged. It has the same fields as the
 * combo link packet, minus the hit character id.
 */
using UnityEngine;

[OperationPacket(typeof(PlayerStartRunningReboundOperation), typeof(Converter))]
public class Coop_Model_PlayerStartRunningRebound : Coop_Model_OperationPacket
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
	/// dt is the distance here and goes straight into the operation's Distance with no scaling.
	/// </summary>
	public float dt;
	public float Distance {
		get { return dt; }
		set { dt = value; }
	}
	
	public Coop_Model_PlayerStartRunningRebound()
	{
		packet_type = PACKET_TYPE.PLAYER_START_RUNNING_REBOUND;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerStartRunningRebound;
			return new PlayerStartRunningReboundOperation
			{
				NewDirection = p.NewDirection,
				NewSpeed = p.NewSpeed,
				Distance = p.Distance
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerStartRunningReboundOperation;
			return new Coop_Model_PlayerStartRunningRebound
			{
				NewDirection = o.NewDirection,
				NewSpeed = o.NewSpeed,
				Distance = o.Distance
			};
		}
	}
}
