/*
 * Network packet for a recover operation, carrying the receiver id, the amount and whether to show
 * the number. The short public fields hold the data and the properties only alias them; the nested
 * Converter, tied in by the attribute, copies the three values between this packet and
 * RecoverOperation in both directions.
 */
using System;

[OperationPacket(typeof(RecoverOperation), typeof(Converter))]
public class Coop_Model_Recover : Coop_Model_OperationPacket
{

	public int ri;
	public int RecieverId{ get{return ri;} set{ri=value;} }

	public int rv;
	public int RecoverValue{ get{return rv;} set{rv=value;} }

	public bool sn;
	public bool ShowNumber{ get{return sn;} set{sn=value;} }

    public Coop_Model_Recover() : base() 
    {
        packet_type = PACKET_TYPE.RECOVER;
    }
	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_Recover)packet;
			return new RecoverOperation()
			{
				RecieverId = p.RecieverId,
				RecoverValue = p.RecoverValue,
				ShowNumber = p.ShowNumber
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (RecoverOperation)operation;
			return new Coop_Model_Recover
			{
				RecieverId = ope.RecieverId,
				RecoverValue = ope.RecoverValue,
				ShowNumber = ope.ShowNumber
			};
		}
	}
	#endregion

}
