/*
 * Base for collision objects placed under a character. Start caches the CharacterBase on the
 * parent transform, this object's own Collider and the parent's starting position, and the
 * protected helpers read these cached values. isEqualParent tells whether a collision came from an
 * object under the same parent, and CalcReflectVector mirrors the parent's move direction about a
 * surface normal.
 */
using UnityEngine;

public class BattleCollisionBase : MonoBehaviour {
    
    
    protected Collider m_CacheCollider = null;
    public Collider CacheCollider {
        get { return m_CacheCollider; }
    }
    
    
    protected CharacterBase m_CacheParent = null;
    protected Vector3 m_OldPosition;
    
    private void Start() {        
        if(transform.parent != null) {
            m_CacheParent = transform.parent.GetComponent<CharacterBase>();
        }

        m_CacheCollider = gameObject.GetComponent<Collider>();
        if(m_CacheParent != null && m_CacheParent.CacheTrans != null) {
            m_OldPosition = m_CacheParent.CacheTrans.position;
        }
    }

    /// <summary>
    /// 当たり判定の親が自分と同じ親かどうか
    /// </summary>
    protected bool isEqualParent(Collision info) {
        if(info == null) return false;
        if(m_CacheParent == null) return false;

        var parent = info.gameObject.transform.parent;
        if(parent == null) return false;
        
        // Compares instance IDs, so a match needs the very same parent GameObject, not just one
        // with the same name or data.
        return parent.gameObject.GetInstanceID() == m_CacheParent.gameObject.GetInstanceID();
    }

    /// <summary>
    /// 反射ベクトル計算
    /// </summary>
    protected Vector3 CalcReflectVector(Vector3 normal) {
        // Computes r = d − 2(d·n)n, which mirrors d when n is unit length; e.g. d=(1,0,-1) and
        // n=(0,0,1) give d·n=-1 and r=(1,0,1). Start must have found a parent CharacterBase first.
        return m_CacheParent.Move.MoveDir - 2.0f*Vector3.Dot(m_CacheParent.Move.MoveDir, normal)*normal;
    }

    public void OnCollisionStay( Collision info ) {
    }
}
