/*
 * Swaps the current player for the face menu's chosen one, at once outside co-op and in co-op only
 * when the choice is the matching reserve player, then always returns to TURN_MAIN.
 */
using UnityEngine;

/// <summary>
/// プレイヤーを任意のタイミングで入れ替える場合の処理。
/// コストを消費して入れ替えを行う。
/// </summary>
public class State_Battle_ManualExchangePlayers : State_Battle_Base {
    public State_Battle_ManualExchangePlayers()
        : base() {
    }

    public override void OnEnter() {
        int prevPlayerId = Owner.CurrentPlayer.Id;
        int nextPlayerId = GUIManager.GetMenu<Menu_FaceInGame>().ActiveChangeID;

        // 通信対戦の交代では、サーバー側から通知が来るのを待つ
        if (!CoopManager.I.IsCoop || nextPlayerId == Owner.ChangeUtil.GetReservePlayerIdForCoop(prevPlayerId)) {
            Owner.ChangeUtil.ChangeWithConfirm(prevPlayerId, nextPlayerId, true);
        }

        Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.TURN_MAIN);
    }
}
