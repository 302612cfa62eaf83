/*
 * Moves a thrown object to its target along a five-point Bezier curve. The points are: the start;
 * a point one unit along Up; a point two units ahead with a random sideways offset, flattened and
 * raised five units; a point that is 0.8 times the sum of the second point and the end, flattened
 * and raised one unit; and a point just above the target. ThrowAtImpl builds the curve for each
 * throw. An iTween value from 0 to 1 then places the object on the curve, and the coroutine ends
 * when that tween's time is up. OnDrawGizmos draws the last curve built.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BubbleThrowable : Throwable {
    /// <summary>
    /// Height above CurrentTarget at which the curve ends.
    /// </summary>
    private const float TARGET_HEIGHT = 1.1f;

    public Vector3 Up = Vector3.forward;

    private BezierCurve _curve;

    protected override IEnumerator ThrowAtImpl () {
        var points = new List<Vector3>();
        points.Add(CacheTrans.position);

        var last = CurrentTarget + Vector3.up * TARGET_HEIGHT;
        var forward = (CurrentTarget - CacheTrans.position).normalized;
        // Sideways axis for the random offset, perpendicular to Up and to the direction of the
        // target; if Up is parallel to that direction, the cross product is zero and no sideways
        // offset is applied.
        var right = Vector3.Cross(Up, forward).normalized;

        points.Add(points[0] + Up * 1);
        // A new offset between -5 and 5 units is drawn on every throw, so repeated throws spread
        // out.
        var rnd = Random.Range(-5f, 5f);
        points.Add((points[0] + right * rnd + forward * 2).ProjectOnPlane(Vector3.up) + Vector3.up * 5);
        points.Add(((points[1] + last) * 0.8f).ProjectOnPlane(Vector3.up) + Vector3.up * 1);
        points.Add(last);
        _curve = new BezierCurve(points.ToArray());

        const float VELOCITY = 4f;
        // Duration comes from curve length at 4 units per second; for example, a 12-unit curve
        // takes 3 seconds.
        var time = _curve.GetDistance() / VELOCITY;
        var args = new Hashtable();
        args["name"] = "bubble";
        args["from"] = 0f;
        args["to"] = 1f;
        // The cast to Action<float> is needed because the Hashtable stores objects; each update
        // moves the object to the curve point for the current value.
        args["onupdate"] = (System.Action<float>) ((t) => {
            transform.position = _curve.Evaluate(t);
        });
        args["time"] = time;
        args["easetype"] = iTween.EaseType.linear;
        iTween.ValueTo(gameObject, args);
        // Waits the same duration as the tween, so the caller resumes once the object has arrived.
        yield return new WaitForSeconds(time);
    }

    private void OnDrawGizmos () {
        // Nothing is drawn until a throw has built control points.
        if (_curve.controlPoints == null) {
            return;
        }
        // Blue shows the Up axis from the start, green shows the control polygon, and red shows
        // the curve in 128 segments.
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(_curve.controlPoints[0], _curve.controlPoints[0] + Up * 100);
        Gizmos.color = Color.green;
        foreach (var e in _curve.controlPoints.GetLines()) {
            Gizmos.DrawLine(e.point1, e.point2);
        }
        Gizmos.color = Color.red;
        foreach (var e in _curve.GetLines(128)) {
            Gizmos.DrawLine(e.point1, e.point2);
        }
    }
}
