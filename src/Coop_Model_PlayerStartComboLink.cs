/*
 * Carries the start of a player combo link as a new direction, a new speed, a distance and the hit
 * character's id, all copied unchanged by the nested converter. Unlike the attack packets,
 * HitCharaId stays a raw int on both sides and is never resolved to a character here.
 */
using UnityEngine;

[OperationPacket(typeof(PlayerStartComboLinkOperation), typeof(Converter))]
public class Coop_Model_PlayerStartComboLink : Coop_Model_OperationPacket
{
	/// <summary>
	/// nd, ns, dt and hc are the stored fields; each property is a plain accessor over one of them
	/// with no conversion.
	/// </summary>
	public Vector3 nd;
	public Vector3 NewDirection {
		get { return nd; }
		set { nd = value; }
	}
	public float ns;
	public float NewSpeed {
		get { return ns; }
		set { ns = value; }
	}
	public float dt;
	public float Distance {
		get { return dt; }
		set { dt = value; }
	}
	public int hc;
	public int HitCharaId {
		get { return hc; }
		set { hc = value; }
	}
	public Coop_Model_PlayerStartComboLink() {
		packet_type = PACKET_TYPE.PLAYER_START_COMBOLINK;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerStartComboLink;
			return new PlayerStartComboLinkOperation
			{
				NewDirection = p.NewDirection,
				NewSpeed = p.NewSpeed,
				Distance = p.Distance,
				HitCharaId = p.HitCharaId
			};
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlayerStartComboLinkOperation;
			return new Coop_Model_PlayerStartComboLink
			{
				NewDirection = o.NewDirection,
				NewSpeed = o.NewSpeed,
				Distance = o.Distance,
				HitCharaId = o.HitCharaId
			};
		}
	}
}
