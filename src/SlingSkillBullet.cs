/*
 * Records the first stage object the bullet collides with or triggers on, and reports it through
 * OnCollidedEvent. Later contacts are ignored until Clear resets the record. When UseCollisionStay
 * is set, the stay callbacks rerun the enter logic, so contacts that were already touching still
 * register.
 */
using UnityEngine;
using System.Linq;


public class SlingSkillBullet : MonoBehaviour {
    public Transform CachedTransform { get; private set; }
    public StageObjectBase CollidedStageObject { get; private set; }
    protected bool use_collision_stay = false;
    /// <summary>
    /// The setter is the only access; subclasses read use_collision_stay directly.
    /// </summary>
    public bool UseCollisionStay
    {
        set{ use_collision_stay = value; }
    }

    public System.Action<StageObjectBase> OnCollidedEvent;

    public bool HasCollided
    {
        get{ return CollidedStageObject != null; }
    }

    public void Clear()
    {
        CollidedStageObject = null;
    }

    protected virtual void OnCollided( StageObjectBase stageObject )
    {
        if( OnCollidedEvent != null )
            OnCollidedEvent( stageObject );
    }

    private void Awake() {
        CachedTransform = transform;
    }

    private void OnCollisionEnter(Collision collision) 
    {
        if( HasCollided ) return;
        if( ! collision.contacts.Any() ) return;
        
        var collider = collision.contacts.First().otherCollider;
        // Uses the first contact's collider and searches it and its parents for a stage object. A
        // dead object is still stored, which sets HasCollided without raising the event.
        CollidedStageObject = collider.transform.GetComponentInParent<StageObjectBase>();
        if( CollidedStageObject != null && ! CollidedStageObject.IsDead )
        {
            OnCollided( CollidedStageObject );
        }
    }

    private void OnCollisionStay(Collision collision) {
        if( ! use_collision_stay) return;
        OnCollisionEnter(collision);
    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        if( HasCollided ) return;
        
        CollidedStageObject = otherCollider.transform.GetComponentInParent<StageObjectBase>();
        // Unlike the collision path, triggers do not check IsDead.
        if( CollidedStageObject )
        {
            OnCollided( CollidedStageObject );
        }
    }

    private void OnTriggerStay(Collider otherCollider) {
        if( ! use_collision_stay) return;
        OnTriggerEnter(otherCollider);
    }

}
