/*
 * Serialized per-map settings: the map extent, which Stage.ClampPosition treats as a box centered
 * on the origin, and lists of camera move and look paths.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapParameter : MonoBehaviour
{
    [SerializeField]
    public Vector3 mapSize = new Vector3(20f, 0f, 20f);
	[SerializeField]
	public List<iTweenPath> cameraMovePaths = new List<iTweenPath>();
	[SerializeField]
	public List<iTweenPath> cameraLookPaths = new List<iTweenPath>();
}
