/*
 * Operation packet carrying an emote message number; only the parameterized constructor sets the
 * type and records the creation frame.
 */
using UnityEngine;

public class Coop_Model_PlayerEmote : Coop_Model_OperationPacket
{
  public Coop_Model_PlayerEmote(int messageNo)
  {
    packet_type = PACKET_TYPE.EMOTION;
    this.messageNo = messageNo;
    send_frame = Time.frameCount;
  }

  public Coop_Model_PlayerEmote()
  {
  }

  public int mn;
  public int messageNo { get { return mn; } set { mn = value; } }

  public int sf;
  public int send_frame { get { return sf; } set { sf = value; } }
}
