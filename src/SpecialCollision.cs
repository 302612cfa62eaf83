/*
 * Abstract base for special hit areas: subclasses time themselves between StartCollision and
 * StopCollision, report completion through IsEnd, and use the shared delegates; Awake caches the
 * transform.
 */
using UnityEngine;

// このゲームで使う特殊な当たり判定基本クラス
public abstract class SpecialCollision : MonoBehaviour {
    public delegate void CollisionDelegate(Collider collider);
    public CollisionDelegate OnPlayerTriggerEnter;
    public CollisionDelegate OnPlayerTriggerStay;
    public System.Action OnCollisionEnd;

    public abstract void StartCollision();
    public abstract void StopCollision();
    public abstract bool IsEnd();

    protected Transform m_CacheTrans;
    public Transform CacheTrans {
        get { return this.m_CacheTrans; }
        set { this.m_CacheTrans = value; }
    }

    private void Awake() {
        this.m_CacheTrans = this.transform;
    }

}
