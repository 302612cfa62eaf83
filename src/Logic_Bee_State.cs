/*
 * Sets up the bee's state machine with wait, skill-attack and post-skill-wait states bound to the
 * owner. It marks skill attack as the state to resume into and starts in wait.
 */
using UnityEngine;

public class Logic_Bee_State : Logic_Character_State
{
	public override void Init( CharacterParameter chara ) // 引数の NPC はモンスターの定数
	{
		m_StateManager = new StateManager<STATE, CharacterBase>();

		// 各ステートをステートマネージャーに登録する

		// 待機
		m_StateManager.AddState( STATE.WAIT				, typeof(State_Bee_Wait)			, Owner );

        // スキル攻撃
        m_StateManager.AddState( STATE.SKILL_ATTACK     , typeof( State_Bee_SkillAttack )	, Owner );

        // スキル後のウェイト
        m_StateManager.AddState( STATE.SKILL_WAIT       , typeof( State_Bee_SkillWait )	    , Owner );
		
		// 再開時のステートを前回のものにする
		ResumeState = Logic_Character_State.STATE.SKILL_ATTACK;
		
		// どのステートでもない事を明示＆各種初期化にて初期化時に登録されていないステートを設定しているとエラーで落ちるようにするために使用する「変更」を行う
		m_StateManager.Change( STATE.WAIT );
	}

}
