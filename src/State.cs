/*
 * Finite-state machine in which each state is a component on its owner's GameObject, enabled only
 * while it is current. AddState attaches and disables a state. Change exits and disables the
 * current state, then enables and enters the next, keeping the state it left as the previous one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステート基底クラス
/// </summary>
/// <typeparam name="T"> このState編とに持つ所有者 </typeparam>
public class State<T> : MonoBehaviour
{
    private T m_Owner;

    public T Owner
    {
        set { m_Owner = value; }
        get { return m_Owner; }
    }

    public virtual void OnAddState()            { }
    public virtual void OnEnter()               { }
    public virtual void OnExit()                { }
}

/// <summary>
/// ステートマシンクラス
/// </summary>
/// <typeparam name="T_NUMBER">Stateの名前で使う</typeparam>
/// <typeparam name="T_OWNER">Stateの所有者</typeparam>
[System.Serializable]
public class StateManager<T_NUMBER, T_OWNER> where T_OWNER : MonoBehaviour
{
    private T_NUMBER m_CurrentStateNo;
    private T_NUMBER m_PrevState;
    private readonly Dictionary<T_NUMBER, State<T_OWNER>> m_StateList = new Dictionary<T_NUMBER, State<T_OWNER>>();

    public void AddState(T_NUMBER state_no, System.Type type, T_OWNER owner)
    {
        var state = owner.gameObject.AddComponent(type) as State<T_OWNER>;
        if (state == null) { Debug.LogError("State is Null!!!"); return; }
        state.Owner = owner;
        // Runs once at registration, before the state is disabled and before any OnEnter.
        state.OnAddState();
        state.enabled = false;
        
        // Dictionary.Add throws on a number already registered.
        m_StateList.Add(state_no, state);
    }


    public void Change(T_NUMBER state_no)
    {
        // The current number starts as T_NUMBER's default, so if a state is registered under that
        // value, the first Change calls its OnExit though it was never entered.
        if (m_StateList.ContainsKey(m_CurrentStateNo))
        {
            var before_state = m_StateList[m_CurrentStateNo];
            if (before_state != null)
            {
                before_state.OnExit();
                before_state.enabled = false;
                m_PrevState = m_CurrentStateNo;
            }
        }

        // An unregistered target leaves the old state exited and the current number unchanged, so
        // no state is active.
        if (m_StateList.ContainsKey(state_no))
        {
            m_CurrentStateNo = state_no;
            var after_state = m_StateList[m_CurrentStateNo];
            if (after_state != null)
            {
                after_state.enabled = true;
                after_state.OnEnter();
            }
        }
    }

    public T_NUMBER CurrentStateNo { get { return m_CurrentStateNo; } }
    public T_NUMBER PrevStateNo { get { return m_PrevState; } }
    public State<T_OWNER> GetState(T_NUMBER no) { return m_StateList[no]; }
}
