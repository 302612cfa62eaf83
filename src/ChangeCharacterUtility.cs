using UnityEngine;

/// <summary>
///	キャラクターチェンジユーティリティクラス.
/// </summary>
public class ChangeCharacterUtility
{
	/// <summary>
	/// BattleManager.
	/// </summary>
	private BattleManager battle_mgr;

	/// <summary>
	/// 助太刀メニュー.
	/// </summary>
	private Menu_FaceInGame faceMenu;

	/// <summary>
	/// チェンジ確認メニュー.
	/// </summary>
	private Menu_ChangeCharacterDialog confirmDialog;
	
	public ChangeCharacterUtility()
	{
	}

	public void Init(BattleManager mgr)
	{
		this.battle_mgr = mgr;
		faceMenu = GUIManager.GetMenu<Menu_FaceInGame>();
		confirmDialog = GUIManager.GetMenu<Menu_ChangeCharacterDialog>();
	}
	
	/// <summary>
	/// 確認ダイアログを出して、チェンジキャラクター処理を行う.
	/// </summary>
	/// <param name="fromId">From identifier.</param>
	/// <param name="toId">To identifier.</param>
	/// <param name="send_packet">送信.</param>
	public void ChangeWithConfirm(int fromId, int toId, bool send_packet = false)
	{
		string content = GameString.GetString(Message.Ingame_msg.CHANGE_CHARACTER_BODY);
		// The highlight is shown before the dialog opens. Each path out of the dialog clears it,
		// either through Change or through HideAttentionChangePlayer.
		faceMenu.AttentionChangePlayer(fromId, toId);
		//ウィンドウ表示.
		confirmDialog.OnOpenWithAction(() => {
			if(confirmDialog.IsValid)
			{
				Change(fromId, toId, send_packet);
			}
			else
			{
				//ダイアログの決定ボタンが押される前に、キャンセルされていたら 
				faceMenu.HideAttentionChangePlayer();
			}
		},
		() => {
			faceMenu.HideAttentionChangePlayer();
		}, GameString.GetString(Message.Ingame_msg.CHANGE_CHARACTER_HEAD), content);
		confirmDialog.CloseWhenTurnFinished();
	}

	/// <summary>
	/// キャラクターチェンジ処理.
	/// </summary>
	/// <param name="fromId">From identifier.</param>
	/// <param name="toId">To identifier.</param>
	public void Change(int fromId, int toId, bool send_packet = false)
	{
		// The packet goes out before the local change. SendChangePacket only sends in co-op, so
		// send_packet does nothing outside it.
		if(send_packet)
		{
			SendChangePacket(fromId, toId);
		}
		faceMenu.HideAttentionChangePlayer();
		faceMenu.SwitchRing(fromId, toId);
		battle_mgr.ChangePlayer(fromId, toId);
		
		// カメラを変更するキャラに追跡させる
		CharacterBase to_char = StageObjectManager.I.GetCharacter(toId);
		battle_mgr.BattleCamera.ChangeChaseTarget(to_char.CacheTrans, null, null,
		                                          0.75f);
		
		// The outgoing fighter being dead selects the forced-change message instead of the normal
		// one.
		string bodyText = StageObjectManager.I.GetCharacter(fromId).IsDead ?
			GameString.GetString(Message.Ingame_msg.FORCE_CHANGE_CHARACTER) : GameString.GetString(Message.Ingame_msg.CHARACTER_CHANGED);

		//協力の場合はテキストを変更
		if (Singleton<CoopManager>.I.IsCoop)
		{
			string name;
			// The partner's name comes from the lobby owner when fromId belongs to the host,
			// otherwise from the guest.
			if (Singleton<CoopManager>.I.IsHostPlayer(fromId))
			{
				name = Singleton<DataTransferManager>.I.LobbyModel.ownerUser.name;
			}
			else
			{
					name = Singleton<DataTransferManager>.I.LobbyModel.guestUser.name;
            }

			// In co-op this replaces the dead or alive text above, so the forced-change wording is
			// never shown there.
			bodyText = string.Format(GameString.GetString(
				                 Message.Ingame_msg.COOP_CHARACTER_CHANGED), name);
		}

		confirmDialog.OnOpenWithAction(() =>
		{
			
		}, null, null, bodyText, true);
		confirmDialog.CloseWhenTurnFinished();
	}

	/// <summary>
	/// チェンジのパケットを作成する
	/// </summary>
	/// <returns>作ったパケット</returns>
	/// <param name="fromId">From identifier.</param>
	/// <param name="toId">To identifier.</param>
	public Coop_Model_ChangePlayer CreatePacket(int fromId, int toId)
	{
		Coop_Model_ChangePlayer packet = new Coop_Model_ChangePlayer();
		packet.packet_type = PACKET_TYPE.PLAYER_CHANGE;
		packet.fromPlayerId = fromId; // 自身のID
		packet.toPlayerId = toId;
		packet.dest_object_id = 1000;
		packet.turn_no = Singleton<BattleManager>.I.TurnNo;
		
		return packet;
	}

	/// <summary>
	/// チェンジのパケットを送信
	/// </summary>
	/// <param name="fromId">From identifier.</param>
	/// <param name="toId">To identifier.</param>
	private void SendChangePacket(int fromId, int toId)
	{
		if(Singleton<CoopManager>.I.IsCoop)
		{
			Singleton<ValnetixWebSocket>.I.Send(CreatePacket(fromId, toId));
		}
	}

	/// <summary>
	/// 指定された操作プレイヤーから対戦ペアプレイヤーのIDを返す
	/// </summary>
	/// <returns>The reserve player identifier for coop.</returns>
	/// <param name="playerId">Player identifier.</param>
	public int GetReservePlayerIdForCoop(int playerId)
	{
		// Pairs slots 0 with 2 and 1 with 3, both ways. A playerId outside 0 to 3 throws
		// IndexOutOfRangeException.
		int[] players = {2,3,0,1};
		return players[playerId];
	}

	/// <summary>
	/// 協力モードのチェンジ可能かチェック
	/// </summary>
	/// <returns><c>true</c>, if change for coop was checked, <c>false</c> otherwise.</returns>
	public bool CheckEnableChangeForCoop(int own_id)
	{
		int pair_id = GetReservePlayerIdForCoop(own_id);
		// A missing partner counts the same as a dead one: no change.
		Player pair_player = StageObjectManager.I.GetPlayer (pair_id);
		//操作プレイヤーがいないか死んでいたらチェンジ出来ない
		return pair_player != null && !pair_player.IsDead;
	}
}
