/*
 * Co-op state for the battle: while active, it listens for socket faults and scans received
 * packets for a partner's retire. A fault shows a notice and a retire shows a dialog; each then
 * switches CoopManager to AI mode, and the retire path closes the socket first.
 */
using System;
public class State_Coop_Battle : State_Coop_Base {
	public override void OnEnter ()
	{
		// Unsubscribed in OnExit, so the handler fires only during this state.
		Singleton<ValnetixWebSocket>.I.FaultDetected += OnFaultDetected;
	}

	public override void OnExit ()
	{
		Singleton<ValnetixWebSocket>.I.FaultDetected -= OnFaultDetected;
	}

	private void OnFaultDetected( object sender, EventArgs e )
	{
		GUIManager.GetMenu<Menu_FaceInGame>().OpenAINotificate(()=>{
			Singleton<CoopManager>.I.ChangeAIMode();
		});
	}

	void Update()
	{	
		foreach (var packet in Singleton<CoopManager>.I.PacketReceiver.packets)
		{
			if( packet.packet_type == PACKET_TYPE.RETIRE )
			{
				var retireModel = packet as Coop_Model_Retire;
				Singleton<CoopManager>.I.PacketReceiver.AddDeleteQueue(packet);
				OnPartnerRetired(retireModel);
			}
		}
	}
	private void OnPartnerRetired( Coop_Model_Retire retireModel )
	{
		GUIManager.GetMenu<Menu_ActionDialog>().OnOpenWithAction(()=>{
			Singleton<ValnetixWebSocket>.I.Close();
			Singleton<CoopManager>.I.ChangeAIMode();
    	}, null, null, GameString.GetString( Message.Common_msg.COOP_PARTNER_RETIRED, -1 ) );
	}
}
