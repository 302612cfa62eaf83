/*
 * Prepares the battle music and then, in a coroutine, plays the boss or battle track. Co-op goes
 * to the lobby; solo play restores the saved phase id when resuming and then moves to PARAM_SETUP.
 */
using UnityEngine;
using System.Collections;

public class State_Battle_SetUp : State<BattleManager>
{
    public State_Battle_SetUp()
    {
    }

    public override void OnEnter()
    {
        Sounds.I.PrepareBGM(new System.Collections.Generic.List<BGMClips>() { BGMClips.BGM_Battle_DL, BGMClips.BGM_Skill_DL, BGMClips.BGM_DualSkill_DL }, () => {
            // The coroutine starts only from the prepare callback, so nothing advances until the
            // clips are ready.
            base.StartCoroutine(this.MainLogic());
        });
    }

    IEnumerator MainLogic()
    {
        yield return null;

        if (DataTransferManager.I.IsFirstBattle)
        {
            Sounds.I.PlayBGM(BGMClips.BGM_Boss_DL);
        }
        else
        {
            Sounds.I.PlayBGM(BGMClips.BGM_Battle_DL);
        }
        if (DataTransferManager.I.CoopMode)
        {
            Owner.ChangeState(BATTLE_STATE.LOBBY);
        }
        else
        {
            //ロードしてきたバトルであれば復元を行なう
            if (!string.IsNullOrEmpty(DataTransferManager.I.BattleToken) && !DataTransferManager.I.CoopMode)
            {
                BattleSaveModel playerData = SerializeHelper.Deserialize<BattleSaveModel>(SerializeHelper.BATTLE_SAVE_DATA);
                if (playerData != null)
                {
                    Debug.Log(BattleManager.I.CurrentPhaseId);
                    BattleManager.I.CurrentPhaseId = playerData.PhaseId;
                }

                // The end-of-frame wait happens only on the resume path.
                yield return new WaitForEndOfFrame();
            }

            Owner.ChangeState(BATTLE_STATE.PARAM_SETUP);
            yield return null;
        }
    }
}
