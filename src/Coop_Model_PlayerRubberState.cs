/*
 * Sends a player's rubber state with an optional direction and power. The state travels as the int
 * value of a nested enum that mirrors the global RUBBER_STATE. Two ignore flags mark a direction
 * or power the operation lacks, because the packet's own value fields cannot be empty.
 */
using UnityEngine;

[OperationPacket(typeof(PlayerRubberStateOperation), typeof(Converter))]
public class Coop_Model_PlayerRubberState : Coop_Model_OperationPacket
{
	/// <summary>
	/// These ordinals, PULL as 0 through CANCEL as 3, are what rs carries, so reordering the
	/// members changes the value on the wire.
	/// </summary>
	public enum RUBBER_STATE
	{
		PULL,
		UPDATE,
		RELEASE,
		CANCEL
	}

	/// <summary>
	/// Holds the nested enum as an int; RubberState has no setter, so senders write rs directly, as
	/// ToPacket does.
	/// </summary>
	public int rs;
	public RUBBER_STATE RubberState {
		get { return (RUBBER_STATE)rs; }
	}
	
	public Vector3 dr;
	public Vector3 Direction {
		get { return dr; }
		set { dr = value; }
	}
	
	public float po;
	public float Power {
		get { return po; }
		set { po = value; }
	}
	
	/// <summary>
	/// When true, dr carries no meaning and the receiver leaves Direction unassigned; igp does the
	/// same for Power.
	/// </summary>
	public bool igd;
	public bool IgnoreDirection {
		get { return igd; }
		set { igd = value; }
	}
	
	public bool igp;
	public bool IgnorePower {
		get { return igp; }
		set { igp = value; }
	}
	
	public global::RUBBER_STATE GlobalRubberState {
		get { return ToGlobalRubberState((RUBBER_STATE)rs); }
	}
	
	/// <summary>
	/// Maps by name through explicit cases rather than a cast, so the wire value depends only on
	/// the nested enum's order; any value outside the four cases throws InvalidOperationException.
	/// </summary>
	public static RUBBER_STATE ToInnerRubberState(global::RUBBER_STATE rubberState)
	{
		switch(rubberState)
		{
		case global::RUBBER_STATE.PULL:
			return RUBBER_STATE.PULL;
		case global::RUBBER_STATE.UPDATE:
			return RUBBER_STATE.UPDATE;
		case global::RUBBER_STATE.RELEASE:
			return RUBBER_STATE.RELEASE;
		case global::RUBBER_STATE.CANCEL:
			return RUBBER_STATE.CANCEL;
		}
		throw new System.InvalidOperationException();
	}
	
	/// <summary>
	/// A received rs of 7, for example, matches no case here and throws.
	/// </summary>
	public static global::RUBBER_STATE ToGlobalRubberState(RUBBER_STATE rubberState)
	{
		switch(rubberState)
		{
		case RUBBER_STATE.PULL:
			return global::RUBBER_STATE.PULL;
		case RUBBER_STATE.UPDATE:
			return global::RUBBER_STATE.UPDATE;
		case RUBBER_STATE.RELEASE:
			return global::RUBBER_STATE.RELEASE;
		case RUBBER_STATE.CANCEL:
			return global::RUBBER_STATE.CANCEL;
		}
		throw new System.InvalidOperationException();
	}
	public Coop_Model_PlayerRubberState()
	{
		packet_type = PACKET_TYPE.PLAYER_RUBBER_STATE;
	}
	
	public class Converter : IOperationPacketConverter
	{
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlayerRubberState;
			
			var op = new PlayerRubberStateOperation();
			op.RubberState = Coop_Model_PlayerRubberState.ToGlobalRubberState((RUBBER_STATE)p.rs);
			if(!p.IgnoreDirection) op.Direction = p.Direction;
			if(!p.IgnorePower) op.Power = p.Power;
			return op;
		}
		
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var op = operation as PlayerRubberStateOperation;
			
			var p = new Coop_Model_PlayerRubberState();
			p.rs = (int)Coop_Model_PlayerRubberState.ToInnerRubberState(op.RubberState);
			
			// Example: Direction null and Power 2.5 give igd true with dr left at the zero vector,
			// and po 2.5 with igp false; the receiver then assigns only Power.
			if(op.Direction.HasValue)
				p.Direction = op.Direction.Value;
			else
				p.IgnoreDirection = true;
			
			if(op.Power.HasValue)
				p.Power = op.Power.Value;
			else
				p.IgnorePower = true;
				
			return p;
		}
	}
}
