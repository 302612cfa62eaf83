/*
 * Packet that starts a player's sling skill, carrying the skill mode. The mode travels as the
 * plain int field sm; the Converter casts PLAYER_SKILL_MODE to int when sending and back when
 * receiving, so both ends must share the same enum values.
 */
using System;


[OperationPacket(typeof(PlayerSlingSkillStartOperation), typeof(Converter))]
public class Coop_Model_SlingSkillStart : Coop_Model_OperationPacket 
{

    public Coop_Model_SlingSkillStart() : base() 
    {
        packet_type = PACKET_TYPE.SLING_SKILL_START;
    }

	public int sm;

	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SlingSkillStart)packet;
			return new PlayerSlingSkillStartOperation()
			{
				SkillMode = (PLAYER_SKILL_MODE)p.sm
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (PlayerSlingSkillStartOperation)operation;
			return new Coop_Model_SlingSkillStart
			{
				sm = (int)ope.SkillMode
			};
		}
	}
	#endregion
}
