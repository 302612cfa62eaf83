/// <summary>
/// ダメージのステート。
/// </summary>
public class State_Player_Damage : CharacterDamageState {
	new public Player Owner {
		get { return (Player)base.Owner; }
	}

	/// <summary>
	/// Only friend-type players play the damage voice; the base damage handling runs for every
	/// player.
	/// </summary>
	public override void OnEnter() {
		base.OnEnter();
		if (Owner.PlayerType == PLAYER_TYPE.FRIEND) {
			Owner.Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.damage);
		}
	}
}
