/*
 * Decides how a phase ended and moves the battle on: to the next phase, to the quest-clear flow,
 * or straight to BATTLE_END. OnEnter locks input, clears the turn list and picks a sub-state once;
 * Update acts on that sub-state and then sets WAIT so each outcome starts only once. The
 * next-phase coroutine plays the victory animation, waits for it and for drop items, removes
 * enemies and gimmicks, advances CurrentPhaseId, enters ENEMY_SETUP and notifies each character's
 * IPhaseEndHandler components. The clear coroutine deletes saved battle data, waits for the clear
 * animation and drops, then ends the battle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class State_Battle_PhaseEnd : State_Battle_Base
{
    private NewBattleCamera battleCamera;
    private Menu_FaceInGame menu;

    public override void OnEnter()
    {
        menu = GUIManager.GetMenu<Menu_FaceInGame>();
        battleCamera = Singleton<BattleManager>.I.BattleCamera;
        // The outcome is judged once on entry; Update only acts on the stored value.
        m_SubState = JadgeState();
        Singleton<InputManager>.I.InputLock.Lock("LOCK_BETWEEN_PHASES");

        // ターンリストを閉じる際、ターンリスト内のアイテムを削除する
        GUIManager.GetMenu<Menu_TurnList>().Close("None");
        GUIManager.GetMenu<Menu_TurnList>().ClearListItems();
    }


    private SUB_STATE JadgeState()
    {
        SUB_STATE result;
        // バトルの強制終了（初回バトル用）
        if (Singleton<DataTransferManager>.I.IsFirstBattle && 6 <= Owner.TurnNo)
        {
            result = SUB_STATE.FORCE_END;
        }
        // バトルの勝利
        else if (StageObjectUtils.Alive(Owner.StageObjectManager.Players).Any() && Owner.IsBattleEnd)
        {
            result = SUB_STATE.WIN_FINALPHASE;
        }
        else if (StageObjectUtils.Alive(Owner.StageObjectManager.Players).Any() && !Owner.IsBattleEnd)
        {
            result = SUB_STATE.WIN_CURRENTPHASE;

        }
        else
        {
            result = SUB_STATE.LOSE;
        }
        return result;

    }

    void Update()
    {
        // Every handled case sets WAIT, so its coroutine or state change is started only once;
        // WAIT and FINISH fall to default and do nothing.
        switch (m_SubState)
        {
            case SUB_STATE.WIN_FINALPHASE:
                // The cleared flag is set true before the clear flow and false on defeat.
                Singleton<SceneManager>.I.m_IsCleared = true;
                StartCoroutine(IEReadyToBattleEnd());
                m_SubState = SUB_STATE.WAIT;
                break;
            case SUB_STATE.WIN_CURRENTPHASE:
                StartCoroutine(IEReadyToNextPhase());
                m_SubState = SUB_STATE.WAIT;
                break;
            case SUB_STATE.LOSE:
                Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Battle_QuestDefeat);
                Singleton<SceneManager>.I.m_IsCleared = false;
                Owner.ChangeState(BATTLE_STATE.BATTLE_END);
                m_SubState = SUB_STATE.WAIT;
                break;
            case SUB_STATE.FORCE_END://強制終了時のバトル終了
                Owner.ChangeState(BATTLE_STATE.BATTLE_END);
                m_SubState = SUB_STATE.WAIT;
                break;
            default:
                break;
        }
    }

    private IEnumerator IEReadyToNextPhase()
    {// 次のフェーズへの移動準備
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Battle_PhaseVictory);
        yield return new WaitForEndOfFrame();
        Singleton<BattleManager>.I.VictoryAnimation.Play();

        // Waits until both the victory animation has finished and the drop-item lock is released.
        while (Singleton<BattleManager>.I.VictoryAnimation.IsPlaying() || Singleton<DropItemManager>.I.DropItemLocker.IsLocked)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        menu.Close("None");
        Singleton<BattleManager>.I.EffectCamera.StartPhaseMove(true, null, 1f);

        // Enemies and gimmicks are removed before CurrentPhaseId is advanced, so ENEMY_SETUP
        // spawns the next phase onto an emptied stage.
        this.RemoveEnemy();
        this.RemoveStageGimmicks();

        // 次フェーズの初期化
        Owner.CurrentPhaseId++;

        Owner.ChangeState(BATTLE_STATE.ENEMY_SETUP);

        // フェーズが終了したことを、キャラクターの全ハンドラーに伝える
        IEnumerable<IPhaseEndHandler> handlers = Owner.StageObjectManager.Characters.SelectMany(chara => chara.GetComponents(typeof(IPhaseEndHandler)).Cast<IPhaseEndHandler>(), (chara, handler) => handler);

        foreach (IPhaseEndHandler handler in handlers)
        {
            handler.OnPhaseEnd();
        }
    }

    /// <summary>
    /// ゲーム終了（クエストクリア）へのフロー
    /// </summary>
    /// <returns></returns>
    private IEnumerator IEReadyToBattleEnd()
    {// 各フェーズのイベントを終了

        Singleton<Sounds>.I.FadeOutBGM(2f, null, true);
        Singleton<Sounds>.I.PlayBattleSE(Singleton<Sounds>.I.SEParameter.Battle_QuestVictory);

        // クエストをクリアしたらPlayPrefを消す。
        PlayerPrefs.DeleteKey(SerializeHelper.BATTLE_SAVE_DATA);
        PlayerPrefs.DeleteKey(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA);

        Singleton<BattleManager>.I.ClearAnimation.Play();
        while (Singleton<BattleManager>.I.ClearAnimation.IsPlaying() || Singleton<DropItemManager>.I.DropItemLocker.IsLocked)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        menu.Close("None");
        Owner.ChangeState(BATTLE_STATE.BATTLE_END);
    }

    private void RemoveEnemy()
    {
        // 再配置を行うため、敵は一旦全て削除する
        foreach (CharacterBase enemy in Owner.StageObjectManager.NonPlayers.ToArray())
        {
            // Destroy takes effect at the end of the frame, but the object leaves the manager at
            // once.
            Destroy(enemy.gameObject);
            Owner.StageObjectManager.RemoveStageObject(enemy);
        }

        foreach (CharacterBase chara in Owner.StageObjectManager.Characters)
        {// 全キャラのスピードカウンターをリセット
            // Speed counters restart for the characters that remain, so the next phase starts from
            // reset counters.
            chara.SpeedCounter.Reset();
        }
    }

    private void RemoveStageGimmicks()
    {
        foreach (StageGimmickBase gimmick in Owner.StageObjectManager.Gimmicks.ToArray())
        {
            // Gimmicks whose objects are already destroyed fail this check and are skipped.
            if (gimmick)
            {
                Destroy(gimmick.gameObject);
                Owner.StageObjectManager.RemoveStageObject(gimmick);
            }
        }
    }
    #region サブステート
    enum SUB_STATE
    {
        WIN_FINALPHASE,
        WIN_CURRENTPHASE,
        LOSE,
        WAIT,
        FINISH,
        FORCE_END,
    }
    /// <summary>
    /// Stays at WAIT once an outcome has been handled.
    /// </summary>
    SUB_STATE m_SubState;
    #endregion //サブステート

}
