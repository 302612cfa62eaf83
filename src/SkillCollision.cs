/*
 * Trigger area that first travels along the ground and then widens in place. StartMove goes
 * through INIT to RUNNING, where the area moves away from StartPosition at Velocity. StopMove or
 * StartHit switches to HIT, after which the area grows to MaxScale over LIMIT_JUDGE_TIME seconds
 * and then returns to WAIT. Contacts with a collider whose parent has a CharacterBase go to
 * OnPlayerTriggerEnter in every state.
 */
using UnityEngine;

//拡縮する当たり判定です。
public class SkillCollision : MonoBehaviour
{
    public delegate void TriggerEnterDelegate(Collider collider);
    private float LIMIT_JUDGE_TIME = 2;
    public Vector3 StartPosition = Vector3.zero;
    public Vector3 Velocity = Vector3.zero;
    private Transform m_CacheTrans;
    private SUB_STATE m_SubState;
    private float T;
    public float MaxScale;
    public float Scale;

    public TriggerEnterDelegate OnPlayerTriggerEnter;
    private enum SUB_STATE 
    {
        WAIT,   //待機
        INIT,   //初期化
        RUNNING,//走る
        HIT,    //当たる
        HITTING,//当たり中
        END_HIT,     //当たり終わり
    }

    private void Awake()
    {
        m_SubState = SUB_STATE.WAIT;
        m_CacheTrans = this.transform;
    }

    private void Update()
    {
        switch(m_SubState)
        {
            case SUB_STATE.WAIT:
                break;
            case SUB_STATE.INIT:
                T = 0;
                Scale = 1f;
                m_SubState = SUB_STATE.RUNNING;
                break;
            case SUB_STATE.RUNNING:
                T += Time.deltaTime;
                // The position is recomputed from the elapsed time rather than accumulated, and y
                // stays 0; e.g. StartPosition (0,0,0) and Velocity (2,0,0) give x = 3 after 1.5 s.
                // RUNNING only ends through a call from outside.
                var pos = StartPosition + Velocity*T;
                this.transform.position = new Vector3(pos.x, 0f, pos.z);
                break;
            case SUB_STATE.HIT:
                T = 0;
                m_SubState = SUB_STATE.HITTING;
                break;
            case SUB_STATE.HITTING:
                T += Time.deltaTime;
                // Growth is linear: with MaxScale 4, T = 1 gives Scale 2. The time check comes
                // after scaling, so the last frame can slightly exceed MaxScale (T = 2.01 gives
                // 4.02).
                var r = T / LIMIT_JUDGE_TIME;
                Scale = r * MaxScale;
                this.transform.localScale = new Vector3(Scale, 0f, Scale);
                if(T > LIMIT_JUDGE_TIME){
                    m_SubState = SUB_STATE.END_HIT;
                }
                break;
            case SUB_STATE.END_HIT:
                // Because the callback is cleared here, it must be assigned again before each run.
                // RequestEnd goes straight to WAIT and skips this step.
                OnPlayerTriggerEnter = null;
                m_SubState = SUB_STATE.WAIT;
                break;
        }
    }

    //当たるときのイベント
    private void OnTriggerEnter(Collider info)
    {
        // The CharacterBase is looked up on the parent of the other collider's object, not on that
        // object itself.
        CharacterBase player = info.gameObject.transform.parent.gameObject.GetComponent<CharacterBase>();
       
        if (player != null && OnPlayerTriggerEnter != null)
        {
            OnPlayerTriggerEnter(info);
        }
    }

    //開始
    public void StartMove()
    {
        m_SubState = SUB_STATE.INIT;
    }

    //停止
    public void StopMove()
    {
        m_SubState = SUB_STATE.HIT;
    }

    //ヒット開始!
    public void StartHit()
    {
        this.transform.position = StartPosition;
        m_SubState = SUB_STATE.HIT;
    }

    //終了要請!
    public void RequestEnd()
    {
        m_SubState = SUB_STATE.WAIT;
    }

    //終了！
    public bool IsEnd()
    {
        // WAIT is also the state after Awake, so this returns true before the first StartMove too.
        return m_SubState == SUB_STATE.WAIT;
    }

    //---------property--------------
    public Transform CacheTrans {
        get { return this.m_CacheTrans; }
        set { this.m_CacheTrans = value; }
    }
}
