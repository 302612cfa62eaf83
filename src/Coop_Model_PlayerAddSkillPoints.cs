/// <summary>
/// Carries a player's skill point amount as one float, which the nested converter copies unchanged
/// between packet and operation in both directions.
/// </summary>
[OperationPacket(typeof(PlayerAddSkillPointsOperation), typeof(Converter))]
public class Coop_Model_PlayerAddSkillPoints : Coop_Model_OperationPacket
{
	/// <summary>
	/// Being a float, fractional amounts such as 0.5 survive the trip without rounding.
	/// </summary>
	public float sp;
	public float SkillPoints {
		get { return sp; }
		set { sp = value; }
	}
	public Coop_Model_PlayerAddSkillPoints() {
		packet_type = PACKET_TYPE.PLAYER_ADD_SKILL_POINTS;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerAddSkillPoints;
			return new PlayerAddSkillPointsOperation
			{
				SkillPoints = p.SkillPoints
			};
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerAddSkillPointsOperation;
			return new Coop_Model_PlayerAddSkillPoints
			{
				SkillPoints = o.SkillPoints
			};
		}
	}
}
