/*
 * Holds one graph node's position, neighbor set and per-search scores; Clear resets the search
 * fields so the node can be reused, and ReconstructPath follows cameFrom links back to return the
 * nodes from start to this one.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStarNode
{
    public Vector3 position { get; set; }

    public AStarNodeState state;

    public AStarNode cameFrom;

    public float gScore;

    public float fScore;

    public HashSet<AStarNode> neighbors
    {
        get { return _neighbors; }
    }

    private HashSet<AStarNode> _neighbors;

    public AStarNode()
    {
        _neighbors = new HashSet<AStarNode>();
        Clear();
    }


    public void Clear()
    {
        cameFrom = null;
        gScore = 0;
        fScore = 0;

        state = AStarNodeState.Unknown;
    }

    public AStarNode[] ReconstructPath() {
        return _ReconstructPath(new List<AStarNode>()).ToArray();
    }

    private List<AStarNode> _ReconstructPath(List<AStarNode> list) {

        if(cameFrom != null) {
            // Recursing before adding puts the earliest ancestor first in the list.
            cameFrom._ReconstructPath(list);
        }
        list.Add(this);

        return list;
    }
}
