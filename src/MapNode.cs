/*
 * A node type that NodeMap places on its grid.
 */
using UnityEngine;


public class MapNode : AStarNode
{
}
