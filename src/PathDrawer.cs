/*
 * Keeps the path handed to DrawPath and draws it as gizmo line segments, shifted by offset, until
 * ClearPath.
 */
using UnityEngine;


public class PathDrawer : MonoBehaviour
{
  public Vector3 offset;
  public Color color = Color.white;
  Vector3[] _path;


  public void DrawPath(Vector3[] path)
  {
    _path = path;
  }


  public void ClearPath()
  {
    _path = null;
  }


  void OnDrawGizmos()
  {
    if (_path == null)
      return;

    Gizmos.color = color;
    Gizmos.matrix = Matrix4x4.TRS(offset, Quaternion.identity, Vector3.one);

    // A path with fewer than two points draws nothing.
    for (int i=0; i<_path.Length - 1; i++)
    {
      Gizmos.DrawLine(_path[i], _path[i+1]);
    }
  }
}
