/*
 * Packet that ends a player's sling skill, carrying one flag named IsAllSlingSkill. The
 * constructor tags it as SLING_SKILL_END, and the nested Converter copies the flag between the
 * packet and PlayerSlingSkillEndOperation in both directions.
 */
using System;


[OperationPacket(typeof(PlayerSlingSkillEndOperation), typeof(Converter))]
public class Coop_Model_SlingSkillEnd : Coop_Model_OperationPacket 
{

    public Coop_Model_SlingSkillEnd()
		: base() 
	{
		packet_type = PACKET_TYPE.SLING_SKILL_END;
	}

	public bool ias;
	public bool IsAllSlingSkill{ get{return ias;} set{ias=value;} }

	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SlingSkillEnd)packet;
			return new PlayerSlingSkillEndOperation()
			{
				IsAllSlingSkill = p.IsAllSlingSkill
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (PlayerSlingSkillEndOperation)operation;
			return new Coop_Model_SlingSkillEnd
			{
				IsAllSlingSkill = ope.IsAllSlingSkill
			};
		}
	}
	#endregion
}
