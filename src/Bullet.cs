/*
 * Moves a projectile forward along its own facing at Speed units per second. When it enters any
 * trigger contact, it reports that collider through Hit and destroys itself. Subscribers are
 * cleared straight after the report, so listeners hear from each bullet at most once.
 */
using UnityEngine;
using System;

public class Bullet : MonoBehaviour {
    public float Speed;

    public Transform CachedTransform {
        get;
        private set;
    }

    public event EventHandler<BulletHitEventArgs> Hit;

    protected virtual void OnHit (BulletHitEventArgs e) {
        if (Hit != null) {
            Hit(this, e);
        }
    }

    private void Awake () {
        this.CachedTransform = transform;
    }

    private void Update () {
        // Translate works in local space by default, so the bullet keeps flying the way it faces.
        CachedTransform.Translate(Vector3.forward * Speed * Time.deltaTime);
    }

    private void OnTriggerEnter (Collider other) {
        OnHit(new BulletHitEventArgs(other));
        Hit = null;
        Destroy(gameObject);
    }
}

public class BulletHitEventArgs : EventArgs {
    public BulletHitEventArgs(Collider collider) {
        Collider = collider;
    }
    public Collider Collider {
        get;
        private set;
    }
}
