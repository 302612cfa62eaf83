// Stand-in of iTween's path component (iTweenPath): the points of a path set on an object.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>();
}
