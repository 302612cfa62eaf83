using UnityEngine;


/// <summary>
/// ソロでスリングスキルを発動した際のプレイヤーの状態
/// </summary>
public class SoloSlingSkillState : SlingSkillStateBase {
	protected override bool IsExpired {
		// Solo skills end when the skill time from converted skill points reaches zero or less.
		get { return Owner.Status.SkillTime <= 0; }
	}

	/// <summary>
	/// In solo play the timer always waits for the current pull to be released.
	/// </summary>
	protected override bool ContinueWhilePulling {
		get { return true; }
	}

	/// <summary>
	/// The launch spends the gauge, once its points have become the skill's time.
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();
		Owner.Status.ConsumeSkillPoint(Logic_Player_Status.MIN_REQUIRE_SLINGSKILL_POINT);
	}

	protected override void TickTimer() {
		Owner.Status.TickSkillTime();
	}

	/// <summary>
	/// Always succeeds on the first attempt, so the timer's retry loop runs once.
	/// </summary>
	protected override bool TryFinish() {
		Owner.Operator.ExecuteOperations(new PlayerSlingSkillEndOperation());
		return true;
	}
}
