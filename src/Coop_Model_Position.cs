/*
 * Position packet: the parameterized constructor copies a transform's world position and rotation,
 * addresses the given object, and stamps the current frame count. The empty constructor leaves
 * every field at its default.
 */
using UnityEngine;

public class Coop_Model_Position : Coop_Model_Base
{
  public Coop_Model_Position() { }
  public Coop_Model_Position(int dest_id, Transform trans)
  {
    dest_object_id = dest_id;
    packet_type = PACKET_TYPE.CHARACTER_POSITION;
    position = trans.position;
    rotation = trans.rotation;
    send_frame = Time.frameCount;
  }

  public Vector3 pos;
  public Vector3 position { get { return pos; } set { pos = value; } }

  public Quaternion ro;
  public Quaternion rotation { get { return ro; } set { ro = value; } }

  public int sf;
  public int send_frame { get { return sf; } set { sf = value; } }
}
