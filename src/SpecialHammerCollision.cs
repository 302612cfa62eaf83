/*
 * Hammer hit area. StartCollision enables its SphereCollider, which then widens up to MaxScale
 * over LIMIT_JUDGE_TIME seconds and forwards character trigger contacts only while growing. When
 * time runs out, it fires OnCollisionEnd, clears OnCollisionEnd and OnPlayerTriggerEnter, disables
 * the collider, and stays in END_HIT for one Update before returning to WAIT.
 */
using UnityEngine;

// ハンマー用の当たり判定
public class SpecialHammerCollision : SpecialCollision {
    private enum SUB_STATE {
        WAIT = 0,
        START,
        HITTING,
        END_HIT
    }

    private float LIMIT_JUDGE_TIME = 2;
    private SUB_STATE m_SubState = SUB_STATE.WAIT;
    private float T;
    private float m_Scale;
    private SphereCollider m_CacheCollider;
    private float m_MaxScale;
    public float MaxScale {
        get { return this.m_MaxScale; }
        set { this.m_MaxScale = value; }
    }

    private void Update() {
        // The collider is fetched on the first Update, and both START and the end of HITTING use
        // it, so this object needs a SphereCollider.
        if(this.m_CacheCollider == null) {
            this.m_CacheCollider = base.GetComponent<SphereCollider>();
        }

        switch(this.m_SubState) {
        case SUB_STATE.WAIT:
            break;
        case SUB_STATE.START:
            this.T = 0f;
            this.m_CacheCollider.enabled = true;
            this.m_SubState = SUB_STATE.HITTING;
            break;
        case SUB_STATE.HITTING:
            this.T += Time.deltaTime;
            var r = this.T / LIMIT_JUDGE_TIME;
            this.m_Scale = r * this.MaxScale;
            this.CacheTrans.localScale = new Vector3(this.m_Scale, 0f, this.m_Scale);
            if(this.T > LIMIT_JUDGE_TIME) {
                this.m_SubState = SUB_STATE.END_HIT;
                if(this.OnCollisionEnd != null) {
                    this.OnCollisionEnd();
                    this.OnCollisionEnd = null;
                }
                this.OnPlayerTriggerEnter = null;
                this.m_CacheCollider.enabled = false;
            }
            break;
        case SUB_STATE.END_HIT:
            this.m_SubState = SUB_STATE.WAIT;
            break;
        }
    }

    //当たるときのイベント
    private void OnTriggerEnter(Collider info) {
        CharacterBase player = info.gameObject.transform.parent.gameObject.GetComponent<CharacterBase>();
        if(player != null && this.OnPlayerTriggerEnter != null && this.m_SubState == SUB_STATE.HITTING) {
            this.OnPlayerTriggerEnter(info);
        }
    }

    public override void StartCollision() {
        this.m_SubState = SUB_STATE.START;
    }

    public override void StopCollision() {
        // Goes straight to WAIT without disabling the collider or clearing the callbacks.
        this.m_SubState = SUB_STATE.WAIT;
    }

    public override bool IsEnd() {
        // This is true only during END_HIT, which lasts a single Update, so a caller polling it
        // must check every frame.
        return this.m_SubState == SUB_STATE.END_HIT;
    }
}
