/// <summary>
/// Builds a packet of the given model type with its packet type, the current battle turn and a
/// destination id; the second helper fixes the destination to COOP_MANAGER_ID.
/// </summary>
public static class PacketUtils
{
  public static T CreatePacket<T>(PACKET_TYPE packetType, int destinationId)
    where T : Coop_Model_Base, new()
  {
    T model = new T();
    model.packet_type = packetType;
    model.turn_no = Singleton<BattleManager>.I.TurnNo;
    model.dest_object_id = destinationId;
    return model;
  }

  public static T CreatePacketAddressedToCoopManager<T>(PACKET_TYPE packetType)
    where T : Coop_Model_Base, new()
  {
    return CreatePacket<T>(packetType, (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID);
  }
}
