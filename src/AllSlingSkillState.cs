/*
 * Specializes the sling skill state for all-sling mode by handing its timer and its ending to
 * AllSlingSkillManager, with both steps gated by the player's coop role.
 */
using UnityEngine;

public class AllSlingSkillState : SlingSkillStateBase
{
	protected override bool IsExpired
	{
		get
		{
            // Only the lobby owner or a non-coop game reads the shared timer, so other coop
            // clients never report expiry here.
            return (Singleton<DataTransferManager>.I.LobbyModel.isOwner || !Singleton<CoopManager>.I.IsCoop) ? (AllSlingSkillManager.I.AllSlingTimer <= 0) : false;
		}
	}

	protected override bool ContinueWhilePulling { get { return false; } }

    private static Logger _logger = Logging.GetLogger("root.all-sling");

	protected override void TickTimer()
    {
        if (Singleton<CoopManager>.I.IsControllablePlayer(Owner.Id))
            AllSlingSkillManager.I.AllSlingTickTimer();
	}

	protected override bool TryFinish()
	{
        // In coop, only the owner's controllable player ends the skill; returning false means this
        // client did not end it.
        if ((Singleton<DataTransferManager>.I.LobbyModel.isOwner && Singleton<CoopManager>.I.IsControllablePlayer(Owner.Id)) || !Singleton<CoopManager>.I.IsCoop)
        {
            AllSlingSkillManager.I.EndAllSlingSkill(true);
			return true;
		}

		return false;
	}
}
