/*
 * WebSocket message carrying one PvP Vector3 position.
 */
using UnityEngine;

public class PvPPositionModel : BaseWebSocketModel<PvPPositionModel>
{
	public Vector3	position;
}
