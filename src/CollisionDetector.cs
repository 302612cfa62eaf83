/*
 * Turns Unity collision callbacks on a character into one report per touching object. Enter and
 * stay pass through the same filter, which skips objects already in the touched set, records the
 * rest and sends a CharacterCollisionInfo to the owner's observer components. An object can be
 * reported again after OnCollisionExit removes it, or after ClearCache, which OnTurnEnd runs at
 * the end of each turn. MarkObjectAsTouched lets other code suppress a report in advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionDetector : MonoBehaviour, ITurnChangeHandler, IComponentInterface
{
    //-------------------------
    // Fields
    //-------------------------
    private bool _ignoreCollisionDetection;
    /// <summary>
    /// Set in Awake to a lookup of the CharacterBase on this same GameObject, which Owner reads
    /// through Get.
    /// </summary>
    private ObjectCache<CharacterBase> _owner;
    private CharacterCollisionInfo _lastCollisionInfo;
    private HashSet<GameObject> _touchedGameObjects = new HashSet<GameObject>();
    
    //-------------------------
    // Properties
    //-------------------------
    public CharacterBase Owner { get { return _owner.Get(); } }
    public CharacterCollisionInfo LastCollisionInfo { get { return _lastCollisionInfo; } }
    public GameObject LastHitGameObject { get { return _lastCollisionInfo == null ? null : _lastCollisionInfo.HitGameObject; } }
    public StageObjectBase LastHitStageObject { get { return _lastCollisionInfo == null ? null : _lastCollisionInfo.HitStageObject; } }
    public CharacterBase LastHitCharacter { get { return _lastCollisionInfo == null ? null : _lastCollisionInfo.HitCharacter; } }
    
    //-------------------------
    // Public methods
    //-------------------------
    public void SetIgnoreCollisionDetection(bool value) {
        _ignoreCollisionDetection = value;
    }
    
    /// <summary>
    /// 他の部分でオブジェクトに当たったと判定させない用マーク
    /// </summary>
    public void MarkObjectAsTouched(GameObject go) {
        _touchedGameObjects.Add(go);
    }
    
    public void ClearCache() {
        _lastCollisionInfo = null;
        _touchedGameObjects.Clear();
    }
    
    public IEnumerator OnTurnStart() {
        yield break;
    }
    
    public IEnumerator OnTurnEnd() {
        ClearCache();
        yield break;
    }
    
    //-------------------------
    // Messages
    //-------------------------
    private void Awake() {
        _owner = new ObjectCache<CharacterBase>(()=>GetComponent<CharacterBase>());
    }
    
    private void OnCollisionEnter(Collision info) {
        OnCollisionStay(info);
    }
    
    private void OnCollisionStay(Collision info) {
        // Drops callbacks that have no contacts. This also keeps
        // CharacterCollisionInfo.GetHitNormal from reading an empty array.
        if(info.contacts.Length <= 0 || info.contacts[0].otherCollider==null) return;
        // While collisions are ignored, the object is not added to the set either. Once ignoring
        // is switched off, the next Stay callback for an object still in contact reports it.
        if(!_ignoreCollisionDetection && !_touchedGameObjects.Contains(info.gameObject))
        {
            _touchedGameObjects.Add(info.gameObject);
            ProcessCollision(new CharacterCollisionInfo(info));
        }
    }
    
    private void OnCollisionExit(Collision info) {
        _touchedGameObjects.Remove(info.gameObject);
    }
    
    //-------------------------
    // Private methods
    //-------------------------
    private void ProcessCollision(CharacterCollisionInfo info) {
        // Stored before any observer runs, so observers can read LastHitGameObject and the related
        // properties inside their callbacks.
        _lastCollisionInfo = info;
            
        // Every collision observer runs before any knock-back observer, and disabled components
        // are skipped in both passes.
        foreach(MonoBehaviour observer in Owner.GetComponents(typeof(ICollisionDetectorObserver)))
        {
            if(!observer.enabled) continue;
            ((ICollisionDetectorObserver)observer).OnCollisionDetected(this, info);
        }
        
        foreach(MonoBehaviour observer in Owner.GetComponents(typeof(IKnockBackObserver)))
        {
            if(!observer.enabled) continue;
            ((IKnockBackObserver)observer).OnCharacterCollisionEnter(info);
        }
    }
}
