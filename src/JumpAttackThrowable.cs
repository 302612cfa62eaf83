/*
 * Plays a jump attack as a coroutine. The object springs in place, jumps above the target with a
 * tilt, and hangs there. It then drops onto the target squashed, raises Drop, waits, and
 * unsquashes. Each wait is multiplied by TimeScale, and the motion tweens are iTween ValueTo calls
 * whose closures lerp the transform.
 */
using UnityEngine;
using System;
using System.Collections;

public class JumpAttackThrowable : Throwable {
    public event EventHandler Drop;

    public float SpringCount = 2.50f;
    public float SpringMinScaleY = 0.5f;
    public float SpringMaxScaleY { get { return 1f; } }
    public float SpringCycleTime = 0.5f;
    /// <summary>
    /// With the defaults, 0.5 × 2.5 = 1.25 seconds.
    /// </summary>
    public float SpringTime { get { return SpringCycleTime * SpringCount; } }

    public float JumpHeight = 3f;
    public float JumpTime = 0.5f;

    public float TiltAngle = 15f;

    public float DropWaitTime = 0.5f;

    public float DropTime = 0.1f;

    public Vector3 SquashScale = new Vector3(1.5f, 0.25f, 1.5f);

    public float FinishWaitTime = 0.5f;

    public float UnsquashTime = 0.5f;

    public float TimeScale = 1f;

    protected override IEnumerator ThrowAtImpl() {
        /* visual */
        TweenSpring(gameObject, SpringCount, SpringMinScaleY, SpringMaxScaleY, SpringTime);
        yield return new WaitForSeconds(SpringTime * TimeScale);

        /* jump */
        Quaternion rot_before_tilt = transform.rotation;
        {
            Vector3 targetPos = CurrentTarget + Vector3.up * JumpHeight;
            // Tilts by -TiltAngle about the local X axis.
            Quaternion targetRot = transform.rotation * Quaternion.Euler(-TiltAngle, 0, 0);
            // The jump also restores scale 1, ending the spring's Y squash.
            Vector3 targetScale = Vector3.one;
            TweenTransformTo(gameObject, targetPos, targetRot, targetScale, JumpTime * TimeScale, new Hashtable() {
                { "easetype", iTween.EaseType.easeOutQuad }
            });
        }
        yield return new WaitForSeconds(JumpTime * TimeScale);

        /* wait */
        yield return new WaitForSeconds(DropWaitTime * TimeScale);
        /* drop */
        Vector3 scale_before_squash = transform.localScale;
        {
            // The drop ends exactly at the stored target.
            Vector3 targetPos = CurrentTarget;
            Quaternion targetRot = rot_before_tilt;
            Vector3 targetScale = SquashScale;
            TweenTransformTo(gameObject, targetPos, targetRot, targetScale, DropTime * TimeScale, new Hashtable() {
                { "easetype", iTween.EaseType.easeOutQuad }
            });
        }
        // Drop is raised once this wait matches the landing tween's duration, so subscribers see
        // the object at the target.
        yield return new WaitForSeconds(DropTime * TimeScale);

        /* dropped */
        OnDrop(EventArgs.Empty);

        /* wait */
        yield return new WaitForSeconds(FinishWaitTime * TimeScale);
        /* end */
        iTween.ScaleTo(gameObject, new Hashtable() {
            { "scale", scale_before_squash },
            { "easetype", iTween.EaseType.easeOutQuad },
            { "time", UnsquashTime * TimeScale }
        });
        // Unsquashes to the scale saved before the drop, which the jump set to one.
        yield return new WaitForSeconds(UnsquashTime * TimeScale);
    }

    protected virtual void OnDrop(EventArgs e) {
        if (Drop != null) {
            Drop(this, e);
        }
    }

    /// <summary>
    /// The start pose is captured at call time and lerped toward the goal by the tween's 0–1 value.
    /// The caller's hashtable supplies the easing and is mutated.
    /// </summary>
    private static void TweenTransformTo(GameObject go, Vector3 position, Quaternion rotation, Vector3 scale, float time, Hashtable args) {
        Transform cachedTransform = go.transform;
        Vector3 firstPos = cachedTransform.position;
        Quaternion firstRot = cachedTransform.rotation;
        Vector3 firstScale = cachedTransform.localScale;
        args["from"] = 0f;
        args["to"] = 1f;
        args["onupdate"] = new Action<float>(t => {
            cachedTransform.position = Vector3.Lerp(firstPos, position, t);
            cachedTransform.rotation = Quaternion.Slerp(firstRot, rotation, t);
            cachedTransform.localScale = Vector3.Lerp(firstScale, scale, t);
        });
        args["time"] = time;
        iTween.ValueTo(go, args);
    }

    private static void TweenSpring(GameObject go, float springCount, float minScale, float maxScale, float time) {
        Transform cachedTransform = go.transform;
        Hashtable args = new Hashtable();
        args["from"] = 0f;
        args["to"] = 1f;
        args["onupdate"] = new Action<float>(t => {
            // A cosine of 2π·n·t. With n = 2.5 it starts at cos 0 = 1, the maximum scale, and ends
            // at cos 5π = -1, so the spring finishes squashed at the minimum Y of 0.5.
            float scale = Mathf.Cos(Mathf.PI * 2 * springCount * t);
            scale = (scale + 1f) / 2f;
            cachedTransform.localScale = new Vector3(1f, Mathf.Lerp(minScale, maxScale, scale), 1f);
        });
        args["easetype"] = iTween.EaseType.linear;
        args["time"] = time;
        iTween.ValueTo(go, args);
    }
}
