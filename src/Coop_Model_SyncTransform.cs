/*
 * Packet that syncs a transform, carrying a position and a rotation. The constructor tags it as
 * SYNC_TRANSFORM, and the nested Converter copies both values unchanged between the packet and
 * SyncTransformOperation; the attribute ties the packet type, operation type and converter
 * together.
 */
using System;
using UnityEngine;


[OperationPacket(typeof(SyncTransformOperation), typeof(Converter))]
public class Coop_Model_SyncTransform : Coop_Model_OperationPacket 
{

    public Coop_Model_SyncTransform()
		: base() 
	{
		packet_type = PACKET_TYPE.SYNC_TRANSFORM;
	}

	public Vector3 pos;
	public Vector3 Position{ get{return pos;} set{pos=value;} }

	public Quaternion ro;
	public Quaternion Rotation{ get{return ro;} set{ro=value;} }

	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SyncTransform)packet;
			return new SyncTransformOperation()
			{
				Position = p.Position,
				Rotation = p.Rotation
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (SyncTransformOperation)operation;
			return new Coop_Model_SyncTransform
			{
				Position = ope.Position,
				Rotation = ope.Rotation
			};
		}
	}
	#endregion
}
