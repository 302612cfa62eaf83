/*
 * Ground circle that marks one stone landing point and carries an indicator effect; Init must run
 * before Remove.
 */
using UnityEngine;

public class GolemAttackRange : MonoBehaviour {
    public Transform CacheTrans;
    EffectBase m_Effect;
	// Use this for initialization
	void Awake () 
    {
        CacheTrans = transform;
        var mng = Singleton<EffectManager>.I;
        mng.LoadEffect( mng.EffectParam.Golem_Stone_Indigator , 1 );
	}
    public void Init(){
        var mng = Singleton<EffectManager>.I;
        m_Effect = mng.CreateEffect( mng.EffectParam.Golem_Stone_Indigator , CacheTrans.position );
        // Parenting makes the effect follow the circle's position and its scale tween.
        m_Effect.CacheTrans.parent = CacheTrans;
    }
    public void Remove(){
        // The effect is detached first so that destroying this object does not take the effect
        // with it; the effect manager destroys it instead.
        m_Effect.CacheTrans.parent = null;
        Singleton<EffectManager>.I.DestroyEffect( m_Effect );
        Destroy(gameObject);
    }
}
