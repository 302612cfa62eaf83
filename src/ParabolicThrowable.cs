/*
 * Moves the object along a BounceCurve from its start to CurrentTarget. The duration is the
 * horizontal distance divided by Speed. When it ends, the rigidbody's position and rotation are
 * frozen.
 */
using UnityEngine;
using System.Collections;

public class ParabolicThrowable : Throwable {
    public float Speed = 10;
    public float Height = 1;
    public int BounceCount = 1;
    public float Bounciness = 0.5f;

    public bool isValid = true;

    private Transform _cachedTransform;

    private void Awake() {
        _cachedTransform = transform;
    }

    protected override IEnumerator ThrowAtImpl() {
        Vector3 startPos = _cachedTransform.position;
        // Height difference is ignored when timing the throw: 20 units across at Speed 10 take 2
        // seconds.
        float distance = Vector3Utils.ProjectOnPlane(CurrentTarget - startPos, Vector3.up).magnitude;
        float time = distance / Speed;
        iTween.ValueTo(gameObject, new Hashtable() {
            {"from", 0f},
            {"to", 1f},
            {"time", time},
            {"onupdate", new System.Action<float>(t => {
                // The curve is rebuilt each update from CurrentTarget; clearing isValid stops it
                // from overriding the position while the tween keeps running.
                if(isValid) _cachedTransform.position = new BounceCurve(startPos, CurrentTarget, Height, BounceCount, Bounciness).Evaluate(t);
            })}
        });
        yield return new WaitForSeconds(time);
        // Freezing all position axes and rotation keeps the object where it landed.
        if( rigidbody )
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
    }
}
