/*
 * Packet for an undead knight charge, holding one target point as a Vector3. Its constructor sets
 * PACKET_TYPE.UNDEAD_KNIGHT_CHARGE, and the nested Converter copies the point both ways between
 * the packet and UndeadKnightChargeOperation, in the same shape as the slime charge packet.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(UndeadKnightChargeOperation), typeof(Converter))]
public class Coop_Model_UndeadKnightCharge : Coop_Model_OperationPacket 
{
	public Vector3 tp;
	public Vector3 TargetPoint{ get{return tp;} set{tp=value;} }

    public Coop_Model_UndeadKnightCharge()
        : base()
    {
        packet_type = PACKET_TYPE.UNDEAD_KNIGHT_CHARGE;
    }
	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_UndeadKnightCharge)packet;
			return new UndeadKnightChargeOperation()
			{
				TargetPoint = p.TargetPoint
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (UndeadKnightChargeOperation)operation;
			return new Coop_Model_UndeadKnightCharge
			{
				TargetPoint = ope.TargetPoint
			};
		}
	}
	#endregion

}
