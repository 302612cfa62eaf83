/// <summary>
/// Carries a poison status as an int type, a float damage and an int turn count, copied field by
/// field between the packet and ToBePosionStatusOperation.
/// </summary>
[OperationPacket(typeof(ToBePosionStatusOperation), typeof(Converter))]
public class Coop_Model_Poison : Coop_Model_OperationPacket
{
	public int ty;
	public int type {
		get { return ty; }
		set { ty = value; }
	}
	
	public float dm;
	public float damage {
		get { return dm; }
		set { dm = value; }
	}
	
	public int tc;
	public int turn_count {
		get { return tc; }
		set { tc = value; }
	}
	
	public Coop_Model_Poison() {
		packet_type = PACKET_TYPE.POSION;
	}
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var operation = new ToBePosionStatusOperation();
			// A direct cast, unlike the as casts in the other converters, throws
			// InvalidCastException at once when handed another packet type.
			var p = (Coop_Model_Poison)packet;
			operation.type = p.type;
			operation.damage = p.damage;
			operation.turn_count = p.turn_count;
			return operation;
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var packet = new Coop_Model_Poison(){};
			var o = (ToBePosionStatusOperation)operation;
			packet.type = o.type;
			packet.damage = o.damage;
			packet.turn_count = o.turn_count;
			return packet;
		}
	}
}
