/*
 * Snapshot of one physics collision for a character. The constructor copies the contact points and
 * the hit GameObject, and wraps the StageObjectBase and CharacterBase lookups in ObjectCache
 * delegates that run through Get when the properties are read.
 */
using System.Linq;
using UnityEngine;

public class CharacterCollisionInfo {

    //-------------------------
    // Fields
    //-------------------------
    private ContactPoint[] _contacts;
    private GameObject _hitGameObject;
    private ObjectCache<StageObjectBase> _hitStageObject;
    private ObjectCache<CharacterBase> _hitCharacter;
    
    //-------------------------
    // Properties
    //-------------------------
    public ContactPoint[] Contacts { get { return _contacts; } }
    public GameObject HitGameObject { get { return _hitGameObject; } }
    public StageObjectBase HitStageObject { get { return _hitStageObject.Get(); } }
    public CharacterBase HitCharacter { get { return _hitCharacter.Get(); } }
    public GameObject OtherGameObject { get { return HitGameObject; } }
    
    //-------------------------
    // Constructor
    //-------------------------
    public CharacterCollisionInfo() {}
    
    public CharacterCollisionInfo(Collision collision) {
        _contacts = collision.contacts;
        _hitGameObject = collision.gameObject;
        _hitStageObject = new ObjectCache<StageObjectBase>(()=> HitGameObject.GetComponent<StageObjectBase>());
        // The character comes from the stage-object lookup, so a CharacterBase is found only when
        // the StageObjectBase component on the hit object is itself a CharacterBase.
        _hitCharacter = new ObjectCache<CharacterBase>(()=> HitStageObject as CharacterBase);
    }
    
    //-------------------------
    // Methods
    //-------------------------
    public Vector3 GetHitNormal()
    {
        // First() throws on an empty array, and CollisionDetector builds this object only when at
        // least one contact exists. The first contact's normal goes through ProjectOnPlane with
        // Vector3.up.
        return Contacts.First().normal.ProjectOnPlane(Vector3.up);
    }
}
