/*
 * Co-op character-select state: each frame it handles the partner's select packets and passes the
 * selection status to the lobby, and it treats a cancel packet or a socket fault as the partner
 * leaving. The partnerCanceled flag makes that leave handling run once per entry, and after the
 * lobby's cancel callback the host waits two seconds before returning to INIT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class State_Coop_SelectCharacter : State_Coop_Base
{
	private bool partnerCanceled;

    public override void OnEnter()
    {
        Singleton<ValnetixWebSocket>.I.FaultDetected += OnFaultDetected;
		partnerCanceled = false;
    }
    public override void OnExit()
    {
        Singleton<ValnetixWebSocket>.I.FaultDetected -= OnFaultDetected;
    }

    void Update()
    {
        foreach (var packet in Singleton<CoopManager>.I.PacketReceiver.packets)
        {
            if (packet.packet_type == PACKET_TYPE.PLAYER_SELECT)
            {
                var select = packet as Coop_Model_Select;
                Singleton<CoopManager>.I.PacketReceiver.AddDeleteQueue(packet);
                OnSelectedPartnerCharacter(select);
            }
        }
    }

    private void OnSelectedPartnerCharacter(Coop_Model_Select m)
    {
		// A cancel packet ends handling here, so its selection fields are ignored.
		if( m.PartnerCancelled )
		{
			OnPartnerCanceled();
			return;
		}


        //受信したキャラクターIDを保持
        //選択が確定したかどうかをロビー画面に反映したいので、保持
        if (m.SelectComplete)
        {
            Singleton<CoopManager>.I.PartnerSelected = true;
            Singleton<CoopManager>.I.PartnerSelectedIndexes = m.CharacterIds;

            GUIManager.GetMenu<Menu_Lobby>().OnPartnerSelectionCompleted();
        }
        else
        {
            Singleton<CoopManager>.I.PartnerSelected = false;

            GUIManager.GetMenu<Menu_Lobby>().OnPartnerSelectionCanceled();
        }

        // Runs for both complete and incomplete selections, so the lobby gets the latest ids on
        // every packet that is not a cancel.
        GUIManager.GetMenu<Menu_Lobby>().OnPartnerSelectionStatusUpdated(m.CharacterIds);
    }
    private void OnFaultDetected(object sender, EventArgs e)
    {
		OnPartnerCanceled();
    }

    private void OnPartnerCanceled()
    {
		if(partnerCanceled)
		{
			//ですにパートナーのキャンセルが行われているので、無視する。
			return;
		}
		partnerCanceled = true;

        GUIManager.GetMenu<Menu_Lobby>().OnPartnerCanceled(()=>{
            if (Singleton<CoopManager>.I.IsHost())
            {
				// The coroutine is started by its name as a string, so renaming
				// ChangeCoopStateInit leaves this call with nothing to start.
				StartCoroutine("ChangeCoopStateInit");
            }
        });
    }
	private IEnumerator ChangeCoopStateInit()
	{
		yield return new WaitForSeconds(2f);

		Singleton<CoopManager>.I.Change(COOP_STATE.INIT);
	}
}
