/*
 * Bee skill-attack state. On first entry it builds a sub-state manager holding the normal-attack
 * and worker-calling sub-states; the null check keeps later entries from rebuilding it.
 */
using UnityEngine;

public class State_Bee_SkillAttack : State<CharacterBase>
{
    private enum ATTACK_TYPE
    {
        NORMAL_ATTACK = 0,
        CALL_WORKER_ATTACK = 1,
    }

    public override void OnEnter()
    {
        if (m_SubStateManager == null)
        {
            m_SubStateManager = new StateManager<SUB_STATE, CharacterBase>();

            // 攻撃
            m_SubStateManager.AddState(SUB_STATE.NORMAL_ATTACK, typeof(SubState_Bee_NormalAttack), Owner);

            // ビーを呼び戻す
            m_SubStateManager.AddState(SUB_STATE.CALL_WORKER_ATTACK, typeof(SubState_Bee_CallWorker), Owner);
        }
    }
	
	private enum SUB_STATE
	{
		WAIT			= 0,
		NORMAL_ATTACK	= 1,
		CALL_WORKER_ATTACK	= 2,
	}
	
	private StateManager<SUB_STATE, CharacterBase> m_SubStateManager;
}
