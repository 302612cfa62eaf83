/// <summary>
/// Sends a mushroom jump attack's target as a character id, which the nested converter resolves
/// back to a character on the receiving side.
/// </summary>
[OperationPacket(typeof(MushroomJumpAttackOperation), typeof(Converter))]
public class Coop_Model_MushroomJumpAttack : Coop_Model_OperationPacket
{
	public int ti;
	public int TargetId {
		get { return ti; }
		set { ti = value; }
	}
	
	public Coop_Model_MushroomJumpAttack() {
		packet_type = PACKET_TYPE.MUSHROOM_JUMP_ATTACK;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_MushroomJumpAttack;
			// The id goes straight to GetCharacter; what comes back for an unknown id depends on
			// that lookup.
			return new MushroomJumpAttackOperation
			{
				Target = StageObjectManager.I.GetCharacter(p.TargetId)
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as MushroomJumpAttackOperation;
			// The operation must carry a Target, since its Id is read without a check.
			return new Coop_Model_MushroomJumpAttack
			{
				TargetId = o.Target.Id
			};
		}
	}
}
