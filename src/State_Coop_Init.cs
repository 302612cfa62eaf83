/*
 * Sets up a co-op session and waits for both players before moving to PLAYER_SELECT. The lobby
 * owner becomes player 1, connects with no partner id yet and opens the lobby; its Update then
 * waits for the partner's INIT packet to learn that id. The other player already has the partner
 * id from the lobby model: it connects, waits in a coroutine until the socket is up, sends INIT,
 * and only then opens the lobby and changes state. Packets already received are cleared on the
 * first Update after entry, before the INIT scan.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class State_Coop_Init : State_Coop_Base {
	
    private bool _eraseAllPacketsOnUpdate = false;

    private static Logger _logger = Logging.GetLogger("root.coop-init");

    //WebSocket接続完了を待ち、InitメッセージをPlayer2に送る
	IEnumerator SendInitMessage()
	{
		_logger.LogDebug("Wait for ValnetixWebSocket to connect...");
		// Polled once per frame with no timeout, so the coroutine keeps waiting for as long as the
		// socket stays unconnected.
		while(!(Singleton<ValnetixWebSocket>.I.IsConnected()))
		{
			yield return null;
		}
		_logger.LogDebug("ValnetixWebSocket connected!");
        Singleton<ValnetixWebSocket>.I.Send(new Coop_Model_Init());
	}

	public override void OnEnter ()
	{
		//協力プレイフラグを立てる
		Singleton<CoopManager>.I.IsCoop = true;

        _eraseAllPacketsOnUpdate = true;

		if(Singleton<DataTransferManager>.I.LobbyModel.isOwner)
		{
			Singleton<CoopManager>.I.FromId = Singleton<DataTransferManager>.I.LobbyModel.userId.ToString();
			// Stays null until player 2's INIT arrives and OnPlayer2Joined fills it.
			Singleton<CoopManager>.I.ToId = null;
			Singleton<CoopManager>.I.IsPlayer1 = true;

			Singleton<ValnetixWebSocket>.I.Connect();

            //Lobbyパネルを表示
            GUIManager.GetMenu<Menu_Lobby>().OpenPanel("None", true);
			GUIManager.GetMenu<Menu_Lobby>().SetSNSInvitationMode(Singleton<DataTransferManager>.I.LobbyModel.withFriend);

		}
		else
		{
			Singleton<CoopManager>.I.FromId = Singleton<DataTransferManager>.I.LobbyModel.userId.ToString();
			Singleton<CoopManager>.I.ToId =   Singleton<DataTransferManager>.I.LobbyModel.partnerUserId.ToString();
			Singleton<CoopManager>.I.IsPlayer1 = false;

			Singleton<ValnetixWebSocket>.I.Connect();
			UnityUtils.InvokeAfterCoroutine(this, StartCoroutine(SendInitMessage()), ()=>{
				//Lobbyパネルを表示
            	GUIManager.GetMenu<Menu_Lobby>().OpenPanel("None", true);
				GUIManager.GetMenu<Menu_Lobby>().SetSNSInvitationMode(Singleton<DataTransferManager>.I.LobbyModel.withFriend);
                Singleton<CoopManager>.I.Change(COOP_STATE.PLAYER_SELECT);
			});
            
		}
	}

    void Update()
    {
        if (_eraseAllPacketsOnUpdate)
        {
            Singleton<CoopManager>.I.PacketReceiver.EraseAllPackets();
            _eraseAllPacketsOnUpdate = false;
        }
 
        if (Singleton<CoopManager>.I.IsPlayer1)
        {
            foreach (var packet in Singleton<CoopManager>.I.PacketReceiver.packets)
            {
                if (packet.packet_type == PACKET_TYPE.INIT)
                {
                    var init_model = packet as Coop_Model_Init;
                    Singleton<CoopManager>.I.PacketReceiver.AddDeleteQueue(packet);
                    OnPlayer2Joined(init_model);
                    Singleton<CoopManager>.I.Change(COOP_STATE.PLAYER_SELECT);
                }
            }
        }
    }

	private void OnPlayer2Joined( Coop_Model_Init init_model )
	{
		//接続情報を更新
		Owner.ToId = init_model.from_user_id;
		// Only player 1 sets the socket's own toId here; the non-owner branch in OnEnter sets
		// CoopManager.ToId alone.
		Singleton<ValnetixWebSocket>.I.toId = init_model.from_user_id;

        GUIManager.GetMenu<Menu_Lobby>().OnPartnerJoined();
	}

}
