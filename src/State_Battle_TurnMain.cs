/// <summary>
/// ターンメインステート
/// </summary>
public class State_Battle_TurnMain : State_Battle_Base
{
	public State_Battle_TurnMain()
	{
	}

	/// <summary>
	/// Logs the turn number and then calls OnTurnMain on every ITurnMainHandler component of the
	/// current character. With no current character, no handler runs.
	/// </summary>
	public override void OnEnter()
	{
		Logging.GetLogger("root.battlemanager.turn-main").LogDebug("TurnMain: {0}", BattleManager.I.TurnNo);

		base.OnEnter();

		// メインの処理を開始する人をOwner.CurrentCharacterとすると仮定するよ。

        if (Owner.CurrentCharacter != null)
        {
            foreach (ITurnMainHandler handler in Owner.CurrentCharacter.GetComponents(typeof(ITurnMainHandler)))
            {
                handler.OnTurnMain();
            }
        }
    }

    void Update()
    {
        // Polls received co-op packets on every Update while this state is running.
        ProcessQueuedPackets();
    }

    /// <summary>
    /// Acts only in co-op and handles three packet types. Each handled packet is queued for
    /// deletion instead of being removed while the list is iterated. Packets of other types are not
    /// queued here.
    /// </summary>
    void ProcessQueuedPackets()
    {
        if (!CoopManager.I.IsCoop)
        {
            return;
        }

        foreach (Coop_Model_Base packet in CoopManager.I.PacketReceiver.packets)
        {
            switch (packet.packet_type)
            {
                case PACKET_TYPE.PLAYER_CHANGE:
                    ExchangePlayers((Coop_Model_ChangePlayer)packet);
                    CoopManager.I.PacketReceiver.AddDeleteQueue(packet);
                    break;
                // Another client began the all-sling skill, so this client shows and finishes the
                // start button, clears the lower UI mode and begins the skill with false.
                case PACKET_TYPE.ALL_SLING_SKILL_BEGIN:
                    AllSlingUI.I.LowerUI.StartButton.gameObject.SetActive(true);
                    AllSlingUI.I.LowerUI.StartButton.Finish(() => { });
                    AllSlingUI.I.LowerUI.Mode = AllSlingLowerUIMode.None;
                    AllSlingSkillManager.I.BeginAllSlingSkill(false);
                    CoopManager.I.PacketReceiver.AddDeleteQueue(packet);
                    break;
                // Ends the all-sling skill locally with false.
                case PACKET_TYPE.ALL_SLING_SKILL_END:
                    AllSlingSkillManager.I.EndAllSlingSkill(false);
                    CoopManager.I.PacketReceiver.AddDeleteQueue(packet);
                    break;
            }
        }
    }

    /// <summary>
    /// Swaps the two players by the ids the packet carries.
    /// </summary>
    void ExchangePlayers(Coop_Model_ChangePlayer model)
    {
        Owner.ChangeUtil.Change(model.fromPlayerId, model.toPlayerId);
    }
}
