/*
 * Finds a path between two graph nodes with A*, expanding the open node with the lowest fScore
 * until the goal is reached or no open nodes remain. Scores, states and back-links are written
 * onto the nodes themselves, and the path comes from the goal's ReconstructPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AStar
{
    List<AStarNode> openList = new List<AStarNode>();
    List<AStarNode> closedList = new List<AStarNode>();

    public AStar()
    {
    }

    public AStarNode[] FindPath(AStarNode start, AStarNode goal)
    {
        if (start == null)
        {
            throw new ArgumentNullException("start is null");
        }
        if (goal == null)
        {
            throw new ArgumentNullException("goal is null");
        }

        openList.Clear();
        openList.Add(start);
        closedList.Clear();

        start.gScore = 0;
        start.fScore = CalculateScoreBetweenNodes(start, goal);

        while (openList.Any())
        {
            // Sorting in descending order leaves the lowest fScore at the tail, so the best
            // candidate is read and removed from the end.
            openList.Sort((x, y) => y.fScore.CompareTo(x.fScore));

            var current = openList.Last();
            if (current == goal)
            {
                return current.ReconstructPath();
            }

            openList.RemoveAt(openList.Count - 1);

            current.state = AStarNodeState.Closed;
            closedList.Add(current);

            foreach (var node in current.neighbors.Where((node) => node.state != AStarNodeState.Closed))
            {
                var gScore = current.gScore + CalculateScoreBetweenNodes(current, node);

                // A node seen for the first time joins the open list; an open node is updated only
                // if this route gives a lower gScore.
                if (node.state == AStarNodeState.Unknown)
                {
                    node.state = AStarNodeState.Open;
                    openList.Add(node);
                }
                else if (gScore >= node.gScore)
                {
                    continue;
                }

                node.cameFrom = current;
                node.gScore = gScore;
                node.fScore = gScore + CalculateScoreBetweenNodes(node, goal);
            }
        }

        // The open list ran out without reaching the goal.
        return null;
    }

    /// <summary>
    /// Squared distance between positions, so points (0,0) and (3,4) score 25.
    /// </summary>
    private static float CalculateScoreBetweenNodes(AStarNode node1, AStarNode node2)
    {
        return (node2.position - node1.position).sqrMagnitude;
    }
}
