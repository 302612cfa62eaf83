/// <summary>
/// 死亡時のステート。
/// </summary>
[StationaryState]
public class State_Player_Die : State_Character_Die {
	new public Player Owner {
		get { return (Player)base.Owner; }
	}

	/// <summary>
	/// Plays the death voice after the base die entry, for any player type.
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();

		Owner.Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.dead);
	}
}
