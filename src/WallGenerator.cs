/*
 * Spawns SplitCount copies of a wall prefab as children, each rotated about the world origin by an
 * equal share of 360 degrees.
 */
using UnityEngine;

public class WallGenerator : MonoBehaviour {

    public GameObject WallPrefab;
    public int SplitCount;
	
	// Use this for initialization
	void Start () {
	
        for (int i = 0; i < SplitCount; i++)
        {
            GameObject go = Instantiate( WallPrefab)as GameObject;
            go.transform.parent = this.transform;

            // With SplitCount 4 the copies turn 0, 90, 180 and 270 degrees; with zero, nothing
            // spawns.
            go.transform.RotateAround(Vector3.zero, Vector3.up, ( 360f / SplitCount ) * i );

        }
	
	}


}
