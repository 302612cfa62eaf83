/*
 * Packet for an undead knight attack, sent as the target's character id alone. The Converter
 * writes AttackTarget.Id when building the packet, and looks the id up again through
 * StageObjectManager.I.GetCharacter when rebuilding the operation.
 */
using System;

[OperationPacket(typeof(UndeadKnightAttackOperation), typeof(Converter))]
public class Coop_Model_UndeadKnightAttack : Coop_Model_OperationPacket 
{
	public int at;
	public int AttackTargetId{ get{return at;} set{at=value;} }
    public Coop_Model_UndeadKnightAttack() : base() 
    {
        packet_type = PACKET_TYPE.UNDEAD_KNIGHT_ATTACK;
    }
	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_UndeadKnightAttack)packet;
			return new UndeadKnightAttackOperation()
			{
                AttackTarget = StageObjectManager.I.GetCharacter(p.AttackTargetId)
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (UndeadKnightAttackOperation)operation;
			return new Coop_Model_UndeadKnightAttack
			{
                AttackTargetId = ope.AttackTarget.Id
			};
		}
	}
	#endregion
}
