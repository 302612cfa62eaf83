/*
 * Keeps a host and a guest cooperative point pool, each clamped to 0..100, and animates the two
 * lower-UI gauges from them. Every frame in co-op, it shows the start button when the pools add up
 * to 100 or more, the local controllable player is holding an attack, and at least one partner can
 * also sling. Otherwise it resets the lower UI. BeginAllSlingSkill locks input, resets the
 * 15-second deadline and the points, and sets the local player's network helper to sender, other
 * players to receiver and non-players to intercommunication. It then plays cut-ins before
 * switching players into all-sling mode. EndAllSlingSkill restores every living character's
 * network mode, moves the battle to TURN_END and reopens the menus.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


public class AllSlingSkillManager : MonoBehaviour {
	/// <summary>
	/// Raw pools; the public setters clamp them, while ClearCoopPoints writes these fields
	/// directly.
	/// </summary>
	private float _hostCoopPoints = 0f;
	private float _guestCoopPoints = 0f;
	/// <summary>
	/// Absolute deadline in Time.realtimeSinceStartup seconds, not a remaining duration;
	/// AllSlingTimer turns it into seconds left.
	/// </summary>
	private float _allSlingTimer = 0f;

	private static Logger _logger = Logging.GetLogger("root.all-sling-skill-manager");
	
	/// <summary>
	/// The instance is reached through the CoopManager singleton rather than held statically here.
	/// </summary>
	public static AllSlingSkillManager I {
		get {
			return Singleton<CoopManager>.I.AllSlingSkillManager;
		}
	}

	public float HostCoopPoints {
		get {
			return this._hostCoopPoints;
		}
		
		set {
			// Clamping keeps each pool in 0..100, so adding 30 to 90 stores 100, not 120.
			this._hostCoopPoints = Mathf.Clamp(value, 0f, 100f);
		}
	}
	public float GuestCoopPoints {
		get {
			return this._guestCoopPoints;
		}

		set {
			this._guestCoopPoints = Mathf.Clamp(value, 0f, 100f);
		}
	}
	
	public float AllSlingTimer {
		get {
			// Seconds left until the deadline, floored at 0 so an expired timer reads 0 rather
			// than a negative value.
			return Mathf.Max(0.0f, _allSlingTimer - Time.realtimeSinceStartup);
		}
	}
	
	/// <summary>
	/// Ranges 0..200; IsReadyForInvoke tests the same sum against 100.
	/// </summary>
	public float CoopPoints {
		get {
			return this._hostCoopPoints + this._guestCoopPoints;
		}
	}

	/// <summary>
	/// GetPlayers uses First, so an alive non-reserve controllable player must exist or this throws
	/// before any network mode changes.
	/// </summary>
	public void BeginAllSlingSkill(bool isSender) {
		// The lock is keyed by this manager, and EndAllSlingSkill unlocks with the same key.
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Lock(this);
		Singleton<BattleManager>.I.achievementParams.DualComboNum++;
		// 制限時間を戻して，ゲージをゼロにする．
		RewindAllSlingTimer();
		ClearCoopPoints();
		
		
		// UI for all sling skill.
		AllSlingUI.I.LowerUI.gameObject.SetActive(false);
		// The lower gauge UI is hidden while the upper timer UI is shown; EndAllSlingSkill swaps
		// them back.
		AllSlingUI.I.UpperUI.gameObject.SetActive(true);
		AllSlingUI.I.UpperUI.Show();
		
		GUIManager.GetMenu<Menu_FaceInGame>().Close("None");
		GUIManager.GetMenu<Menu_TurnList>().Close("None");
		
		Player[] allPlayers;
		Player controllablePlayer;
		Player[] nonControllablePlayers;
		this.GetPlayers(out allPlayers, out controllablePlayer, out nonControllablePlayers);
		
		_logger.LogDebug( "All-sling-skill started with the player `{0}' as {1}.", controllablePlayer, Singleton<CoopManager>.I.IsHost() ? "host" : "guest" );
		// SENDER: 
		Coop_Helper ch = controllablePlayer.ComponentCache.GetComponent<Coop_Helper>( true );
		// Only the local controllable player becomes SENDER; every other alive non-reserve player
		// is set to RECEIVER below.
		ch.ChangeNetworkMode( COOP_NETWORK_MODE.SENDER );
		// 送信側のパケット受信キューをクリアしておく．
		controllablePlayer.PacketReceiver.EraseAllPackets();
		
		// RECEIVER:
		foreach( var p in nonControllablePlayers ) {
			Coop_Helper coopHelper = p.ComponentCache.GetComponent<Coop_Helper>( true );
			coopHelper.ChangeNetworkMode( COOP_NETWORK_MODE.RECEIVER );
			// 受信側のパケット受信キューをクリアしておく．
			p.PacketReceiver.EraseAllPackets();
		}

		// INTERCOMMUNICATION
		var characters = Singleton<BattleManager>.I.GetCharacters(
			GetCharactersPlayerType.NonPlayer,
			GetCharactersTeamType.Any,
			GetCharactersLifeState.Alive
		);

		foreach( var character in characters ) {
			// Non-players without a Coop_Helper keep their mode, but their packet queues are still
			// cleared.
			Coop_Helper coopHelper = character.ComponentCache.GetComponent<Coop_Helper>( false );
			if( coopHelper ) {
				coopHelper.ChangeNetworkMode( COOP_NETWORK_MODE.INTERCOMMUNICATION );
			}
			// パケットをクリアしておく．
			character.PacketReceiver.EraseAllPackets();
		}

		// カメラのターゲット変更
		Singleton<BattleManager>.I.BattleCamera.ComponentCache.GetComponent<ChaseCameraController>( true ).ChasingTarget = controllablePlayer.CacheTrans;
		// The camera follows the controllable player with no offset for the whole skill.
		Singleton<BattleManager>.I.BattleCamera.ComponentCache.GetComponent<ChaseCameraController>( true ).ChasingTargetOffset = Vector3.zero;

		// if is_sender then
		if( isSender ) { 
			// Only a call with isSender true sends ALL_SLING_SKILL_BEGIN; a call with false runs
			// the same local steps without sending.
			var packet = PacketUtils.CreatePacketAddressedToCoopManager<Coop_Model_Base>(PACKET_TYPE.ALL_SLING_SKILL_BEGIN);
			Singleton<ValnetixWebSocket>.I.Send( packet );
		}
		

		//SE
		Sounds.I.PlayBattleSE(Sounds.I.SEParameter.AllSkill_Cutin);
		// カットイン開始
		IEnumerable<Player> cutInPlayers = StageObjectUtils.Alive<Player>( StageObjectManager.I.NonReservePlayers );
		
		foreach( var player in cutInPlayers ) {
			// Every alive non-reserve player enters the cut-in state, not only the two whose
			// points filled the gauge.
			player.State.Change(Logic_Character_State.STATE.PLAYER_CUT_IN);
		}
		// Completes once no cut-in player's base layer (layer 0) is in an animator state tagged
		// CUT_IN.
		var endCutInCondition = this.WaitUntil( () => {
			return cutInPlayers.All(p => p.CacheAnimator.GetCurrentAnimatorStateInfo(0).tagHash != AnimatorHashes.GetHash("CUT_IN"));
		});
		// After every cut-in has ended, each player switches to ALL_SLING_SKILL mode and starts
		// its finish timer.
		this.InvokeAfterCoroutine( endCutInCondition, () => {
			// begin all sling skill
			foreach( var player in cutInPlayers ) {
			player.ChangeSkillMode(PLAYER_SKILL_MODE.ALL_SLING_SKILL);
				UnityUtils.GetComponent<AllSlingSkillState>(player, true).StartFinishTimer();
			}
		});

	}
	

	public void EndAllSlingSkill(bool isSender) {
		if( isSender ) { 
			var packet = PacketUtils.CreatePacketAddressedToCoopManager<Coop_Model_Base>(PACKET_TYPE.ALL_SLING_SKILL_END);
			Singleton<ValnetixWebSocket>.I.Send( packet );
		}
		
		Player[] allPlayers;
		Player controllablePlayer;
		Player[] nonControllablePlayers;
		this.GetPlayers(out allPlayers, out controllablePlayer, out nonControllablePlayers);
		
		_logger.LogDebug( "The player `{0}' start to synchronize end of all-sling-skill as {1}.", 
		                 controllablePlayer, Singleton<CoopManager>.I.IsHost() ? "host" : "guest" );
		// Unlike BeginAllSlingSkill, players are included here, so every alive character returns
		// to CoopManager.CurrentNetworkMode.
		var characters = Singleton<BattleManager>.I.GetCharacters(
			GetCharactersPlayerType.Any,
			GetCharactersTeamType.Any,
			GetCharactersLifeState.Alive
		);
		foreach( var character in characters ) {
			Coop_Helper coopHelper = character.ComponentCache.GetComponent<Coop_Helper>( false );
			if( coopHelper ) {
				coopHelper.ChangeNetworkMode( Singleton<CoopManager>.I.CurrentNetworkMode );
			}
			// パケットをクリアしておく．
			character.PacketReceiver.EraseAllPackets();
		}

		
		foreach( var p in allPlayers ) {
			p.State.Change(Logic_Character_State.STATE.ALL_SLING_SKILL_END);
		}
		
		// 終了
		Singleton<BattleManager>.I.ChangeState(BATTLE_STATE.TURN_END);
		
		AllSlingUI.I.UpperUI.Hide();
		AllSlingUI.I.LowerUI.gameObject.SetActive(true);
		AllSlingUI.I.LowerUI.ResetUI();
		
		GUIManager.GetMenu<Menu_FaceInGame>().Open("None");
		GUIManager.GetMenu<Menu_TurnList>().Open(false);
		// Releases the lock taken in BeginAllSlingSkill with the same key.
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
	}
	
	public void AddCoopPoints(Player player, float points) {
		// Points from a player who is neither host nor guest are dropped, but the bars are still
		// refreshed.
		if( Singleton<CoopManager>.I.IsHostPlayer(player.Id) ) {
			this.HostCoopPoints += points;
		} else if( Singleton<CoopManager>.I.IsGuestPlayer(player.Id) ) {
			this.GuestCoopPoints += points;
		}
		this.RefreshCoopPointBars();
	}
	
	// My coop points.
	public float MainCoopPoints {
		get {
			return Singleton<CoopManager>.I.IsHost() ? this.HostCoopPoints : this.GuestCoopPoints; // my point first.
		}
	}
	
	// Friend's coop points.
	public float SubCoopPoints {
		get {
			return Singleton<CoopManager>.I.IsHost() ? this.GuestCoopPoints : this.HostCoopPoints;
		}
	}
	
	/// <summary>
	/// Tweens both bars over 0.5 s, starting from their current values. When the targets sum past
	/// 1, half of the excess comes off each. For example, main 80 and sub 60 give 0.8 and 0.6, so
	/// the overflow is (1.4 − 1) × 0.5 = 0.2 and the bars end at 0.6 and 0.4.
	/// </summary>
	public void RefreshCoopPointBars() {
			
		var initialProgress1 = AllSlingUI.I.LowerUI.Bar1.NormalizedProgress;
		var initialProgress2 = AllSlingUI.I.LowerUI.Bar2.NormalizedProgress;
		var destProgress1 = this.MainCoopPoints / 100.0f;
		var destProgress2 = this.SubCoopPoints / 100.0f;
		
		// Normalize.
		var overflow = (destProgress1 + destProgress2 - 1.0f) * 0.5f;
		if( overflow > 0.0f ) {
			destProgress1 -= overflow;
			destProgress2 -= overflow;
		}
		
		// Stopping the named tween first means a new refresh takes over from wherever the previous
		// animation left the bars.
		iTween.StopByName( this.gameObject, "refresh_coop_point");
		iTween.ValueTo( this.gameObject, new Hashtable {
			{"name", "refresh_coop_point"},
			{"from", 0.0f},
			{"to", 1.0f},
			{"time", 0.5f},
			{"easetype", iTween.EaseType.easeInOutQuad},
			{"onupdate", (Action<float>)(t => {
				AllSlingUI.I.LowerUI.Bar1.NormalizedProgress = Mathf.Lerp( initialProgress1, destProgress1, t);
				AllSlingUI.I.LowerUI.Bar2.NormalizedProgress = Mathf.Lerp( initialProgress2, destProgress2, t);
			})},
		});
	}
	
	/// <summary>
	/// Is this player created coop points?
	/// </summary>
	/// <returns><c>true</c>, if can all sling returns, <c>false</c> otherwise.</returns>
	/// <param name="player">Character.</param>
	private bool CanAllSling(Player player) {
		// A player can take part only if active, not eaten by a monster, and its weapon has at
		// least one sling skill.
		return player.gameObject.activeInHierarchy && 
			!player.Status.IsEatenByMonster && 
				player.Parameter.WeaponParam.GetSlingSkills().Any();
	}

	/// <summary>
	/// All conditions must hold at once, including at least one alive non-controllable partner that
	/// passes CanAllSling.
	/// </summary>
	public bool IsReadyForInvoke() {
		return (
			(this.HostCoopPoints + this.GuestCoopPoints >= 100) &&
			Singleton<BattleManager>.I.CurrentPlayer &&
			Singleton<CoopManager>.I.IsControllablePlayer(Singleton<BattleManager>.I.CurrentPlayer.Id) &&
			(Singleton<BattleManager>.I.CurrentPlayer.State.Current == Logic_Character_State.STATE.ATTACK_HOLD) &&
			(Singleton<BattleManager>.I.State.CurrentStateNo== BATTLE_STATE.TURN_MAIN 
                || Singleton<BattleManager>.I.State.CurrentStateNo== BATTLE_STATE.TURN_START) &&
			this.CanAllSling( Singleton<BattleManager>.I.CurrentPlayer ) &&
			StageObjectUtils.Alive(Singleton<CoopManager>.I.GetNonControllablePlayers()).Where(CanAllSling).Any()
		);
	}
	
	void Update() {
		if( Singleton<DataTransferManager>.I.CoopMode && Singleton<CoopManager>.I.IsCoop ) {
			if( this.IsReadyForInvoke() ) {
				AllSlingUI.I.LowerUI.ShowStartButton();
			} else {
				// Runs every frame while not ready, so the start button disappears as soon as any
				// condition fails.
				AllSlingUI.I.LowerUI.ResetUI();
			}
		}
	}
	
	public void ClearCoopPoints() {
		this._hostCoopPoints = 0.0f;
		this._guestCoopPoints = 0.0f;
		// The bars jump straight to zero here instead of being tweened.
		AllSlingUI.I.LowerUI.Bar1.NormalizedProgress = 0.0f;
		AllSlingUI.I.LowerUI.Bar2.NormalizedProgress = 0.0f;
	}
	
	public void RewindAllSlingTimer() {
		// The 15-second duration must match the total passed to SetRemainingTime in
		// AllSlingTickTimer.
		this._allSlingTimer = Time.realtimeSinceStartup + 15.0f;
	}
	
	public void AllSlingTickTimer() {
		AllSlingUI.I.UpperUI.SetRemainingTime( TimeSpan.FromSeconds(this.AllSlingTimer), TimeSpan.FromSeconds(15) );
	}
	
	private void GetPlayers(out Player[] allPlayers, out Player controllablePlayer, out Player[] nonControllablePlayers) {
		var characters = Singleton<BattleManager>.I.GetCharacters(
			GetCharactersPlayerType.NonReservePlayer,
			GetCharactersTeamType.Any,
			GetCharactersLifeState.Alive
		);
		allPlayers = characters.Cast<Player>().ToArray();
		var p = controllablePlayer = allPlayers.First( c =>
			Singleton<CoopManager>.I.IsControllablePlayer(c.Id) );
		// The controllable player is excluded by reference, so nonControllablePlayers holds every
		// other alive non-reserve player.
		nonControllablePlayers = allPlayers.Where( c => c != p).ToArray();
	}
	

}
