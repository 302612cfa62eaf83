/*
 * Packet for a slime attack operation that sends only the target's character id. The Converter
 * turns the operation's target into its Id when sending, and resolves the id back into a character
 * through StageObjectManager on receipt.
 */
using System;

[OperationPacket(typeof(SlimeAttackOperation), typeof(Converter))]
public class Coop_Model_SlimeAttack : Coop_Model_OperationPacket 
{
	public int at;
	public int AttackTargetId{ get{return at;} set{at=value;} }
    public Coop_Model_SlimeAttack() : base() 
    {
        packet_type = PACKET_TYPE.SLIME_ATTACK;
    }
	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SlimeAttack)packet;
			return new SlimeAttackOperation()
			{
                AttackTarget = StageObjectManager.I.GetCharacter(p.AttackTargetId)
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (SlimeAttackOperation)operation;
			return new Coop_Model_SlimeAttack
			{
                AttackTargetId = ope.AttackTarget.Id
			};
		}
	}
	#endregion
}
