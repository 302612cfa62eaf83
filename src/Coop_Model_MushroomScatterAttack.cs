/// <summary>
/// Sends a mushroom scatter attack as one int random seed, which the nested converter copies
/// unchanged between packet and operation.
/// </summary>
[OperationPacket(typeof(MushroomScatterAttackOperation), typeof(Converter))]
public class Coop_Model_MushroomScatterAttack : Coop_Model_OperationPacket
{
	/// <summary>
	/// The short field holds the value and RandomSeed is a plain accessor over it, the same pattern
	/// every packet here follows.
	/// </summary>
	public int rs;
	public int RandomSeed {
		get { return rs; }
		set { rs = value; }
	}
	
	public Coop_Model_MushroomScatterAttack() {
		packet_type = PACKET_TYPE.MUSHROOM_SCATTER_ATTACK;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_MushroomScatterAttack;
			return new MushroomScatterAttackOperation
			{
				RandomSeed = p.RandomSeed
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as MushroomScatterAttackOperation;
			return new Coop_Model_MushroomScatterAttack
			{
				RandomSeed = o.RandomSeed
			};
		}
	}
}
