/*
 * Base for throw motions. ThrowAt stores the target, waits Delay seconds, runs the subclass's
 * ThrowAtImpl as a nested coroutine, and then raises ThrowingCompleted. Subclasses read
 * CurrentTarget for the destination.
 */
using UnityEngine;
using System;
using System.Collections;

public abstract class Throwable : MonoBehaviour {
    public event EventHandler ThrowingCompleted;

    public Vector3 CurrentTarget { get; private set; }
    public float Delay;

    private Transform _cacheTrans;
    public Transform CacheTrans {
        get {
            // Caches the transform on first use; the Unity bool check also refills it if the
            // cached reference is destroyed.
            if (!_cacheTrans) {
                _cacheTrans = transform;
            }
            return _cacheTrans;
        }
    }

    public Coroutine ThrowAt(Vector3 target) {
        return StartCoroutine(ThrowAtImpl(target));
    }

    private IEnumerator ThrowAtImpl(Vector3 target) {
        // Set before the delay so that the subclass coroutine sees it from its first step.
        CurrentTarget = target;
        yield return new WaitForSeconds(Delay);
        // The completion event waits for the subclass coroutine to finish; if the object is
        // deactivated or destroyed first, the coroutine stops and the event is never raised.
        yield return StartCoroutine(ThrowAtImpl());
        OnThrowingCompleted(EventArgs.Empty);
    }
    protected abstract IEnumerator ThrowAtImpl();

    protected virtual void OnThrowingCompleted(EventArgs e) {
        if (ThrowingCompleted != null) {
            ThrowingCompleted(this, e);
        }
    }
}
