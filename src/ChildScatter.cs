/*
 * Spawns up to ChildrenPerOnShot children one at a time and throws each toward a random point
 * inside a sector centred on the object's facing, at a distance between MinRange and MaxRange. A
 * try is dropped if its path meets a Wall, or, when ChildRadius is positive, if it sweeps into a
 * StageObject other than this one. Subclasses create each child in CreateChild and may move its
 * start in GetChildSpawnPoint; the child must carry a Throwable. The coroutine from
 * ScatterChildren waits Cooldown after each child and ends when the last throw started has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class ChildScatter : MonoBehaviour {
    public int ChildrenPerOnShot = 10;
    public float ChildRadius;
    public float MaxRange = 10f;
    public float MinRange = 0f;
    public float Cooldown = 0.1f;
    /// <summary>
    /// Full width of the sector in degrees; 360 covers the whole circle.
    /// </summary>
    public float CentralAngle = 360;

    /// <summary>
    /// Children are only ever added here, so the list keeps growing across calls.
    /// </summary>
    private List<GameObject> _children = new List<GameObject>();

    public List<GameObject> Children {
        get { return _children; }
    }

    public Coroutine ScatterChildren () {
        return StartCoroutine(ScatterChildrenImpl());
    }

    protected abstract GameObject CreateChild (Vector3 spawnPoint);

    protected virtual Vector3 GetChildSpawnPoint (Vector3 direction) {
        return transform.position;
    }

    /// <summary>
    /// Uniform in plus or minus half of CentralAngle; a value of 90 gives -45 to 45 degrees.
    /// </summary>
    private float GenerateChildAngle (int numberOfChild) {
        var range = CentralAngle / 2;
        return Random.Range(-range, range);
    }

    private void OnDrawGizmos () {
        Gizmos.color = Color.yellow;
        // Scaling y to zero draws both ranges as flat circles on the ground.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, Quaternion.identity, new Vector3(1, 0, 1));
        Gizmos.DrawWireSphere(Vector3.zero, MinRange);
        Gizmos.DrawWireSphere(Vector3.zero, MaxRange);
    }

    private IEnumerator ScatterChildrenImpl () {
        var i = 0;
        Coroutine lastThrowing = null;
        
        // At most ten tries a child, so a sector blocked all round ends with fewer children.
        for (var tries = 0; i < ChildrenPerOnShot && tries < ChildrenPerOnShot * 10; tries++) {
            var range = Random.Range(MinRange, MaxRange);
            var origin = transform.position;
            
            // Converts Unity yaw, which runs clockwise from +z, into the counterclockwise-from-+x
            // angle used by cos and sin; yaw 0 gives 90 degrees and direction (0,0,1), and yaw 90
            // gives 0 degrees and direction (1,0,0).
            var angle = 90f;
            angle += -transform.rotation.eulerAngles.y;
            angle += GenerateChildAngle(i);
            angle = angle * Mathf.Deg2Rad;
            var direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
            if (Physics.Raycast(origin, direction, range, 1 << Layers.GetLayer("Wall"))) {
                // A blocked direction is retried; the limit on tries ends a sector blocked all round.
                continue;
            }

            if (ChildRadius > 0) {
                // The sweep can hit this object's own collider, which is why the check below
                // ignores it.
                var hits = Physics.SphereCastAll(origin, ChildRadius, direction, range, 1 << Layers.GetLayer("StageObject"));
                if (hits.Any(hit => hit.collider.gameObject != gameObject)) {
                    continue;
                }
            }
            
            var spawnPoint = GetChildSpawnPoint(direction);

            var child = CreateChild(spawnPoint);
            Children.Add(child);
            var throwable = child.GetComponent<Throwable>();

            var targetPoint = origin + direction * range;
            // Only the latest throw is kept, so the final yield waits for it alone.
            lastThrowing = throwable.ThrowAt(targetPoint);
            i++;

            yield return new WaitForSeconds(Cooldown);
        }

        // If no child was made, this is null and the coroutine ends after one frame.
        yield return lastThrowing;
    }
}
