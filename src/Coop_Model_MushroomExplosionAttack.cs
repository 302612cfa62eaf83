/*
 * Carries a mushroom explosion attack as an array of small mushroom ids; the nested converter
 * swaps that array for the operation's SmallMushroom objects and back, keeping element order.
 */
using System.Linq;

[OperationPacket(typeof(MushroomExplosionAttackOperation),typeof(Converter))]
public class Coop_Model_MushroomExplosionAttack : Coop_Model_OperationPacket
{
	public int[] SmallMushroomIds;
	public Coop_Model_MushroomExplosionAttack()
	{
		packet_type = PACKET_TYPE.MUSHROOM_EXPLOSION_ATTACK;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_MushroomExplosionAttack;
			// Each id is resolved with GetGimmick; a gimmick that is not a SmallMushroom becomes a
			// null entry rather than being dropped, so the output length always equals the id
			// count.
			return new MushroomExplosionAttackOperation
			{
				SmallMushrooms = p.SmallMushroomIds.Select(id => StageObjectManager.I.GetGimmick(id) as SmallMushroom).ToArray()
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as MushroomExplosionAttackOperation;
			return new Coop_Model_MushroomExplosionAttack
			{
				SmallMushroomIds = o.SmallMushrooms.Select(obj => obj.Id).ToArray()
			};
		}
	}
}
