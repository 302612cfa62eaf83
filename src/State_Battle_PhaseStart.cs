/*
 * Runs the start of each battle phase as a small per-frame sub-state machine. OnEnter saves solo
 * progress, may preload boss music and sets a speed priority for players when enemies may not
 * strike first. Update then plays the phase camera move, opens the monster list and waits two
 * seconds. In co-op it also applies the phase clear bonus, which may heal, revive and reposition
 * players, and then it changes the battle state to TURN_SETUP. m_SubState is shared by Update and
 * the camera and timer callbacks: WAIT parks Update until a callback moves it on. OnExit closes
 * the monster list and releases the between-phases input lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Message;

public class State_Battle_PhaseStart : State_Battle_Base
{
	/// <summary>
	/// Update does nothing in WAIT, which holds the state while a camera or timer callback is
	/// pending; EFFECT, OPEN_MONSTERLIST and REVIE_DIED_PLAYER_FOR_COOP each act on a single frame
	/// and then move on.
	/// </summary>
	enum SUB_STATE
	{
		WAIT,
		EFFECT, //エフェクトを出している
		FINISH, //終わった
		OPEN_MONSTERLIST, //モンスターリストを出している
		WAIT_MONSTERLIST, //モンスターリストを出し終わった
        REVIE_DIED_PLAYER_FOR_COOP,
	};
	/// <summary>
	/// OnEnter sets this to EFFECT; both Update and the delayed callbacks write it.
	/// </summary>
	SUB_STATE m_SubState;

    float phaseDialogDuration = 2.2f;

	public State_Battle_PhaseStart()
	{
	}

    /// <summary>
    /// Returns without saving in co-op (either flag) or in a first battle. Otherwise it dumps every
    /// player, the phase id to resume from, the token, the quest info, the optional tutorial flag
    /// and the face menu's reward counts, and serializes them under BATTLE_SAVE_DATA, which
    /// State_Battle_SetUp reads back.
    /// </summary>
    private void SaveBattleData()
    {
        if (CoopManager.I.IsCoop)
        {
            return;
        }

        if (DataTransferManager.I.CoopMode)
        {
            return;
        }

        if (DataTransferManager.I.IsFirstBattle)
        {
            return;
        }

        BattleSaveModel model = new BattleSaveModel();

        List<PlayerStatus> playerList = new List<PlayerStatus>();
        foreach (Player player in StageObjectManager.I.Players)
        {
            playerList.Add(new PlayerStatus(player.Id, Restoration.DumpGameObject(player.gameObject)));
        }

        model.PlayerStatus = playerList;
        // For example, at the start of phase 1 this saves 2, and State_Battle_SetUp writes that
        // value into CurrentPhaseId when the battle is resumed.
        model.PhaseId = BattleManager.I.CurrentPhaseId + 1; // 現在のフェーズが終わった時点で次のフェーズから開始させたいので + 1 にしておく
        model.Token = DataTransferManager.I.BattleToken;
        model.QuestInfo = DataTransferManager.I.QuestInfo;

        // With no BattleData, TutorialFlag keeps its default value.
        if (DataTransferManager.I.BattleData != null)
        {
            model.TutorialFlag = DataTransferManager.I.BattleData.tutorialFlag;
        }

        // If the face menu isn't found, RewardInfo stays unset. Note the mapping as written:
        // materialCount goes to ItemNum and itemCount goes to EquipNum.
        Menu_FaceInGame menu = GUIManager.GetMenu<Menu_FaceInGame>();
        if (menu != null)
        {
            QuestRewardStatus reward = new QuestRewardStatus();
            reward.CoinNum = menu.MoneyCount;
            reward.ItemNum = menu.materialCount;
            reward.EquipNum = menu.itemCount;
            model.RewardInfo = reward;
        }

        SerializeHelper.Serialize<BattleSaveModel>(SerializeHelper.BATTLE_SAVE_DATA, model);
    }

	public override void OnEnter()
	{
		m_SubState = SUB_STATE.EFFECT;
        // The save happens at every phase start, before any effect plays.
        SaveBattleData();

        // At battle end, the boss-specific track and the result track are prepared together, and
        // the boss track plays only once they are ready.
        if (Owner.IsBattleEnd)
        {
            BGMClips req_bgm = BGMClipPair.GetBGMByBoss(Owner.GetMainMonster());
            Sounds.I.PrepareBGM(
                new List<BGMClips>() { req_bgm, BGMClips.BGM_Result_DL }, () =>
                {
                    Sounds.I.PlayBGM(req_bgm);
                });
        }

        // The setting is read from the current phase's data, and every player gets the same
        // priority value.
        if (!Owner.BattleData.Phases[Owner.CurrentPhaseId].AllowEnemyFirstAttack)
        {
            foreach (Player player in StageObjectManager.I.Players)
            {
                player.SpeedCounter.Priority = 18;
            }
        }
    }

	// Update is called once per frame
	void Update ()
	{
		switch(m_SubState)
		{
		// The camera's completion callback moves the state on to OPEN_MONSTERLIST, so WAIT keeps
		// Update idle until then.
		case SUB_STATE.EFFECT:
			//フェーズステートのエフェクトを出す
			OnStartEffectCamera();
			m_SubState = SUB_STATE.WAIT;
			break;

		case SUB_STATE.OPEN_MONSTERLIST:
			//フェーズステートのモンスターリストエフェクトを出す
			GUIManager.GetMenu<Menu_MonsterList>().Open("None");
			m_SubState = SUB_STATE.WAIT_MONSTERLIST;
            break;

		// The state is set to WAIT in the same frame, so the two-second timer is scheduled only
		// once. Without that, a new timer would start every frame. When the timer fires, it
		// replaces WAIT with the co-op bonus state or with FINISH.
		case SUB_STATE.WAIT_MONSTERLIST:
            // 2秒後にFinishする
            this.InvokeAfterSeconds(2.0f, () =>
            {
                if(CoopManager.I.IsCoop)
                    m_SubState = SUB_STATE.REVIE_DIED_PLAYER_FOR_COOP;
                else
				    m_SubState = SUB_STATE.FINISH;
            });
			m_SubState = SUB_STATE.WAIT;
            break;

        case SUB_STATE.REVIE_DIED_PLAYER_FOR_COOP:
            PhaseClearBonusForCoop();
            m_SubState = SUB_STATE.FINISH;
            break;

		// ChangeState leaves this state, and that triggers OnExit.
		case SUB_STATE.FINISH:
			//ステートを変更する
			Owner.ChangeState(BATTLE_STATE.TURN_SETUP);
			break;
		}
	}

    #region フェーズクリアバフ
    /// <summary>
    /// Returns early outside co-op, at phase id 0 or below, or when no player is below half HP. In
    /// that case nothing is healed or revived. When the bonus applies, it heals, revives, clears
    /// the death list, repositions players, refreshes the UI and shows a dialog.
    /// </summary>
    private void PhaseClearBonusForCoop()
    {
        if (!CoopManager.I.IsCoop)
        {
            return;
        }

        if (BattleManager.I.CurrentPhaseId <= 0)
        {
            return;
        }

        bool halfHPPlayerExistence = StageObjectManager.I.Players.Where((player) =>
        {
            // The float casts avoid integer division. For example, 300/1000 gives 0.3 here, where
            // integer division would give 0.
            float rate = (float)player.Status.HP / (float)player.Status.MaxHP;
            if (rate < 0.5f)
            {
                return true;
            }
            return false;
        }).ToArray().Any();

        if (!halfHPPlayerExistence)
        {
            return;
        }
        
        foreach (Player player in StageObjectManager.I.Players)
        {
            float rate = (float)player.Status.HP / (float)player.Status.MaxHP;
            if (rate < 0.5f)
            {
                //現在のHPが半分未満なら回復
                player.Status.HP = player.Status.MaxHP/2;
                player.UI.HpRing.SetHPImmediate(0.5f);
            }

            // This check is separate from the HP check, so a dead player below half HP is both
            // healed and revived.
            if (player.Status.IsDie)
            {
                //戦闘不能なら復活させる
                player.Status.IsDie = false;
                player.Buff.ClearBuff();
                player.State.Change(Logic_Character_State.STATE.WAIT);
                {
                    player.CacheAnimator.SetBool(AnimatorHashes.GetHash("Dead"), false);

                    // Only players whose ring is among the face menu's non-reserve rings have
                    // their object, effects and collider turned back on.
                    bool needReactivation =
                        GUIManager.GetMenu<Menu_FaceInGame>().CurrentNonReserveRings
                            .Select((r) => r.Player)
                            .Contains(player);

                    if (needReactivation)
                    {
                        player.gameObject.SetActive(true);

                        player.Effect.ContinueRecovery();
                        player.UI.SetAttackBaseEffect(false);
                        
                        player.CacheCollider.enabled = true;
                    }
                }
            }
        }

        Owner.CurrentDiePlayerList.Clear();

        int count = 0;
        // Location slots are filled in order of player Id, and only for players with a visible
        // ring. At most two are placed. For example, Ids 3, 1 and 2 all shown put 1 in slot 0 and
        // 2 in slot 1, and leave 3 where it is.
        LocationParameter[] locationOption = Owner.BattleData.Phases[Owner.CurrentPhaseId].GetPlayerLocations();
        
        foreach (Player player in StageObjectManager.I.NonReservePlayers.OrderBy(player => player.Id))
        {
            if(count >= 2)
            {
                break;
            }

            bool existence =
                    GUIManager.GetMenu<Menu_FaceInGame>().CurrentNonReserveRings
                        .Select((r) => r.Player)
                        .Contains(player);

            if (existence)
            {
                player.CacheTrans.position = locationOption[count].Position;
                // Quaternion.AngleAxis takes degrees, so Rotation is applied in degrees around the
                // up axis.
                player.CacheTrans.rotation = UnityEngine.Quaternion.AngleAxis(locationOption[count].Rotation, UnityEngine.Vector3.up);

                count++;
            }
        }

        // The UI is refreshed after the HP and revive changes so the rings match them.
        GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
        
        // The bonus dialog opens one second later with an empty action.
        this.InvokeAfterSeconds(1.0f, () => {
            GUIManager.GetMenu<Menu_ActionDialog>().OnOpenWithAction(
                ()=>{}, null,
                GameString.GetString(Common_msg.PHASE_CLEAR_BONUS_TITLE, -1),
                GameString.GetString(Common_msg.PHASE_CLEAR_BONUS_BODY, -1));
        });
    }
    #endregion

	/// <summary>
	/// The completion callback moves the state to OPEN_MONSTERLIST, swaps the phase dialog for the
	/// face UI, and in co-op opens emotes and the lower UI. The phase dialog opens at once unless
	/// this is the first battle.
	/// </summary>
	private void OnStartEffectCamera()
	{
        // 制作上の都合でフェーズメニューの終了時点を合わせるためにエフェクトの時間は変更しない
        Singleton<BattleManager>.I.EffectCamera.StartPhaseMove(
            true,
            () => {
                m_SubState = SUB_STATE.OPEN_MONSTERLIST;
                GUIManager.GetMenu<Menu_PhaseDialog>().Close();
                GUIManager.GetMenu<Menu_FaceInGame>().Open();

                if (CoopManager.I.IsCoop)
                    GUIManager.GetMenu<Menu_EmoteSelect>().Open();

                if (CoopManager.I.IsCoop)
                    AllSlingUI.I.LowerUI.gameObject.SetActive(true);
            }, 1.0f);

        if (!DataTransferManager.I.IsFirstBattle)
        {
            ShowPhaseDialog();
        }
	}

    private void ShowPhaseDialog()
    {
        int currentPhaseIndex = Singleton<BattleManager>.I.CurrentPhaseId;
        GUIManager.GetMenu<Menu_PhaseDialog>().Open();
        // The indicator gets the current phase index and the battle data.
        GUIManager.GetMenu<Menu_PhaseDialog>().SetPhaseIndicator(currentPhaseIndex, Owner.BattleData);
    }

	/// <summary>
	/// Calls WipeStart(true) on the first WipeEffector in each character's children, and skips
	/// characters that have none.
	/// </summary>
	private void StartWipeEffects()
	{
		foreach(CharacterBase character in Owner.StageObjectManager.Characters)
		{
			if(character.gameObject.GetComponentInChildren<WipeEffector>() != null)
			{
				character.gameObject.GetComponentInChildren<WipeEffector>().WipeStart(true);
			}
		}
	}

	public override void OnExit()
	{
        // Resets ATB only when a tutorial is active and its current queue entry asks for it.
        if (TutorialManager.I.TutorialEnabled &&
            TutorialManager.I.CurrentQueue.needResetATB)
        {
            TutorialManager.I.ResetCharacterATB();
        }

		GUIManager.GetMenu<Menu_MonsterList>().Close("None");

		// Releases the input lock held under the LOCK_BETWEEN_PHASES key.
		Singleton<InputManager>.I.InputLock.Unlock("LOCK_BETWEEN_PHASES");
	}
}
