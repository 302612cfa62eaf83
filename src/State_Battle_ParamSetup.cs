/*
 * Prepares player and battle parameters before a battle, then drives stage setup and asset loading
 * until SET_UP_PLAYER. OnEnter fills the owner's first three PlayerParamList slots from server
 * battle data when present, from tutorial parameter assets in a first battle, or from one default
 * asset otherwise, then starts MainLogic. MainLogic waits a frame and sets up the stage, whose
 * callback starts the loading camera and DownloadMonsterAssetBundle. That method collects body,
 * head and weapon load commands, asks the server for enemy equipment when the phases contain
 * UNDEAD_KNIGHT or ENEMY characters, and hands the full list to loadAssetBundle, which stores the
 * loaded assets on the owner and changes state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// バトル開始前のデータ受け取りがメイン
/// </summary>
public class State_Battle_ParamSetup : State<BattleManager> {

    public State_Battle_ParamSetup()
        : base() {
    }

    private Message.Common_msg[] TUTORIAL_SKILL_NAME_KEY = { Message.Common_msg.FIREBIRD, Message.Common_msg.ICICLE, Message.Common_msg.MEGATON };
    private Message.Common_msg[] TUTORIAL_SKILL_DESC_KEY = { Message.Common_msg.FIREBIRD_EX, Message.Common_msg.ICICLE_EX, Message.Common_msg.MEGATON_EX };

    public override void OnEnter() {
        Owner.TakeNextTurn(0f);


        // Outside co-op and after the first battle, quest IDs up to 4 switch on the help entry
        // with the same ID.
        if (!Singleton<DataTransferManager>.I.CoopMode && !Singleton<DataTransferManager>.I.IsFirstBattle) {
            if (Singleton<DataTransferManager>.I.QuestInfo != null)//最初の戦闘の後にクエスト情報がNULLの場合がある
            {
                var quest_id = int.Parse(Singleton<DataTransferManager>.I.QuestInfo.QuestId);
                if (quest_id <= 4) {
                    Singleton<TutorialManager>.I.SetHelp(quest_id);//クエストクリア時点で起動する為、IDは更新後のもの
                }
            }

        }

        // サーバーから取得した情報を使用する
        if (Singleton<DataTransferManager>.I.BattleData != null) {
            // Server battle data takes priority over both the tutorial and the default branch.
            ParameterSetUp();
        }
        // 初回チュートリアル固有の処理
        else if (Singleton<DataTransferManager>.I.IsFirstBattle) {
            //初回チュートリアルの操作パラメータを作成
            Singleton<TutorialManager>.I.SetOpTutorialParam();



            string tutorialPath = "Data/Character/Player/TutorialPlayer_{0}";
            // Slot i loads TutorialPlayer_i and takes the i-th skill name and description key,
            // e.g. i = 1 loads TutorialPlayer_1 with the ICICLE texts, so both key arrays need
            // three entries.
            for (int i = 0; i < 3; ++i) {
                // Instantiate copies the loaded asset, so renaming the first skill below changes
                // only the copy.
                Owner.PlayerParamList[i] = (PlayerParameter)GameObject.Instantiate(Resources.Load(string.Format(tutorialPath, i), typeof(PlayerParameter)));
                Owner.PlayerParamList[i].WeaponParam.Skills[0].name = GameString.GetString(TUTORIAL_SKILL_NAME_KEY[i], -1);
                Owner.PlayerParamList[i].WeaponParam.Skills[0].description = GameString.GetString(TUTORIAL_SKILL_DESC_KEY[i], -1);
            }

        }
        else // オフライン時や対戦時。だいぶテキトー
        {
            string path = "Data/Character/Player/Player";
            for (int i = 0; i < 3; ++i) {
                // Each of the three slots gets its own copy of the same default player asset.
                Owner.PlayerParamList[i] = (PlayerParameter)GameObject.Instantiate(Resources.Load(path, typeof(PlayerParameter)));
            }
        }
        // MainLogic yields a frame before doing anything, so the menu and drop-item setup below
        // still runs before stage setup starts.
        StartCoroutine(MainLogic());


        // 登録済みの装備の顔アイコンをロードするため
        GUIManager.GetMenu<Menu_FaceInGame>().Open("None");
        GUIManager.GetMenu<Menu_FaceInGame>().Close("None");

        // ドロップアイテム処理の初期化
        Singleton<DropItemManager>.I.Init();

        // ドロップするアイテムの演出読み込み
        Singleton<DropItemManager>.I.LoadDropEffects(Singleton<BattleManager>.I.BattleData.Phases);
    }

    private IEnumerator MainLogic() {
        // まず何はともあれパラメータ調整が先決
        yield return null;

        // Asset loading starts only from the stage setup callback, after the loading camera has
        // been started.
        Singleton<Stage>.I.SetUpStage(() => {
            Singleton<BattleManager>.I.LoadingCamera.OnStart(true);
            DownloadMonsterAssetBundle();
        });
    }

    /// <summary>
    /// MonoBehaviourManagerから受け取った情報でセッティングを行う
    /// </summary>
    public void ParameterSetUp() {
        // GetMonsterParameter lookups elsewhere in the battle go through this index, so it is
        // copied before anything reads it.
        Singleton<BattleManager>.I.ParameterIndex = Singleton<DataTransferManager>.I.ParameterIndex;

        UserBattleModel battleModel = Singleton<DataTransferManager>.I.BattleData;
        BattleData battleData = new BattleData();

        Singleton<LocalCacheManager>.I.My.get(my => {
            // PrevMyModel and PrevMyExt keep the cached user models from before the battle, taken
            // through the cache's get callbacks.
            battleData.PrevMyModel = my;
        });
        Singleton<LocalCacheManager>.I.MyExt.get(ext => {
            battleData.PrevMyExt = ext;
        });

        battleData.BattleToken = Singleton<DataTransferManager>.I.BattleToken;
        battleData.QuestName = battleModel.battle.questName;
        battleData.DungeonName = battleModel.battle.dungeonName;
        battleData.Map = (MAP)battleModel.environment.map;
        battleData.MapSphere = battleModel.environment.mapSphere.ToSphere();
        battleData.MapVersion = battleModel.environment.version;
        battleData.LightMap = (LIGHT_MAP)battleModel.environment.mapVariation;

        battleData.Phases = new List<PhaseData>();
        if (!Singleton<DataTransferManager>.I.CoopMode) {
            // Tutorial flags come from the server battle data and are applied only outside co-op.
            Singleton<TutorialManager>.I.SetTutorialParams((uint)battleModel.tutorialFlag);
        }

        // One PhaseData is added per server phase in order, so a phase's list index is the
        // CurrentPhaseId used later.
        foreach (BattleDataModel battleModelPhase in battleModel.battle.battle) {
            PhaseData phase = new PhaseData();

            phase.MainMonster = (CHARA_TYPE)battleModelPhase.mainEnemy;
            phase.MonsterLevel = battleModelPhase.level;
            phase.PlaceType = battleModelPhase.layoutNo;
            phase.PlaceNo = battleModelPhase.no;
            phase.PhaseType = (PhaseIconController.PHASE_TYPE)battleModelPhase.phaseType;
            phase.AllowEnemyFirstAttack = battleModelPhase.enemyFirstAttack;

            //報酬（アイテム重複しないように）
            if (battleModelPhase.reward != null) {
                // Money, experience and equipment are set only when a reward exists; otherwise
                // they keep PhaseData's defaults.
                phase.Money = battleModelPhase.reward.money;
                phase.Exp = battleModelPhase.reward.experience;
                phase.Equipment = battleModelPhase.reward.equipment;
            }
            phase.Items = new List<ItemModel>();
            if (battleModelPhase.reward != null && battleModelPhase.reward.items != null) {
                foreach (ItemModel item in battleModelPhase.reward.items) {
                    // Items are kept once per model, first one wins, e.g. items with models 5, 5
                    // and 7 leave 5 and 7.
                    if (!phase.Items.Select(s => s.model).Contains(item.model)) {
                        phase.Items.Add(item);
                    }
                }

            }
            else {
                // The warning is also logged when the whole reward is missing.
                Debug.LogWarning("Reward item is not set!");
            }

            battleData.Phases.Add(phase);
            Debug.Log("Loop");

        }

        int serial = 0;
        // Each deck entry fills the slot of its position; a two-card deck leaves slot 2 as it was.
        foreach (CharaModel chara in battleModel.deck) {
            Owner.PlayerParamList[serial] = chara.ToPlayerParameter(serial);
            ++serial;
        }

        // BattleData is assigned only after phases and players are built, so readers see a
        // complete object.
        Singleton<BattleManager>.I.BattleData = battleData;
    }



    /// <summary>
    /// バトル用のAssetBundleを全て読み込む。
    /// </summary>
    public void DownloadMonsterAssetBundle() {
        List<LoadCommand> urlList = new List<LoadCommand>();

        // Empty slots are skipped; every filled slot adds its body, head and weapon commands.
        foreach (PlayerParameter item in Owner.PlayerParamList) {
            if (item == null) continue;
            urlList.Add(new LoadCommand(item.BodyPath, item.BodyVersion));
            urlList.Add(new LoadCommand(item.HeadPath, item.HeadVersion));
            urlList.Add(new LoadCommand(item.WeaponParam.Name, item.WeaponParam.ModelVersion));
        }

        string enemiesParam = CreateEnemyEquipmentAssetBundleVersionParameter();

        // An empty string means no UNDEAD_KNIGHT or ENEMY characters were found, so loading starts
        // without the server request.
        if (string.IsNullOrEmpty(enemiesParam)) {
            loadAssetBundle(urlList);
            return;
        }

        UnityUtils.InvokeWithRetry(this,
           (complete) => {
               Singleton<HTTPRequest2>.I.RequestAPI<EnemyEquipmentModel>(
                   "/quest/enemyequipment",
                   HTTP.MakePostParams2("enemies", enemiesParam),
                   result => {
                       // The request reports back through complete: true once loading has started,
                       // false when the response carries any error.
                       if (!result.error.Any()) {
                           // キャッシュにモデルパスのINDEXを生成
                           Singleton<BattleManager>.I.ParameterIndex.HumanList.setAvatarList(result.enemyEquipmentList);

                           // モデルパスリストを生成
                           foreach (EnemyEquipment item in result.enemyEquipmentList) {
                               // Only parts with a non-empty name are added to the load list.
                               if (!string.IsNullOrEmpty(item.WeaponName)) urlList.Add(new LoadCommand(item.WeaponName, item.WeaponVersion));
                               if (!string.IsNullOrEmpty(item.HeadName)) urlList.Add(new LoadCommand(item.HeadName, item.HeadVersion));
                               if (!string.IsNullOrEmpty(item.BodyName)) urlList.Add(new LoadCommand(item.BodyName, item.BodyVersion));
                           }
                           loadAssetBundle(urlList);
                           complete(true);
                       }
                       else {
                           complete(false);
                       }
                   }
                );
           }, null, () => true
       );
    }

    private void loadAssetBundle(List<LoadCommand> urlList) {

        // デッキが正しく作れていない場合は、先手が取れない
        if (urlList.Count() == 0) {

            Owner.ChangeState(BATTLE_STATE.SET_UP_PLAYER);
        }

        Singleton<ResourceManager>.I.Load(urlList, assets => {
            // バトルで使用するため、シーンをまたいで格納しておけるシーンにリソースを格納する
            Owner.LoadedResources = assets;
            Owner.ChangeState(BATTLE_STATE.SET_UP_PLAYER);
        });
    }

    private string CreateEnemyEquipmentAssetBundleVersionParameter() {
        // Each character type maps to a set of variation strings, so repeats across phases are
        // sent once.
        Dictionary<CHARA_TYPE, HashSet<string>> enemies = new Dictionary<CHARA_TYPE, HashSet<string>>();

        foreach (PhaseData phase in Owner.BattleData.Phases) {
            foreach (Character c in phase.GetMonsterList()) {
                if (c.Monster == CHARA_TYPE.UNDEAD_KNIGHT || c.Monster == CHARA_TYPE.ENEMY) {

                    MonsterParameter param = Singleton<BattleManager>.I.ParameterIndex.GetMonsterParameter(c.Monster, phase.MonsterLevel, c.VariationNo);

                    if (!enemies.ContainsKey(c.Monster)) {
                        enemies[c.Monster] = new HashSet<string>();
                    }

                    switch (c.Monster) {
                        case CHARA_TYPE.ENEMY:
                            // ENEMY uses the character's own variation number, while UNDEAD_KNIGHT
                            // uses the variationNo of its looked-up parameter.
                            enemies[c.Monster].Add(c.VariationNo.ToString());
                            break;
                        case CHARA_TYPE.UNDEAD_KNIGHT:
                            UndeadKnightParameter ukParam = param as UndeadKnightParameter;
                            enemies[c.Monster].Add(ukParam.variationNo.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        List<string> batchStrings = new List<string>();
        foreach (CHARA_TYPE model in enemies.Keys) {
            // Each type becomes "<enum value>_<variations joined by commas>" and the types are
            // joined by "|", e.g. "N_1,3|M_2".
            batchStrings.Add((int)model + "_" + string.Join(",", enemies[model].ToArray()));
        }
        return string.Join("|", batchStrings.ToArray());
    }
}
