using UnityEngine;

public abstract class Logic_Character_State : Logic_Character_Base {
	//------------------------------------------------------
	// 状態一覧
	//------------------------------------------------------
	public enum STATE {
		NONE = -1,		//// 何もしない
		WAIT,			//// 待機
		ATTACK_HOLD,	//// 攻撃保留
		ATTACK_MOVE,	//// 攻撃移動
		ATTACK,			//// 攻撃
		CHARGE,			//// 気溜め
		SLING_WAIT,		//// 投槍待機
		SLING_HOLD,		//// 投槍保留
		SLING_SKILL_END,//// 投槍スキル終了
		ALL_SLING_SKILL,////全投槍スキル
		ALL_SLING_SKILL_END,////全投槍スキル終了
		SKILL_WAIT,		//// スキル待機
		SKILL_ATTACK,	//// スキル攻撃
		DAMAGE,			//// ダメージ
		DIE,			//// 撃破
		TURN,			//// ターン終了後の演出
		RECOVER,		//// 回復
		HIT_BACK,		//// ヒットバック
		INTERRUPT_ATTACK,//// 張り付き攻撃に対する反応
		EXHAUSTED,		//// 疲れた状態
		UNEXHAUSTED,	//// 回復中の移動
		SLEEP_WAIT,		//// 睡眠中
		EATEN_BY_MONSTER ,//怪物べース
		PLAYER_ATTACK_BLADE,// プレイヤー固有アクション　剣
		PLAYER_ATTACK_GLOVE,// プレイヤー固有アクション　グローブ
		PLAYER_ATTACK_HAMMER,// プレイヤー固有アクション　ハンマー
		PLAYER_ATTACK_LANCE,// プレイヤー固有アクション　槍
		PLAYER_ATTACK_ROD,// プレイヤー固有アクション　杖
		PLAYER_CUT_IN,	   //プレイヤーカットイン

		MINI_DRAGON_CHARGE_MOVE, //  ミニドラゴン	ちぢこまり移動
		MINI_DRAGON_CHARGE_ATTACK,//                 ちぢこまり攻撃
		MINI_DRAGON_BREATH_START, //                 ドラゴンを吐く直前
		MINI_DRAGON_BREATH_WAIT, //                  ドラゴンを吐いている最中
		MINI_DRAGON_BREATH_ATTACK,//                 ドラゴンを吐いたとき
		MINI_DRAGON_TAIL_ATTACK,  //                  しっぽで攻撃
		MINI_DRAGON_ROAR,

		GOLEM_CHARGE_MOVE,	//? ゴーレム　チャージ
		GOLEM_CHARGE_ATTACK,
		GOLEM_SMASH_START,   //? ドカドカパンチ　予備動作
		GOLEM_SMASH_WAIT,    //? ドカドカパンチ　パンチ開始
		GOLEM_SMASH_ATTACK,  //? ドカドカパンチ　攻撃

		DRAGON_FIRST_LANDING,	//? ドラゴン　闘技場　好き勝手に着陸するとき
		DRAGON_FLYING_FIRE_BALL,//? 　空飛び攻撃　ファイアブレス
		DRAGON_METEOR,			//? 　空飛び攻撃　メテオ
		DRAGON_TAIL_ATTACK,		//? 　しっぽ攻撃
		DRAGON_FLYING_UP,	//? 飛行　上昇
		DRAGON_FLYING_DOWN,	//? 飛行　下降

		MUSHROOM_JUMP_ATTACK,    //ハテナキノコ　広範囲攻撃
		MUSHROOM_SCATTER_ATTACK, //ハテナキノコ　前方散開攻撃
		MUSHROOM_EXPLOSION_ATTACK,//ハテナキノコ　爆砕

		UNDEAD_KNIGHT_CHARGE,	//デッドナイト　突進
		UNDEAD_KNIGHT_ATTACK,	//デッドナイト　攻撃
		UNDEAD_KNIGHT_RESURRECT,//デッドナイト　復活

		FROG_JUMP_ATTACK,	//カエルおばけ　飛びかかり攻撃
		FROG_BUBBLE_ATTACK,	//カエルおばけ　バブル攻撃
		FROG_TONGUE_ATTACK,	//カエルおばけ　舌攻撃
		FROG_TONGUE_ATTACK_WARNING,	//カエルおばけ　舌攻撃　警告演出
		FROG_SLEEP,			//カエルおばけ　寝る
		FROG_SLEEP_WAIT,	//カエルおばけ　寝て待機

		MAX_NUM
	};

	public event System.EventHandler StateChanged;
	
	protected StateManager<STATE,CharacterBase> m_StateManager;

	public STATE Current {
		get {
			// Returns NONE until a state manager has been assigned.
			return m_StateManager != null ? m_StateManager.CurrentStateNo : STATE.NONE;
		}
	}
	
	public STATE Prev {
		get { return m_StateManager.PrevStateNo; }
	}
	
	/// <summary>
	/// Despite the name this checks the current state, not the previous one.
	/// </summary>
	public bool IsPrevAttack() {
		return Current == STATE.ATTACK ||
			Current == STATE.ATTACK_MOVE ||
			Current == STATE.SKILL_ATTACK ||
			Current == STATE.PLAYER_ATTACK_BLADE ||
			Current == STATE.PLAYER_ATTACK_GLOVE ||
			Current == STATE.PLAYER_ATTACK_HAMMER ||
			Current == STATE.PLAYER_ATTACK_LANCE ||
			Current == STATE.PLAYER_ATTACK_ROD;
	}

	public virtual bool IsStationary {
		get {
			// These states count as stationary outright; any other state is stationary only if its
			// class carries StationaryStateAttribute.
			if (Current == STATE.NONE ||
				Current == STATE.SKILL_WAIT ||
				Current == STATE.SLEEP_WAIT ||
				Current == STATE.DIE)
			{
				return true;
			}
			var state = m_StateManager.GetState(m_StateManager.CurrentStateNo);
			return state.GetType().HasAttribute<StationaryStateAttribute>(false);
		}
	}

	public readonly STATE DAMAGED_DIED_STATE = STATE.DIE;
	STATE m_ResumeState = STATE.NONE;
	public STATE ResumeState {
		set { m_ResumeState = value; }
	}

	public override void Init(CharacterParameter parameter) {
	}

	public void Change(STATE state) {
		// Re-entering the current state is ignored, so neither the UI refresh nor StateChanged
		// fires.
		if (Current == state) {
			return;
		}
		
		// NONE is never entered through Change; it is only the value reported before a manager
		// exists.
		if (state == STATE.NONE) {
			return;
		}
		
		m_StateManager.Change(state);
		// The face UI is refreshed before listeners are told of the change.
		GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
		OnStateChanged(System.EventArgs.Empty);
	}

	public void Resume() {
		// Does nothing unless a resume state has been set; the stored value is not cleared after
		// resuming.
		if (m_ResumeState == STATE.NONE) {
			return;
		}
		
		Change(m_ResumeState);
	}

	protected virtual void OnStateChanged(System.EventArgs e) {
		if (StateChanged != null) {
			StateChanged(this, e);
		}
	}
}
