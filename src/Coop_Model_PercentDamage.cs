/// <summary>
/// Carries percent-based damage with its flag bits as an int and an attacker id; the nested
/// converter moves the percentage and the flags between packet and operation.
/// </summary>
[OperationPacket(typeof(PercentDamageOperation), typeof(Converter))]
public class Coop_Model_PercentDamage : Coop_Model_OperationPacket
{
	public float pe;
	public float percent {
		get { return pe; }
		set { pe = value; }
	}
	public int df;
	public int damage_flags {
		get { return df; }
		set { df = value; }
	}
	public int ai;
	public int attacker_id {
		get { return ai; }
		set { ai = value; }
	}
	
	public Coop_Model_PercentDamage() {
		packet_type = PACKET_TYPE.PERCENT_DAMAGE;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Converter()
		{
		}
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PercentDamage;
			// damage_flags travels as a plain int and is cast back to DAMAGE_FLAGS, so combined
			// flag bits pass through unchanged.
			return new PercentDamageOperation
			{
				percent = p.percent,
				damage_flags = (DAMAGE_FLAGS)p.damage_flags
			};
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PercentDamageOperation;
			return new Coop_Model_PercentDamage
			{
				percent = o.percent,
				damage_flags = (int)o.damage_flags
			};
		}
	}
}
