/// <summary>
/// Signals a player stop; the packet has no payload, so its type alone carries the meaning and each
/// conversion just creates an empty counterpart.
/// </summary>
[OperationPacket(typeof(PlayerStopOperation), typeof(Converter))]
public class Coop_Model_PlayerStop : Coop_Model_OperationPacket
{
	public Coop_Model_PlayerStop()
	{
		packet_type = PACKET_TYPE.PLAYER_STOP;
	}
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			return new PlayerStopOperation();
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			return new Coop_Model_PlayerStop();
		}
	}
}
