/*
 * Gives a physics-driven item a settle rule, a one-time collision signal and a float-away exit.
 * Awake tells the required RigidBodyStopper to stop the body once both linear and angular speed
 * fall below about 0.32 (squared values under 0.1), and to remove any LocalGravity at that point.
 * Disappear strips the physics components and tweens the object 100 world units upward over one
 * second, raising OnDisappeared when the tween completes.
 */
using UnityEngine;

[RequireComponent(typeof(PrefabLocator))]
[RequireComponent(typeof(RigidBodyStopper))]
public class GouseiPhysicalItemMaterial : MonoBehaviour {
    private RigidBodyStopper _rigidBodyStopper;
    public event System.Action<GouseiPhysicalItemMaterial> OnCollided;
    public event System.Action<GouseiPhysicalItemMaterial> OnDisappeared;

    public RigidBodyStopper rigidBodyStopper {
        get {
            return _rigidBodyStopper;
        }
    }

    public ItemMaterial itemMaterial {
        get {
            return this.GetComponent<PrefabLocator>().GetInstance<ItemMaterial>();
        }
    }

    void Awake() {
        _rigidBodyStopper = this.GetComponent<RigidBodyStopper>();
        rigidBodyStopper.AddUpdateCondition(obj => {
            Rigidbody rb = obj.rigidbody;
            return rb.velocity.sqrMagnitude < 0.1f && rb.angularVelocity.sqrMagnitude < 0.1f;
        });
        rigidBodyStopper.willStop += (obj) => {
            Destroy(this.GetComponent<LocalGravity>());
        };
    }

    /// <summary>
    /// Physics components are removed first so that only the tween moves the object, with no
    /// gravity or force acting against it.
    /// </summary>
    public void Disappear() {
        LocalGravity gravity = this.GetComponent<LocalGravity>();
        if (gravity != null) {
            Destroy(gravity);
        }
        if (this.constantForce != null) {
            Destroy(this.constantForce);
        }
        if (this.rigidbody != null) {
            Destroy(this.rigidbody);
        }

        // iTween calls OnAnimationCompleted by name on this object when the move ends, so renaming
        // that method breaks the OnDisappeared event.
        iTween.MoveBy(this.gameObject, iTween.Hash(
                "name", "DisappearMove",
                "time", 1.0f,
                "y", 100f,
                "physics", false,
                "space", "world",
                "easetype", iTween.EaseType.easeInCirc,
                "oncomplete", "OnAnimationCompleted"));
    }

    void OnAnimationCompleted() {
        if (OnDisappeared != null) {
            OnDisappeared(this);
        }
    }

    private bool collided = false;

    /// <summary>
    /// The flag makes the sound and OnCollided fire only for the first collision in this instance's
    /// lifetime.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
        if (collided) {
            return;
        }

        collided = true;

        Sounds.I.PlayUISE(Sounds.I.UISEParameter.GouseiCollision, 1f, 1f);

        if (OnCollided != null) {
            OnCollided(this);
        }
    }
}
