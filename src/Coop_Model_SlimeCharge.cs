/*
 * Packet for a slime charge operation that carries a single target point. Its Converter copies
 * that Vector3 between the packet and SlimeChargeOperation in each direction, and the constructor
 * tags the packet with PACKET_TYPE.SLIME_CHARGE.
 */
using System;
using UnityEngine;

[OperationPacket(typeof(SlimeChargeOperation), typeof(Converter))]
public class Coop_Model_SlimeCharge : Coop_Model_OperationPacket 
{
	public Vector3 tp;
	public Vector3 TargetPoint{ get{return tp;} set{tp=value;} }

    public Coop_Model_SlimeCharge()
        : base()
    {
        packet_type = PACKET_TYPE.SLIME_CHARGE;
    }
	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SlimeCharge)packet;
			return new SlimeChargeOperation()
			{
				TargetPoint = p.TargetPoint
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (SlimeChargeOperation)operation;
			return new Coop_Model_SlimeCharge
			{
				TargetPoint = ope.TargetPoint
			};
		}
	}
	#endregion

}
