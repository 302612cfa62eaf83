/// <summary>
/// Carries a player's co-op point amount as one float, which the nested converter copies unchanged
/// between packet and operation in both directions.
/// </summary>
[OperationPacket(typeof(PlayerAddCoopPointsOperation), typeof(Converter))]
public class Coop_Model_PlayerAddCoopPoints : Coop_Model_OperationPacket
{
	/// <summary>
	/// Being a float, fractional amounts such as 0.5 survive the trip without rounding.
	/// </summary>
	public float cp;
	public float CoopPoints {
		get { return cp; }
		set { cp = value; }
	}
	
	public Coop_Model_PlayerAddCoopPoints()
	{
		this.packet_type = PACKET_TYPE.PLAYER_ADD_COOP_POINTS;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerAddCoopPoints;
			return new PlayerAddCoopPointsOperation
			{
				CoopPoints = p.CoopPoints
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerAddCoopPointsOperation;
			return new Coop_Model_PlayerAddCoopPoints
			{
				CoopPoints = o.CoopPoints
			};
		}
	}
}
