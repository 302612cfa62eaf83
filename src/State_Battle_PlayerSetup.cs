/*
 * Spawns the party when the battle enters player setup and waits until spawning is done. It then
 * zeroes each character's local position and switches to WAIT. On exit it initializes the face
 * menu.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class State_Battle_PlayerSetup : State<BattleManager>
{

	public State_Battle_PlayerSetup()
	{
	}

	public override void OnEnter()
	{
        base.StartCoroutine(CreatePlayer());
	}

	IEnumerator CreatePlayer()
	{
		//プレイヤーと味方を生成する
		Owner.StageObjectManager.CreatePlayers();

		//プレイヤー(味方)が生成されるまで待つ
		while(StageObjectManager.I.Players.Count() + DataTransferManager.I.AssistCharacters.Count <
            Owner.BattleData.Phases[Owner.CurrentPhaseId].Characters.Count + DataTransferManager.I.AssistCharacters.Count)
        {
            yield return null;
		}

        // 生成が遅いキャラクター対策
        yield return new WaitForSeconds(0.15f);

        List<GameObject> players = new List<GameObject>();
        // Every character is reset, not only players.
        players.AddRange(StageObjectManager.I.Characters.Select((character) => character.gameObject));

        players.ForEach((o) => { 
            o.transform.localPosition = Vector3.zero;
        });

        //待機ステートに遷移する
        Owner.ChangeState(BATTLE_STATE.WAIT);
	}

	public override void OnExit()
	{
		GUIManager.GetMenu<Menu_FaceInGame>().Initialize();
    }

}
