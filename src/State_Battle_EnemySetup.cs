/*
 * Spawns the current phase's monsters, loads their resources, places the living non-reserve
 * players, then hands control to PHASE_START. OnEnter starts Initialize, which first runs
 * CreateEnemy: that coroutine instantiates each monster with a frozen rigidbody, gathers its load
 * commands, and passes a callback to ResourceManager.Load that merges the loaded holders into the
 * owner's shared LoadedResources, attaches model and animator holders, then unfreezes, initialises
 * and registers every monster before building groups. Player positions come from the same phase's
 * player locations, matched by index. If the loading camera is active, the state change waits for
 * its stop callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class State_Battle_EnemySetup : State_Battle_Base
{
	public State_Battle_EnemySetup ()
	{
	}

	private void Start ()
	{
	}

	public override void OnEnter ()
	{
		// Setup runs as a coroutine so CreateEnemy can yield across frames before players are
		// placed.
		base.StartCoroutine (this.Initialize ());
	}

	private System.Collections.IEnumerator Initialize ()
	{
		// Players are positioned only after the CreateEnemy coroutine has finished.
		yield return base.StartCoroutine (this.CreateEnemy ());
		this.InitPlayerPosition ();
                Singleton<GUIManager>.I.DispConnecting(false, false);
		// While the loading camera is shown, PHASE_START is entered from its stop callback;
		// otherwise the change happens at once.
		if (Singleton<BattleManager>.I.CurrentCamera == BattleManager.CAMERA.LOADING) {
			Singleton<BattleManager>.I.LoadingCamera.OnStop (delegate {
				this.Owner.ChangeState (BATTLE_STATE.PHASE_START);
			});
		} else {
			this.Owner.ChangeState (BATTLE_STATE.PHASE_START);
		}
		yield break;
	}

	private System.Collections.IEnumerator CreateEnemy ()
	{
		// Waits one frame before reading the phase data.
		yield return null;
		if (this.Owner.CurrentPhaseId >= this.Owner.BattleData.Phases.Count) {
			Debug.LogError ("Error! index over!!! : " + this.Owner.CurrentPhaseId + "/" + this.Owner.BattleData.Phases.Count);
		}
		PhaseData phase = this.Owner.BattleData.Phases [this.Owner.CurrentPhaseId];
		List<LoadCommand> list = new List<LoadCommand> ();
		List<KeyValuePair<Monster, MonsterParameter>> enemyList = new List<KeyValuePair<Monster, MonsterParameter>> ();
		foreach (Character character in phase.GetMonsterList()) {
			// The level is the phase level plus the character's own offset, e.g. a phase level of
			// 10 with offset 2 asks for a level 12 parameter.
			MonsterParameter param = Singleton<BattleManager>.I.ParameterIndex.GetMonsterParameter (character.Monster, phase.MonsterLevel + character.LevelOffset, character.VariationNo);
			// In the first battle, dragon and slime parameters are replaced by the tutorial assets
			// loaded from Resources; other types keep the indexed parameter.
			if (Singleton<DataTransferManager>.I.IsFirstBattle) {
				if (param.CharaType == CHARA_TYPE.DRAGON) {
					param = (MonsterParameter)UnityEngine.Resources.Load ("Data/Character/TutorialDragon/Dragon_Tutorial");
				} else if (param.CharaType == CHARA_TYPE.SLIME) {
					param = (MonsterParameter)UnityEngine.Resources.Load ("Data/Character/TutorialSlime/Slime_Tutorial");
				}
			}
			// A missing parameter skips the monster entirely, so it is neither spawned nor added
			// to enemyList.
			if (param == null) {
				Debug.LogError ("Can't find monster param, skip this monster");
			} else {
				GameObject prefab = param.GetPrefab ();
				// Spawned at the character's position and turned Rotation degrees about the world
				// Y axis.
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate (prefab, character.Position, Quaternion.AngleAxis ((float)character.Rotation, Vector3.up));
				Monster monster = gameObject.GetComponent<Monster> ();
				monster.StopRigidbody ();
				// The rigidbody stays stopped and frozen until its resources are loaded;
				// UnfreezeRigidbody in the load callback releases it.
				monster.FreezeRigidbody ();
				monster.VariationNo = character.VariationNo;
				enemyList.Add (new KeyValuePair<Monster, MonsterParameter> (monster, param));
				list.AddRange (monster.GetResourceLoadingCommands (param));
			}
		}
		yield return Singleton<ResourceManager>.I.Load (list, delegate(Dictionary<string, ResourceHolder> holders) {
			// Keys already present in LoadedResources keep their existing holder; only new keys
			// are added.
			if (holders != null) {
				foreach (KeyValuePair<string, ResourceHolder> keyValuePair in holders) {
					if (!this.Owner.LoadedResources.ContainsKey (keyValuePair.Key)) {
						this.Owner.LoadedResources.Add (keyValuePair.Key, keyValuePair.Value);
					}
				}
			}
			foreach (KeyValuePair<Monster, MonsterParameter> keyValuePair2 in enemyList) {
				Monster key = keyValuePair2.Key;
				MonsterParameter value = keyValuePair2.Value;
				string modelPath = key.GetModelPath (value.CharaType);
				// A model or animator holder is attached only when its path is non-empty and was
				// part of the loaded set.
				if (!string.IsNullOrEmpty (modelPath) && holders.ContainsKey (modelPath)) {
					key.ResourceHolders.Add (modelPath, holders [modelPath]);
				}
				string animatorControllerPath = key.AnimatorControllerPath;
				if (!string.IsNullOrEmpty (animatorControllerPath) && holders.ContainsKey (animatorControllerPath)) {
					key.ResourceHolders.Add (animatorControllerPath, holders [animatorControllerPath]);
				}
				key.UnfreezeRigidbody ();
				// Init runs after unfreezing and after the holders are attached, with the ENEMY
				// player type.
				key.Init (value, PLAYER_TYPE.ENEMY);
				key.UI.SetAttackBaseEffect (false);
				this.Owner.StageObjectManager.AddStageObject (key);
				if (Singleton<DataTransferManager>.I.IsFirstBattle && key.CharacterType == CHARA_TYPE.DRAGON) {
					DragonAI component = UnityUtils.GetComponent<DragonAI> (key, true);
					if (component != null) {
						// In the first battle, each dragon that has a DragonAI gets its
						// MeteorCounter set to 10.
						component.MeteorCounter = new int? (10);
					}
				}
			}
			// Groups are rebuilt once, after every monster of the phase has been registered.
			StageObjectManager.I.MakeGroups ();
		});
		yield break;
	}

	private void InitPlayerPosition ()
	{
		PhaseData phaseData = this.Owner.BattleData.Phases [this.Owner.CurrentPhaseId];
		int num = 0;
		LocationParameter[] playerLocations = phaseData.GetPlayerLocations ();
		// The nth living non-reserve player takes the nth player location, so a phase needs at
		// least as many locations as there are such players.
		foreach (Player player in StageObjectUtils.Alive<Player>(this.Owner.StageObjectManager.NonReservePlayers)) {
			player.CacheTrans.position = playerLocations [num].Position;
			player.CacheTrans.rotation = Quaternion.AngleAxis ((float)playerLocations [num].Rotation, Vector3.up);
			num++;
		}
	}
}
