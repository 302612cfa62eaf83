/*
 * Carries a plant spit-up as a world point and an int damage value. The nested converter copies
 * both field for field between packet and operation, with no stage lookups, so nothing in the
 * conversion can fail to resolve.
 */
using UnityEngine;

[OperationPacket(typeof(PlantSpitUpOperation),typeof(Converter))]
public class Coop_Model_PlantSpitUp : Coop_Model_OperationPacket
{
	public Vector3 po;
	public Vector3 Point {
		get { return po; }
		set { po = value; }
	}
	public int dm;
	public int Damage {
		get { return dm; }
		set { dm = value; }
	}
	public Coop_Model_PlantSpitUp(){
		packet_type = PACKET_TYPE.PLANT_SPIT_UP;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlantSpitUp;
			return new PlantSpitUpOperation
			{
				Point = p.Point,
				Damage = p.Damage
			};
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlantSpitUpOperation;
			return new Coop_Model_PlantSpitUp
			{
				Point = o.Point,
				Damage = o.Damage
			};
		}
	}
}
