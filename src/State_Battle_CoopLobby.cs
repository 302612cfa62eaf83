/// <summary>
/// 協力プレイロビーのステート
/// </summary>
public class State_Battle_CoopLobby : State<BattleManager> {
    public State_Battle_CoopLobby()
        : base() {
    }

    /// <summary>
    /// 状態が開始する時に一回だけ呼ばれる処理
    /// </summary>
    public override void OnEnter() {
        //ロビー情報が存在しない場合はデータ作成から
        if (Singleton<DataTransferManager>.I.LobbyModel.userId == 0) {
            // A userId of 0 is treated as having no lobby yet, so the login, cache refresh and
            // create or apply requests must run first; CoopManager reaches INIT only after
            // GoToLobbySelect has stored the lobby the server returned.
            SetUpLobbyData();
        }
        else {
            // Lobby data is already present, so the server round trips are skipped and CoopManager
            // goes straight to INIT, the same target GoToLobbySelect uses.
            Singleton<CoopManager>.I.Change(COOP_STATE.INIT);
        }
    }

    //ロビーデータのセットアップ
    private void SetUpLobbyData() {
        // The connecting indicator shown here is hidden again inside the login callback, right
        // after the create or apply request has been issued.
        Singleton<GUIManager>.I.DispConnecting(true, false);

        //必要な情報を取得してロビーを作成する
        Singleton<HTTPRequest2>.I.RequestAPI<LoginModel>(
            "/user/login",
            res => {
                LocalCacheManager localCache = Singleton<LocalCacheManager>.I;

                //ローカルに保存してある情報を、サーバの情報で上書き
                localCache.My.Update(new UserMyModel(res.my));
                // Each cache entry is overwritten with a model built from the login response, so
                // local values give way to the server's.
                localCache.MyExt.Update(new UserMyExtModel(res.myext));
                localCache.UserChara.Update(new CharaModels(res.charas));
                // Equipment is the only cache model built from two response fields, the equipment
                // list and the synergy rate.
                localCache.Equipments.Update(new EquipmentsModel(res.equipments, res.synergyRate));
                localCache.Items.Update(new ItemModels(res.items));
                localCache.Tips.Update(new TipsListModel(res.tips));
                localCache.FaceId = res.faceId;
                // The same face ID is written to both the local cache and the user settings.
                Singleton<UserSettings>.I.AdviceCharacterFaceID = res.faceId;

                //ロビーの作成
                if (Singleton<DataTransferManager>.I.LobbyModel.isOwner) {
                    // The owner opens a new lobby for LobbyModel.questId; everyone else joins the
                    // lobby of LobbyModel.partnerUserId.
                    CreateLobby();
                }
                else {
                    ApplyLobby();
                }

                //通信中のくるくる演出
                Singleton<GUIManager>.I.DispConnecting(false, false);
            });
    }

    /// <summary>
    /// 協力プレイ待ち受け
    /// </summary>
    private void CreateLobby() {
        // Sends the quest ID, a fresh token, the with-friend flag as "1" or "0", and the device
        // latitude and longitude as strings.
        Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyModel>(
            "/coop/create",
            HTTP.MakePostParams2(
                "questId", Singleton<DataTransferManager>.I.LobbyModel.questId.ToString(),
                "token", Singleton<LoginManager>.I.GenerateToken(),
                "wf", Singleton<DataTransferManager>.I.LobbyModel.withFriend ? "1" : "0",
                "lat", Singleton<LocationManager>.I.Latitude.ToString(),
                "lon", Singleton<LocationManager>.I.Longitude.ToString()
                ),
            result => {
                switch (result.GetErrorCode()) {
                    case ErrorCode.Ok:
                        // Only an Ok result moves on; any other code logs and stays in this state
                        // with no transition.
                        GoToLobbySelect(result.userLobby);
                        break;

                    default:
                        // Reads error[0] and error[1], so a failing response is expected to carry
                        // at least two error entries.
                        Debug.LogError(result.error[0]);
                        Debug.LogError(result.error[1]);
                        break;
                }

            }
            );
    }

    /// <summary>
    /// ロビーに参加
    /// </summary>
    private void ApplyLobby() {
        Singleton<HTTPRequest2>.I.RequestAPI<UserLobbyModel>(
            "/coop/apply",
            HTTP.MakePostParams2(
                "targetUserId", Singleton<DataTransferManager>.I.LobbyModel.partnerUserId.ToString(),
                "token", Singleton<LoginManager>.I.GenerateToken()
                ),
            result => {
                switch (result.GetErrorCode()) {
                    case ErrorCode.Ok:
                        // Joining ends the same way as creating, through GoToLobbySelect with the
                        // server's lobby.
                        GoToLobbySelect(result.userLobby);
                        break;

                    default:
                        Debug.LogError(result.error[0]);
                        Debug.LogError(result.error[1]);
                        break;
                }
            }
            );
    }

    /// <summary>
    /// ロビー選択のステートに進む
    /// </summary>
    /// <param name="userLobby"></param>
    private void GoToLobbySelect(UserLobby userLobby) {
        Singleton<DataTransferManager>.I.BattleType = DataTransferManager.BATTLE_TYPE.MULTI;
        // Replacing LobbyModel means any later read of it sees the server's lobby, not the object
        // that carried questId or partnerUserId.
        Singleton<DataTransferManager>.I.LobbyModel = userLobby;

        Singleton<CoopManager>.I.Change(COOP_STATE.INIT);
    }
}
