/*
 * Builds a walkable node grid over an XSize by ZSize area centred on the origin and finds paths
 * across it. RefreshNodes sphere-casts down at each grid point; a point with an accepted hit gets
 * no node, and every other point gets a MapNode linked to its four side neighbours. FindPath snaps
 * the start and goal to the nearest nodes, runs the AStar created in Awake, and surrounds the node
 * positions with the exact endpoints. OptimizePath removes waypoints where a sphere sweep finds
 * nothing blocking.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


public class NodeMap : MonoBehaviour
{
  public float XSize;
  public float ZSize;
  public float MaxY;
  public int   XNodes;
  public int   ZNodes;

  AStar _aStar;
  MapNode[] _nodes;


  public void RefreshNodes(float radius, int layer, Func<RaycastHit, bool> hitFilter)
  {
    int count = XNodes * ZNodes;
    bool[] filters = new bool[count];
    for (int i = 0; i < count; i++)
    {
      int x, z;
      GetXZFromIndex(i, out x, out z);

      Vector3 point = CalculateNodePosition(x, z);

      RaycastHit hitResult;
      // The cast starts MaxY above the grid point and has no distance limit; layer is passed as a
      // layer bit mask.
      filters[i] = Physics.SphereCast(point + Vector3.up * MaxY, radius, (-Vector3.up), out hitResult, Mathf.Infinity, layer);
      // Short-circuiting means hitFilter is only called when the cast actually hit something.
      filters[i] = filters[i] && hitFilter(hitResult);
    }

    // Rebuilding replaces all nodes; blocked cells stay null.
    _nodes = new MapNode[count];

    for (int i = 0; i < count; i++)
    {
      int x, z;
      GetXZFromIndex(i, out x, out z);

      if (filters[i] == false)
      {
        _nodes[i] = new MapNode();
        _nodes[i].position = CalculateNodePosition(x, z);
      }
    }

    Action<int, int, int, int> AddNeighbor = (x, z, dx, dz) =>
    {
      int nextX = x + dx;
      int nextZ = z + dz;
      if (IsInRange(nextX, nextZ))
      {
        var node = _nodes[GetIndexFromXZ(x, z)];
        var nbNode = _nodes[GetIndexFromXZ(nextX, nextZ)];
        
        // Links are made only between two walkable cells, so blocked cells split the graph.
        if(node != null && nbNode != null)
        {
          node.neighbors.Add(nbNode);
          nbNode.neighbors.Add(node);
        }
      }
    };

    // Only the four axis directions are tried, so diagonal moves are never linked.
    for (int z = 0; z < ZNodes; z++)
    {
      for (int x = 0; x < XNodes; x++)
      {
        AddNeighbor(x, z, -1, +0);
        AddNeighbor(x, z, +1, +0);
        AddNeighbor(x, z, +0, -1);
        AddNeighbor(x, z, +0, +1);
      }
    }
  }


  public Vector3[] FindPath(Vector3 start, Vector3 goal)
  {
    // The result is null when there are no walkable nodes at all.
    var startNode = GetNearestNode(start);
    if (startNode == null)
      return null;

    var goalNode = GetNearestNode(goal);
    if (goalNode == null)
      return null;

    var path = new List<Vector3>();
    path.Add(start);

    // If AStar finds no route, the result is still start followed by goal, with no waypoints
    // between them.
    var nodes = _aStar.FindPath(startNode, goalNode);
    if (nodes != null)
    {
      var vectors = nodes.Select(node => node.position);
      path.AddRange(vectors);
    }

    path.Add(goal);

    foreach (var node in _nodes.Where(node => node != null))
    {
      node.Clear();
    }

    return path.ToArray();
  }


  public Vector3[] OptimizePath(Vector3[] path, float radius, int layer, Func<RaycastHit, bool> hitFilter)
  {
    bool shortened;
    do
    {
      shortened = false;
      // Tries skipping from point i straight to point j. The first j whose sweep is clear removes
      // every point between them, and the scan then restarts. For example, with A B C D, if A to C
      // is clear the path becomes A C D.
      for (int i = 0; i < path.Length - 2 && !shortened; i++)
      {
        for (int j = i + 2; j < path.Length; j++)
        {
          var offset = path[j] - path[i];
          var rays = Physics.SphereCastAll(path[i], radius, offset.normalized, offset.magnitude, layer);
          // Hits that hitFilter rejects do not block a shortcut.
          var qualifiedRays = rays.Where(hitFilter);
          if (qualifiedRays.Any() == false)
          {
            path = path.Take(i + 1).Concat(path.Skip(j)).ToArray();
            shortened = true;
            break;
          }
        }
      }
    } while (shortened);
    return path;
  }


  public Vector3 CalculateNodePosition(int x, int z)
  {
    // For example, with XSize 10 and XNodes 11, x=0 maps to -5 and x=10 maps to 5, one unit apart.
    // XNodes and ZNodes must be at least 2.
    var px = XSize * ((float)x / (XNodes - 1)) - (XSize / 2.0f);
    var pz = ZSize * ((float)z / (ZNodes - 1)) - (ZSize / 2.0f);
    return new Vector3(px, 0.0f, pz);
  }


  public bool IsInRange(int x, int z)
  {
    return (x >= 0 && x < XNodes) && (z >= 0 &&  z < ZNodes);
  }


  void Awake()
  {
    _aStar = new AStar();
  }


  void OnDrawGizmos()
  {
    if (!Application.isPlaying)
      return;

    // Scaling y to zero flattens all gizmos onto the ground plane.
    Gizmos.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 0, 1));

    Gizmos.color = Color.blue;
    Gizmos.DrawLine(new Vector3(-XSize / 2.0f, 0.0f, -ZSize / 2.0f), new Vector3(XSize / 2.0f, 0.0f, -ZSize / 2.0f));
    Gizmos.DrawLine(new Vector3(XSize / 2.0f, 0.0f, -ZSize / 2.0f), new Vector3(XSize / 2.0f, 0.0f, ZSize / 2.0f));
    Gizmos.DrawLine(new Vector3(XSize / 2.0f, 0.0f, ZSize / 2.0f), new Vector3(-XSize / 2.0f, 0.0f, ZSize / 2.0f));
    Gizmos.DrawLine(new Vector3(-XSize / 2.0f, 0.0f, ZSize / 2.0f), new Vector3(-XSize / 2.0f, 0.0f, -ZSize / 2.0f));

    if (_nodes == null)
      return;

    Gizmos.color = Color.white;

    foreach(var node in _nodes.Where(node => node != null))
    {
      Gizmos.DrawWireSphere(node.position, 0.1f);

      foreach(var nbNode in node.neighbors)
      {
        Gizmos.DrawLine(node.position, nbNode.position);
      }
    }
  }


  MapNode GetNearestNode(Vector3 point)
  {
    var tuples = _nodes.Where(node => node != null).Select(node => new 
    {
      node = node,
      sqrDistance = (point - node.position).sqrMagnitude
    });

    // The nearest node wins, and OrderBy is stable, so ties go to the lowest index.
    return tuples.OrderBy(a => a.sqrDistance).Select(a => a.node).FirstOrDefault();
  }


  int GetIndexFromXZ(int x, int z)
  {
    // Row-major order: with XNodes 4, x=1 and z=2 give index 9.
    return z * XNodes + x;
  }


  void GetXZFromIndex(int index, out int x, out int z)
  {
    x = index % XNodes;
    z = index / XNodes;
  }
}
