/*
 * Sprinkles children onto grid points across the stage. Points from
 * AIUtil.GridPointsSpherePlacable are kept only within MaxRange of this object, shuffled, and cut
 * down to ChildrenPerOneShot. Each remaining point gets a freshly spawned child thrown at it, with
 * Cooldown between throws. _targetPoints holds the chosen points for gizmos until the last throw
 * ends, and then OnSprinkleChildrenCompleted runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class ChildSprinkler : MonoBehaviour {
    public int ChildrenPerOneShot = 10;
    public float ChildRadius;
    public float Cooldown = 0.5f;
    public float Randomness;
    public float GridSize = 1;
    public float MaxRange = 10;
    public int? RandomSeed;

    private List<GameObject> _children = new List<GameObject>();
    private Vector3[] _targetPoints;

    public List<GameObject> Children {
        get { return _children; }
    }

    public Coroutine SprinkleChildren () {
        return StartCoroutine(SprinkleChildrenImpl());
    }

    protected abstract GameObject SpawnChild ();
    protected virtual void OnSprinkleChildrenCompleted () { }

    private void OnDrawGizmos () {
        if (_targetPoints == null) {
            return;
        }
        Gizmos.color = Color.yellow;
        foreach (var v in _targetPoints) {
            Gizmos.DrawWireSphere(v, ChildRadius);
        }
    }

    private IEnumerator SprinkleChildrenImpl () {
        var origin = transform.position;
        // A set RandomSeed repeats the same selection, since the same generator also feeds the
        // grid builder; otherwise the clock seeds it.
        var random = new System.Random(RandomSeed ?? (int) System.DateTime.Now.Ticks);
        IEnumerable<Vector3> points = AIUtil.GridPointsSpherePlacable(Singleton<Stage>.I, GridSize, ChildRadius, Randomness, random);
        points = points.Where(p => (p - origin).sqrMagnitude <= MaxRange * MaxRange);
        // Ordering by a random key shuffles the points.
        points = points.OrderBy(p => random.NextDouble());
        points = points.Take(ChildrenPerOneShot);
        // Running the query here fixes the shuffle; otherwise each later Any, First or Skip would
        // rerun it with new random keys.
        points = points.ToArray();
        _targetPoints = points.ToArray();

        YieldInstruction lastThrowing = null;
        while (points.Any()) {
            var point = points.First();
            points = points.Skip(1);

            var child = SpawnChild();
            Children.Add(child);
            var throwable = child.GetComponent<Throwable>();
            lastThrowing = throwable.ThrowAt(point);
            yield return new WaitForSeconds(Cooldown);
        }

        // Waits only for the last throw; if there were no points, this is null and waits one
        // frame.
        yield return lastThrowing;
        _targetPoints = null;
        OnSprinkleChildrenCompleted();
    }
}
