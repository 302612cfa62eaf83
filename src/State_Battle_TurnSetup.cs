/*
 * Runs the setup between battle turns as a sub-state machine stepped once per frame. It waits for
 * every non-reserve character to stand still, syncs all character statuses, swaps out dead
 * players, syncs turn info, judges whether the phase ends, dollies the camera to the next
 * character, and then hands control to TURN_START. Steps that start network or coroutine work set
 * the sub-state to IDLE, and their callbacks move it on. Turn order is computed in solo play or by
 * the co-op lobby owner and sent in a battle-change packet. Receivers then overwrite their active
 * player id and judge result with the packet's values.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class State_Battle_TurnSetup : State_Battle_Base
{
	public State_Battle_TurnSetup()
	{
	}

	/// <summary>
	/// IDLE means a callback is pending and will choose the next step.
	/// </summary>
	private enum SUB_STATE
	{
		IDLE,
		WAIT_FOR_ALL_CHARACTERS_TO_STOP,
		SYNC_ALL_CHARACTERS,
		CHANGE_DEAD_CHARACTER,
		SYNC_TURN_INFO,
		JUDGE,
		DOLLY_CAMERA_TO_NEXT_CHARACTER,
		FINISH,
	}

	private static Logger _logger = Logging.GetLogger("root.battlemanager.turn-setup");

	private SUB_STATE m_SubState;
	/// <summary>
	/// Set either by JudgeNextState or from the received turn-info packet; read by the JUDGE step.
	/// </summary>
	private JUDGE m_NextTurnEvent;
	public JUDGE NextTurnEvent { get { return m_NextTurnEvent; } }

	/// <summary>
	/// Seconds spent in the wait step; set back to zero on leaving it, so each turn's 5-second
	/// timeout starts fresh.
	/// </summary>
	private float _waitingTime = 0;

	public override void OnEnter()
	{
		_logger.LogDebug("TurnSetup: {0}", Singleton<BattleManager>.I.TurnNo);

		if (Owner.CurrentPlayer)
		{
			// 次のターンのプレイヤーのスキルをアクティブにする
			{
				GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
			}

			Owner.CurrentPlayer.UI.SetAttackBaseEffect(false);
		}

        // Entry always restarts the pipeline at the wait step, whatever the previous sub-state
        // was.
        m_SubState = SUB_STATE.WAIT_FOR_ALL_CHARACTERS_TO_STOP;
	}

	public override void OnExit()
	{
		// Releases the input lock held with this state as its key.
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
		GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
	}

	/// <summary>
	/// Advances at most one step per frame. Asynchronous steps switch to IDLE first, so later
	/// frames do not start them again.
	/// </summary>
	void Update()
    {
        switch (m_SubState)
        {
            case SUB_STATE.WAIT_FOR_ALL_CHARACTERS_TO_STOP:
                // All() is true on an empty set, so with no non-reserve characters the wait passes
                // at once.
                if (StageObjectManager.I.NonReserveCharacters.All(c => c.State.IsStationary))
                {
                    m_SubState = SUB_STATE.SYNC_ALL_CHARACTERS;
                    _waitingTime = 0.0f;
                }
                else if (_waitingTime >= 5.0f)
                {
                    // 無限に待機するのを避けるために、5秒以内に止まらないキャラクターがいたら強制的にWAITステートに遷移する
                    _logger.LogDebug("RESET states and mechanims of all characters!");
                    foreach (var c in StageObjectManager.I.NonReserveCharacters)
                    {
                        c.CacheAnimator.Play(AnimatorHashes.GetHash("Idle"));
                        c.State.Change(Logic_Character_State.STATE.WAIT);
                    }

                    m_SubState = SUB_STATE.SYNC_ALL_CHARACTERS;
                    _waitingTime = 0;
                }
                else
                {
                    float oldWaitingTime = _waitingTime;
                    _waitingTime += Time.deltaTime;
                    // Compares whole-second counts before and after adding deltaTime. Going from
                    // 0.98 to 1.02 gives 0 then 1, so one line is logged for each second crossed.
                    if (Mathf.FloorToInt(_waitingTime / 1f) > Mathf.FloorToInt(oldWaitingTime / 1f))
                    {
                        // log every 1 second
                        var movingCharacters = StageObjectManager.I.NonReserveCharacters.Where(c => !c.State.IsStationary).ToArray();
                        _logger.LogDebug("Waiting all characters ({0}) to stop in {1} seconds...",
                            String.Join(", ", movingCharacters.Select(c => c.ToString()).ToArray()), _waitingTime);
                    }
                }
                break;

            case SUB_STATE.SYNC_ALL_CHARACTERS:
                // IDLE is set before the sync starts, so only the completion callback, which may
                // run on a later frame, moves the state on.
                m_SubState = SUB_STATE.IDLE;
                SyncAllCharacters(() =>
                {
                    m_SubState = SUB_STATE.CHANGE_DEAD_CHARACTER;
                });
                break;

            case SUB_STATE.CHANGE_DEAD_CHARACTER:
                // Only the first listed dead player is handled here;
                // ExchangeDeadPlayerForAlivePlayer sets the next sub-state itself when it ends.
                if (Owner.CurrentDiePlayerList.Any())
                {
                    _logger.LogDebug("Dead player(s) ({0}) detected.", 
                        String.Join(", ", Owner.CurrentDiePlayerList.Select(c => c.ToString()).ToArray()));
                    m_SubState = SUB_STATE.IDLE;
                    ExchangeDeadPlayerForAlivePlayer();
                }
                else
                {
                    m_SubState = SUB_STATE.SYNC_TURN_INFO;
                }
                break;

            case SUB_STATE.SYNC_TURN_INFO: 
                m_SubState = SUB_STATE.IDLE;
                // The callback receives the SyncPoint's TimeDifference, which is given to
                // TakeNextTurn before JUDGE runs.
                SyncTurnInfo((float t) => 
                {
                    Owner.TakeNextTurn(t);
                    m_SubState = SUB_STATE.JUDGE;
                });
                break;

            case SUB_STATE.JUDGE:
                switch (m_NextTurnEvent)
                {
                    case JUDGE.PHASE_END:
                        Owner.ChangeState(BATTLE_STATE.PHASE_END);
                        break;
                    case JUDGE.CONTINUE:
                        m_SubState = SUB_STATE.DOLLY_CAMERA_TO_NEXT_CHARACTER;
                        break;
                }
                break;

			case SUB_STATE.DOLLY_CAMERA_TO_NEXT_CHARACTER:
				// The chase and pan callbacks below set FINISH once the camera moves complete.
				m_SubState = SUB_STATE.IDLE;
				{
                    if (Owner.ActiveCharacter == null)
                    {
                        m_SubState = SUB_STATE.FINISH;
                        break;
                    }

					// The nearest opponent is taken from the turn owner before it may be replaced
					// by its eater below.
					CharacterBase nextTarget = Owner.CurrentCharacter;

					// パン対象は最も近い敵
					CharacterBase panTarget = StageObjectUtils.NearestOpponent(nextTarget);

					// 自分がモンスターに食べられていたらモンスターを追う
					if (nextTarget.Status.IsEatenByMonster)
					{
						nextTarget = nextTarget.Status.Eater;
					}

					// Midpoint of every other living character; it stays at the origin when
					// nextTarget is the only one alive.
					var otherPositions = StageObjectUtils.Alive(Singleton<BattleManager>.I.GetCharacters())
						.Where(c => c != nextTarget)
						.Select(c => c.CacheTrans.position)
						.ToArray();

					Vector3 targetPoint = Vector3.zero;
					if (otherPositions.Any())
					{
						targetPoint = GeometryUtils.GetMiddlePoint(otherPositions);
					}

					// InvokeAfterCoroutine waits on this yield instruction before deciding whether
					// to pan.
					YieldInstruction chaseCoroutine = Owner.BattleCamera.StartChasingFromDolly(nextTarget.CacheTrans, nextTarget.CameraDistance, 0.75f);

					// マップ位置に追いついたら、他のキャラクターの中間点の方向にパンする
					AIUtil.InvokeAfterCoroutine(this,
							() => 
							{
								// Only a friendly, uneaten character with a distinct nearest
								// opponent gets the extra pan; otherwise FINISH follows the chase
								// directly.
								if (nextTarget.PlayerType == PLAYER_TYPE.FRIEND 
									&& !nextTarget.Status.IsEatenByMonster
									&& panTarget != null 
									&& panTarget != nextTarget)
								{
									AIUtil.InvokeAfterCoroutine(this, () => { m_SubState = SUB_STATE.FINISH; }, Owner.BattleCamera.Pan(targetPoint, 0.5f));
								}
								else
								{
									m_SubState = SUB_STATE.FINISH;
								}
							},
							chaseCoroutine);
				}
				break;

			case SUB_STATE.FINISH:
				m_SubState = SUB_STATE.IDLE;
                // Resumes the current character's state before TURN_START takes over.
                if (Owner.CurrentCharacter != null)
                    Owner.CurrentCharacter.State.Resume();
                Owner.ChangeState(BATTLE_STATE.TURN_START);
				break;
		}
	}

	/// <summary>
	/// The sending side packs coop points and each sync-enabled character's status, and the
	/// receiving side applies them, skipping ids it lacks. completionHandler is handed to the
	/// SyncPoint. The connecting indicator shown here in co-op is hidden in SyncTurnInfo's
	/// completion.
	/// </summary>
	private void SyncAllCharacters(System.Action completionHandler)
	{
		_logger.LogDebug("Synchronizing all characters...");

		if (Singleton<CoopManager>.I.IsCoop)
		{
			Singleton<GUIManager>.I.DispConnecting(true);
		}

		// Tells the SyncPoint which role this client plays, based on the SENDER network mode.
		bool isSender = (Singleton<CoopManager>.I.CurrentNetworkMode == COOP_NETWORK_MODE.SENDER);
		SyncPoint<Coop_Model_Status> sync = new SyncPoint<Coop_Model_Status>();
		sync.Start(
			() =>
			{
				Coop_Model_Status packet = new Coop_Model_Status();
				packet.host_coop_points = AllSlingSkillManager.I.HostCoopPoints;
				packet.guest_coop_points = AllSlingSkillManager.I.GuestCoopPoints;
				foreach (Logic_Character_Sync c in StageObjectManager.I.Characters.GameObjects().Components<Logic_Character_Sync>())
				{
					packet.status_list.Add(c.CreateSyncStatus());
				}
				return packet;
			},
			(Coop_Model_Status packet) =>
			{
				AllSlingSkillManager.I.HostCoopPoints = packet.host_coop_points;
				AllSlingSkillManager.I.GuestCoopPoints = packet.guest_coop_points;
				// Bars are refreshed after both point totals are written, so they show the pair
				// from one packet.
				AllSlingSkillManager.I.RefreshCoopPointBars();

				foreach(Coop_Model_Status.Status s in packet.status_list)
				{
					var c = StageObjectManager.I.GetCharacter(s.id);
					if (c == null)
					{
						_logger.LogError("Character sync failed. The receiver doesn't have the character `{0}'!", s.id);
						continue;
					}
					var sync_c = c.GetComponent<Logic_Character_Sync>();
					// Characters without a Logic_Character_Sync component are skipped without a
					// log.
					if (sync_c)
					{
						sync_c.SyncStatus(s);
					}
				}
			},
			completionHandler,
			isSender);
	}

	/// <summary>
	/// Waits until the dead player's object is inactive, then picks a living reserve: through
	/// ChangeUtil in co-op, otherwise the first alive one. It syncs the chosen pair with the host's
	/// ids and applies the change. Each branch ends by setting SYNC_TURN_INFO or by recursing for
	/// the next dead player.
	/// </summary>
	private void ExchangeDeadPlayerForAlivePlayer()
	{
		_logger.LogDebug("Exchanging the dead player for an alive player...");

		int fromId = Owner.CurrentDiePlayerList[0].Id;
		Player dead_player = Owner.StageObjectManager.GetPlayer(fromId);
		// Captured by the closures below and may be overwritten by the received packet.
		int toId = 0;

		_logger.LogDebug("Waiting the dead player to end dying motion...");
		YieldInstruction wait = UnityUtils.WaitUntil(this, () => !dead_player.gameObject.activeInHierarchy);
		UnityUtils.InvokeAfterCoroutine(this, wait, () =>
		{
			if (Owner.StageObjectManager.ReservePlayers.Alive().Any())
			{
				if (Singleton<DataTransferManager>.I.CoopMode)
				{
					toId = Owner.ChangeUtil.GetReservePlayerIdForCoop(fromId);
				}
				else
				{
					// Any() above guarantees FirstOrDefault finds a player here.
					toId = Owner.StageObjectManager.ReservePlayers.Alive().FirstOrDefault().Id;
				}
				// If the chosen player is already dead, that dead entry is dropped. In co-op with
				// more dead players queued, the next one is tried.
				if (Owner.StageObjectManager.GetPlayer(toId).IsDead)
				{
					_logger.LogDebug("The player `{0}' that the dead player exchanging for is already dead!", Owner.StageObjectManager.GetPlayer(toId));

					Owner.CurrentDiePlayerList.RemoveAt(0);
					if (Singleton<CoopManager>.I.IsCoop && Owner.CurrentDiePlayerList.Count >= 1)
					{
						ExchangeDeadPlayerForAlivePlayer();
					}
					else
					{
						m_SubState = SUB_STATE.SYNC_TURN_INFO;
					}
				}
				else
				{
					_logger.LogDebug("Start exchanging the dead player `{0}' for the player `{1}'...", dead_player, Owner.StageObjectManager.GetPlayer(toId));

					SyncPoint<Coop_Model_ChangePlayer> sync = new SyncPoint<Coop_Model_ChangePlayer>();
					sync.Start(
						() => { return Owner.ChangeUtil.CreatePacket(fromId, toId); },
						(Coop_Model_ChangePlayer packet) =>
						{
							// The receiver adopts the sender's ids, so both sides swap the same
							// pair.
							fromId = packet.fromPlayerId;
							toId = packet.toPlayerId;
						},
						() =>
						{
							Owner.ChangeUtil.Change(fromId, toId);
							// Priority is the primary sort key in UpdateGroupOrder, so the
							// incoming player's group ranks ahead of any group with lower
							// priority.
							Owner.StageObjectManager.GetPlayer(toId).SpeedCounter.Priority = 20;

							_logger.LogDebug("Exchanging the dead player `{0}' for the player `{1}' is successful!", dead_player, Owner.StageObjectManager.GetPlayer(toId));
							m_SubState = SUB_STATE.SYNC_TURN_INFO;
						},
						Singleton<CoopManager>.I.IsHost());
				}
			}
			else
			{
				_logger.LogDebug("Exchanging players failed. No reserve players are exchangeable.");
				if (Owner.CurrentDiePlayerList.Count >= 1)
				{
					// The count check keeps RemoveAt(0) from throwing on an empty list.
					Owner.CurrentDiePlayerList.RemoveAt(0);
				}
				m_SubState = SUB_STATE.SYNC_TURN_INFO;
			}
		});
	}

	/// <summary>
	/// Solo games and the lobby owner compute the next turn before syncing. The callback passed
	/// after 15f recomputes it locally when this client is not the owner. On completion,
	/// TakeNextTurn runs through completionHandler, then the network mode updates, and then the
	/// connecting indicator is hidden.
	/// </summary>
	private void SyncTurnInfo(System.Action<float> completionHandler)
	{
		_logger.LogDebug("Synchronizing the turn info...");

		Coop_Model_BattleChange.Status[] speedStatuses = null;
		// speedStatuses stays null on non-owner co-op clients, so their packet carries no
		// statuses.
		if (!Singleton<CoopManager>.I.IsCoop || Singleton<DataTransferManager>.I.LobbyModel.isOwner)
		{
			speedStatuses = UpdateCurrentCharacter();
		}

		SyncPoint<Coop_Model_BattleChange> sync = new SyncPoint<Coop_Model_BattleChange>();
		sync.Start(
			() =>
			{
				var packet = new Coop_Model_BattleChange(Owner.ActivePlayerId, m_NextTurnEvent);
				packet.turn_no = Owner.TurnNo;
				if (speedStatuses != null)
				{
					packet.Statuses.AddRange(speedStatuses);
				}
				return packet;
			},
			(Coop_Model_BattleChange packet) =>
			{
				Owner.ActivePlayerId = packet.activePlayerId;
				// The received judge replaces the local one, so the JUDGE step follows the
				// sender's decision.
				m_NextTurnEvent = (JUDGE)packet.judge;

				foreach(Coop_Model_BattleChange.Status s in packet.Statuses)
				{
					var c = StageObjectManager.I.GetCharacter(s.Id);
					if (c == null)
					{
						_logger.LogError("Character sync failed. The receiver doesn't have the character `{0}'!", s.Id);
						continue;
					}
					var sync_c = c.GetComponent<Logic_Character_Sync>();
					if (sync_c)
					{
						sync_c.SyncSpeedStatus(s);
					}
				}
				// Regrouping after the speeds are applied rebuilds the turn list from the synced
				// values.
				UpdateGroupOrder();
			},
			() =>
			{
				completionHandler(sync.TimeDifference);
				Owner.UpdateNetworkMode();
				Singleton<GUIManager>.I.DispConnecting(false);
			},
			Singleton<CoopManager>.I.IsHost(),
			15f,
			() =>
			{
				if (!Singleton<DataTransferManager>.I.LobbyModel.isOwner)
				{
					UpdateCurrentCharacter();
				}
			});
	}

	/// <summary>
	/// Judges the next turn. On CONTINUE it advances speeds, regroups, makes the owner of the first
	/// group's first member active and resets the current character's speed counter. It returns
	/// null on PHASE_END, so no statuses are sent.
	/// </summary>
	private Coop_Model_BattleChange.Status[] UpdateCurrentCharacter()
	{
		Coop_Model_BattleChange.Status[] speedStatuses = null;
		m_NextTurnEvent = JudgeNextState();
		if (NextTurnEvent != JUDGE.PHASE_END)
		{
			speedStatuses = UpdateSpeedOfCharacters();
			UpdateGroupOrder();

			CharacterBase cb = Singleton<BattleManager>.I.Groups.First().Members.First().Owner;
			Owner.ActivePlayerId = cb.Id;

			Singleton<BattleManager>.I.CurrentCharacter.SpeedCounter.Reset();
		}

		return speedStatuses;
	}

	private JUDGE JudgeNextState()
	{
		// In the first battle the phase ends once TurnNo reaches 6, before survivors are checked.
		if (Singleton<DataTransferManager>.I.IsFirstBattle && 6 <= Owner.TurnNo)
			return JUDGE.PHASE_END;

		// 両方のチームに生存者がいる場合は継続
		IEnumerable<CharacterBase> enemies = StageObjectUtils.Alive(StageObjectUtils.Enemies(StageObjectManager.I.Characters));
		_logger.LogDebug("Alive enemies: {0}", String.Join(", ", enemies.Select(c => c.ToString()).ToArray()));
		if (!enemies.Any())
			return JUDGE.PHASE_END;
		IEnumerable<Player> players = StageObjectUtils.Alive(StageObjectManager.I.Players);
		_logger.LogDebug("Alive players: {0}", String.Join(", ", players.Select(c => c.ToString()).ToArray()));
		if (!players.Any())
			return JUDGE.PHASE_END;

		return JUDGE.CONTINUE;
	}

	/// <summary>
	/// Each chained OrderBy is a stable full sort, so the last one is the primary key. Groups are
	/// ordered by Priority descending, then CurrentSpeed descending, then owner Id ascending, all
	/// taken from each group's first member. Example: A(priority 0, speed 5, id 3), B(0, 5, 1) and
	/// C(20, 1, 2) sort as C, B, A.
	/// </summary>
	private void UpdateGroupOrder()
	{
		IEnumerable<CharacterBase> aliveCharacters = StageObjectUtils.Alive(StageObjectManager.I.NonReserveCharacters);
		SpeedCounter.Group[] groups =
			aliveCharacters.Select(c => c.SpeedCounter.GetGroup())
			.Distinct()
			.OrderBy(g => g.Members.First().Owner.Id)
			.OrderByDescending(g => g.Members.First().CurrentSpeed)
			.OrderByDescending(g => g.Members.First().Priority)
			.ToArray();
		Owner.Groups.Clear();
		Owner.Groups.AddRange(groups);

		foreach (var g in Owner.Groups)
		{
			_logger.LogDebug("Group `{0}': Priority={1}, CurrentSpeed={2}", g.GroupId, g.Members.First().Priority, g.Members.First().CurrentSpeed);
		}

		GUIManager.GetMenu<Menu_TurnList>().Refresh();
		GUIManager.GetMenu<Menu_TurnList>().Open();
	}

	/// <summary>
	/// Advances each living non-reserve character's speed counter and collects speed statuses from
	/// those with a sync component.
	/// </summary>
	private Coop_Model_BattleChange.Status[] UpdateSpeedOfCharacters()
	{
		IEnumerable<CharacterBase> aliveCharacters = StageObjectUtils.Alive(StageObjectManager.I.NonReserveCharacters);
		List<Coop_Model_BattleChange.Status> speedStatuses = new List<Coop_Model_BattleChange.Status>();
		foreach (CharacterBase c in aliveCharacters)
		{
			c.SpeedCounter.UpdateSpeed();
			var sync_c = c.GetComponent<Logic_Character_Sync>();
			if (sync_c)
			{
				speedStatuses.Add(sync_c.CreateSpeedSyncStatus());
			}
		}
		return speedStatuses.ToArray();
	}

}
