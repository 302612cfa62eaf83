/*
 * Packet for a player's sling skill shot, carrying the start and end points, height, bounce count,
 * bounciness and a random seed. The Converter registered by the attribute copies all six values
 * field by field between the packet and PlayerSlingSkillShootOperation, so a field added to one
 * side must be added to both mappings.
 */
using System;
using UnityEngine;


[OperationPacket(typeof(PlayerSlingSkillShootOperation), typeof(Converter))]
public class Coop_Model_SlingSkillShoot : Coop_Model_OperationPacket 
{

    public Coop_Model_SlingSkillShoot() : base() 
    {
        packet_type = PACKET_TYPE.SLING_SKILL_SHOOT;
    }

	public Vector3 sp;
	public Vector3 StartPoint{ get{return sp;} set{sp=value;} }

	public Vector3 ep;
	public Vector3 EndPoint{ get{return ep;} set{ep=value;} }

	public float ht;
	public float Height{ get{return ht;} set{ht=value;} }

	public int bc;
	public int BounceCount{ get{return bc;} set{bc=value;} }

	public float bi;
	public float Bounciness{ get{return bi;} set{bi=value;} }

	/// <summary>
	/// The seed travels with the shot, so the receiving side gets the same value the sender used
	/// rather than drawing its own.
	/// </summary>
	public int rs;
	public int RandomSeed{ get{return rs;} set{rs=value;} }

	#region Converter Class
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation( Coop_Model_OperationPacket packet )
		{
			var p = (Coop_Model_SlingSkillShoot)packet;
			return new PlayerSlingSkillShootOperation()
			{
				StartPoint = p.StartPoint,
				EndPoint = p.EndPoint,
				Height = p.Height,
				BounceCount = p.BounceCount,
				Bounciness = p.Bounciness,
				RandomSeed = p.RandomSeed
			};
		}
		public Coop_Model_OperationPacket ToPacket( Operation operation )
		{
			var ope = (PlayerSlingSkillShootOperation)operation;
			return new Coop_Model_SlingSkillShoot
			{
				StartPoint = ope.StartPoint,
				EndPoint = ope.EndPoint,
				Height = ope.Height,
				BounceCount = ope.BounceCount,
				Bounciness = ope.Bounciness,
				RandomSeed = ope.RandomSeed
			};
		}
	}
	#endregion

}
