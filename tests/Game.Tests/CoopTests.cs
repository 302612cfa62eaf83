/*
 * Tests co-op on the guest's and the host's side: the lobby search from the home screen, lobbies
 * joined from an invitation link, and the lobby and battle of the Battle scene. Host is a second
 * relay client that speaks as the other device. It registers under its own token, collects every
 * text packet on a background thread and sends packets stamped as the partner's would be. The
 * helpers build on each other in this order: Lobbies, Lobby, ChooseAndStart, CoopBattle,
 * GuestsTurn. SetUpTurn and Operate then play each turn as the host would, and the tests check the
 * packets Host received and the request lines in Play.Requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// Co-op: the lobby select from the home screen's Co-op button (J24), joining a lobby from an invitation link (J26)
// and the lobby of the Battle scene with its partner on the relay (J25), against the server stand-in.
public class CoopTests
{
	/// <summary>The co-op lobby list of the colosseum's quest, searched worldwide (with the device's location service
	/// on or off).</summary>
	static Menu_LobbySelect Lobbies(bool located = true)
	{
		Play.Home();
		// The location is set before the button is pressed. located false turns the location
		// service off, and the coordinates come back in the create request.
		UnityHost.SetLocation(35.5f, 139.25f, located);
		Play.Press("CoopButton");
		var select = Play.Wait<Menu_LobbySelect>();
		Play.Press("ButtonMultiDungeon");
		Play.Press("ButtonQuest");
		// Play.Screen becomes the failure message, so a timeout reports what was on screen.
		Assert.True(UnityHost.RunUntil(() => select.m_LobbySelect.activeSelf, 5f), Play.Screen());
		return select;
	}

	static bool InCoopBattle(string myToken)
	{
		// The battle counts as co-op only once the Battle scene is loaded, the battle type is
		// MULTI and the lobby model's f holds this device's token. That token is guest-1 when
		// applying to a lobby and owner-2 when creating one.
		return UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 10f) &&
			DataTransferManager.I.BattleType == DataTransferManager.BATTLE_TYPE.MULTI && DataTransferManager.I.LobbyModel.f == myToken;
	}

	static string Hash(string text)
	{
		// An MD5 digest as lowercase hex, two digits a byte, 32 characters; the create test
		// compares it with the hash sent for the joined latitude and longitude text.
		var hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
		return string.Concat(hash.Select(b => b.ToString("x2")));
	}

	[Fact]
	public void ALobbyOfTheSearchIsAppliedToAndTheCoopBattleLoads()
	{
		Play.Server();
		Lobbies();
		// The search asks for quest 201 with type 1, which the later lobby requests refer to.
		Assert.Contains("coop/search/questId/201 type=1", Play.Requests());
		Play.Press("ButtonLobby");
		Play.Shown("LOBBY_APPLY");
		Play.Press("ButtonYes");

		Assert.True(InCoopBattle("guest-1"), Play.Screen());
		Assert.Contains(Play.Requests(), r => r.StartsWith("coop/apply targetUserId=2 token=1") && r.Contains(" tid="));
	}

	[Fact]
	public void ALobbyMadeForPlayersNearbySendsTheLocationAndItsHash()
	{
		Play.Server();
		Lobbies();
		Play.Press("ButtonCreateLobby");
		Play.Press("ButtonCreateLobbyLocation");
		Play.Shown("LOBBY_LOCATION_PERMISSION");
		Play.Press("ButtonYes");

		Assert.True(InCoopBattle("owner-2"), Play.Screen());
		// Both numbers go through float.ToString in the current culture, and the expected request
		// and its hash are built from these same strings.
		string lat = 35.5f.ToString(), lon = 139.25f.ToString();
		Assert.Contains(Play.Requests(), r => r.StartsWith("coop/create questId=201 token=1") &&
			r.Contains(" wf=0 lat=" + lat + " lon=" + lon + " hash=" + Hash(lat + lon) + " near=1 tid="));
	}

	[Fact]
	public void WithoutTheLocationTheNearbySearchIsNotSent()
	{
		Play.Server();
		Lobbies(false);
		// Location is off here, so the nearby search must stop at the failure dialog without any
		// request.
		Play.Press("ButtonLobbySearchingNearing");
		Play.Press("ButtonYes");

		Play.Shown("GET_LOCATION_DATA_FAILED");
		Assert.DoesNotContain(Play.Requests(), r => r.StartsWith("coop/searchnear"));
	}

	[Fact]
	public void AnEmptySearchSaysNoLobbyWasFound()
	{
		Play.Server();
		// The search answers with no lobbies, so the list must stay empty and the not-found dialog
		// show.
		Play.Answer("coop/search/questId/201", "{\"lobbies\": []}");
		var select = Lobbies();

		Play.Shown("LOBBY_NOT_FOUND");
		Assert.Empty(select.m_LobbyListItems);
	}

	/// <summary>The app comes back to the front after the invitation link left its lobby token.</summary>
	static void FollowLink(string token)
	{
		// The token goes where LoginManager reads it, and OnApplicationFocus(true) is what the app
		// receives when it comes back to the front.
		PlayerPrefs.SetString(LoginManager.PLAYER_PREFS_KEY_FOR_LOBBY_TOKEN, token);
		LoginManager.I.gameObject.SendMessage("OnApplicationFocus", true);
	}

	[Fact]
	public void AnInvitationLinkJoinsItsLobbyAfterTwoConfirmations()
	{
		Play.Server();
		Play.Home();
		FollowLink("lobby2");
		Play.Shown("COOP_LINE_CONFIRM_DIALOG_BODY");
		Play.Press("ButtonYes");
		Play.Shown("COOP_LINE_CONFIRM_MSG");
		Play.Press("ButtonOK");

		Assert.True(InCoopBattle("guest-1"), Play.Screen());
		Assert.Contains(Play.Requests(), r => r.StartsWith("coop/find/ lobbyToken=lobby2 token=1"));
		// After the join the stored token reads as empty, so the link is not followed twice.
		Assert.Equal("", LoginManager.GetPartnerLobbyToken());
	}

	[Fact]
	public void AnInvitationToAnAppTooOldForCoopOffersTheStore()
	{
		Play.Server();
		// The find answer says the app cannot play co-op, so the join stops at the store dialog
		// and the scene stays UIScene.
		Play.Edit("coop/find", "\"canMultiPlay\": true", "\"canMultiPlay\": false");
		Play.Home();
		FollowLink("lobby2");
		Play.Press("ButtonYes");

		Play.Shown("COOP_MIN_STABLE_VERSION_DIALOG_MSG");
		Assert.Equal("UIScene", Application.loadedLevelName);
	}

	[Fact]
	public void AnInvitationWhileABattleWaitsToBeResumedIsDropped()
	{
		Play.Server();
		Play.Home();
		// A saved battle-resume record is what makes the invitation be dropped.
		SerializeHelper.Serialize(SerializeHelper.CHECK_BATTLE_EXIST_SAVE_DATA, new CheckBattleExistSaveModel("t", "101", "0", 255));
		// The line count marks where new output starts, so only lines printed after the link are
		// searched for a dialog.
		int shown = Play.Lines.Count;
		FollowLink("lobby2");
		UnityHost.RunFor(3f);

		Assert.DoesNotContain(Play.Lines.Skip(shown), l => l.Contains("Dialog"));
		Assert.Equal("", LoginManager.GetPartnerLobbyToken());
	}

	/// <summary>The lobby's host (or, given the tokens turned round, its guest): the other device, a client of the relay
	/// that registers with its token.</summary>
	sealed class Host : IDisposable
	{
		/// <summary>
		/// The socket is shared between the test thread, which sends, and the reader thread, which
		/// receives.
		/// </summary>
		readonly ClientWebSocket socket = new ClientWebSocket();
		/// <summary>
		/// Written by the reader thread and read by the test, so every access takes the lock on the
		/// list itself.
		/// </summary>
		readonly List<JsonData> received = new List<JsonData>();
		readonly string me, partner;
		/// <summary>
		/// Each packet sent through Send(Coop_Model_Base) takes the next number from 100 upwards as
		/// its s.
		/// </summary>
		int sequence = 100;

		public Host(string me = "owner-2", string partner = "guest-1")
		{
			this.me = me;
			this.partner = partner;
			// Connecting blocks until done, and the first message registers this client under its
			// own token as f.
			socket.ConnectAsync(new Uri("ws://localhost:8103/relay"), CancellationToken.None).Wait();
			Send("{\"c\": 1, \"f\": \"" + me + "\"}");
			// The reader keeps collecting while messages are text; a close, or the exception
			// raised once Dispose closes the socket, ends the thread quietly. IsBackground keeps
			// it from holding the test process open.
			new Thread(() => {
				var buffer = new byte[65536];
				try {
					for (var r = Receive(buffer); r.MessageType == WebSocketMessageType.Text; r = Receive(buffer))
						lock (received) received.Add(JsonMapper.ToObject(Encoding.UTF8.GetString(buffer, 0, r.Count)));
				} catch (Exception) {
				}
			}) { IsBackground = true }.Start();
		}

		WebSocketReceiveResult Receive(byte[] buffer)
		{
			// Blocks on Result, so this runs only on the reader thread.
			return socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
		}

		/// <summary>The packets the guest sent to the host.</summary>
		public List<JsonData> Received { get { lock (received) return received.ToList(); } }

		/// <summary>Sends the guest a character choice packet (PLAYER_SELECT).</summary>
		public void Select(bool complete, bool cancelled, params int[] indexes)
		{
			// sc marks the choice complete, pc marks a cancel, and cids lists the chosen character
			// indexes; Select(false, true) is how the tests make the partner leave.
			Send("{\"f\": \"" + me + "\", \"t\": \"" + partner + "\", \"id\": 1000, \"c\": " + (int)PACKET_TYPE.PLAYER_SELECT + ", \"s\": 1, \"sc\": " +
				(complete ? "true" : "false") + ", \"pc\": " + (cancelled ? "true" : "false") + ", \"cids\": [" + string.Join(", ", indexes) + "]}");
		}

		/// <summary>Sends the guest a packet of the host's own model, stamped as the host's relay client stamps it.</summary>
		public void Send(Coop_Model_Base packet)
		{
			// f, t and s are overwritten here, so the packets can be built without them.
			packet.f = me;
			packet.t = partner;
			packet.s = sequence++;
			Send(JSONSerializer.Serialize(packet, packet.GetType()));
		}

		/// <summary>Answers the guest's turn setup as the host: every character's status (after the guest's own turn, the
		/// sync point that answers the guest's status), then whose turn it is (or the judge that ends the phase).</summary>
		public void SetUpTurn(int activePlayerId, JUDGE judge = JUDGE.CONTINUE, bool afterGuestsTurn = false)
		{
			// The host's answer counts only while the guest waits in TURN_SETUP. The failure
			// message carries the state and the screen.
			Assert.True(UnityHost.RunUntil(() => BattleManager.I.State.CurrentStateNo == BATTLE_STATE.TURN_SETUP, 20f), BattleManager.I.State.CurrentStateNo + Play.Screen());
			// After the guest's own turn, the guest's latest SYNC_STATUS is answered with a sync
			// point. The point copies that packet's s as sync_no and its tt as time.
			if (afterGuestsTurn) {
				JsonData sent = null;
				Assert.True(UnityHost.RunUntil(() => (sent = Received.LastOrDefault(p => (int)p["c"] == (int)PACKET_TYPE.SYNC_STATUS)) != null, 10f), Play.Screen());
				var sync = PacketUtils.CreatePacketAddressedToCoopManager<Coop_Model_SyncPoint>(PACKET_TYPE.SYNC_POINT);
				sync.sync_no = (int)sent["s"];
				// InvariantCulture reads the JSON's decimal point the same way in any locale.
				sync.time = float.Parse(sent["tt"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
				Send(sync);
			} else {
				// The host's bars are the guest's: each device's points reach the other in their packets.
				var status = new Coop_Model_Status { host_coop_points = AllSlingSkillManager.I.HostCoopPoints, guest_coop_points = AllSlingSkillManager.I.GuestCoopPoints };
				foreach (var c in StageObjectManager.I.Characters.Select(c => c.GetComponent<Logic_Character_Sync>()).Where(c => c != null))
					status.status_list.Add(c.CreateSyncStatus());
				Send(status);
			}
			Send(new Coop_Model_BattleChange(activePlayerId, judge) { turn_no = BattleManager.I.TurnNo });
			// Any judge other than CONTINUE ends the phase, so no turn starts and there is nothing
			// to wait for.
			if (judge != JUDGE.CONTINUE) return;
			Assert.True(UnityHost.RunUntil(() => BattleManager.I.State.CurrentStateNo == BATTLE_STATE.TURN_MAIN, 20f), BattleManager.I.State.CurrentStateNo + Play.Screen());
			Assert.Equal(activePlayerId, BattleManager.I.ActivePlayerId);
		}

		/// <summary>Sends the operations of the host's player as its Coop_Helper sends them.</summary>
		public void Operate(int playerId, params Operation[] operations)
		{
			foreach (var operation in operations) {
				// Each operation is stamped with the guest's current turn time and turn number and
				// aimed at the given player, so the guest takes it as belonging to this turn.
				var packet = Coop_Model_OperationPacket.ToPacket(operation);
				packet.time = BattleManager.I.TurnTime;
				packet.dest_object_id = playerId;
				packet.turn_no = BattleManager.I.TurnNo;
				Send(packet);
			}
		}

		void Send(string json)
		{
			// Each string goes out as one complete text message.
			socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		public void Dispose()
		{
			// Closing the socket also ends the reader thread; the tests call this early to make
			// the partner leave.
			socket.Dispose();
		}
	}

	/// <summary>The lobby of the Battle scene, entered by applying to the host's lobby of the search.</summary>
	static Menu_Lobby Lobby()
	{
		// Applies to the first lobby of the search, as the apply test does, but only waits for the
		// Battle scene and its lobby menu.
		Lobbies();
		Play.Press("ButtonLobby");
		Play.Press("ButtonYes");
		Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "Battle", 10f), Play.Screen());
		return Play.Wait<Menu_Lobby>();
	}

	[Fact]
	public void TheLobbyTradesTheChoicesWithTheHostOverTheRelayAndAsksForTheBattle()
	{
		Play.Server();
		using (var host = new Host()) {
			ChooseAndStart(Lobby(), host);

			// Both devices chose indexes 0 and 1, so the battle request must list them on both
			// sides.
			Assert.True(UnityHost.RunUntil(() => Play.Requests().Any(r => r.StartsWith("coop/battle myIndexes=0,1 partnerIndexes=0,1 token=1")), 5f), Play.Screen());
			var choice = host.Received.Last(p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_SELECT);
			Assert.True((bool)choice["sc"]);
			Assert.Equal("[0,1]", choice["cids"].ToJson());
		}
	}

	/// <summary>The guest picks its first two characters and starts the battle with the host's choice.</summary>
	static void ChooseAndStart(Menu_Lobby lobby, Host host)
	{
		// The host answers only after the guest's INIT from guest-1 has arrived, so the choice is
		// not sent before the guest listens.
		Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.INIT && (string)p["f"] == "guest-1"), 5f));
		host.Select(true, false, 0, 1);
		Assert.True(UnityHost.RunUntil(() => CoopManager.I.PartnerSelected, 5f));
		// The portrait window's characters come from the lobby's locator field.
		var window = Play.Field<PrefabLocator>(lobby, "_playerRegularSelectWindowLocatorPortrait").GetInstance<LobbyRegularSelectWindow>();
		// The guest's own window shows its own characters (guestCharas of coop/charas).
		Assert.Equal(new[] { 1, 2, 3 }, window.GetComponentsInChildren<LobbyCharacterSelectButton>().Select(c => c.GetUIPlayer().CharaModel.charaId));
		foreach (var character in window.GetComponentsInChildren<LobbyCharacterSelectButton>().Take(2)) {
			// The select button's callback is called directly rather than tapped.
			Play.Field<EX2D_Button>(character, "selectButton").OnButtonPressedCallBack();
			UnityHost.RunFor(0.5f);
		}
		Play.Press("ButtonReady");
		QuestTests.Says("LOBBY_CHARA_SELECTE_COMPLETE");
		Play.Press("ForwardButton");
	}

	/// <summary>The co-op battle on the guest's device, once its four players are on the field.</summary>
	static void CoopBattle(Host host)
	{
		ChooseAndStart(Lobby(), host);
		// Four players, two from each device, mean both sides are on the field.
		Assert.True(UnityHost.RunUntil(() => StageObjectManager.I != null && StageObjectManager.I.Players.Count() == 4, 20f), Play.Screen());
	}

	[Fact]
	public void AHostLeavingTheCoopBattleIsPlayedByTheAIUpToTheResult()
	{
		Play.Server();
		using (var host = new Host()) {
			CoopBattle(host);
			host.Dispose();
			// The turn's sync waits 15 s for the host before it gives the host up.
			UnityHost.RunUntil(() => GUIManager.GetMenu<Menu_ActionDialog>().CurrentState == EX2D_GUIController.State.Opened, 30f);
			QuestTests.Says("AI_NOTIFICATE_DESCRIPTION");
			Play.Press("ForwardButton");
			// The guest now plays the host's players, and each of them must carry an ICharacterAI
			// component.
			Assert.True(CoopManager.I.IsAI);
			Assert.All(StageObjectManager.I.Players.Where(p => PlayerConstants.HostPlayerIds.Contains(p.Id)),
				p => Assert.Contains(p.GetComponents<MonoBehaviour>(), m => m is ICharacterAI));
			// Every enemy takes 100% damage, so the battle ends and the result request must carry
			// ai=1.
			foreach (var c in StageObjectUtils.Enemies(StageObjectManager.I.Characters).ToArray())
				c.Operator.ExecuteOperations(new Operation[] { new PercentDamageOperation { percent = 100f } });
			Assert.True(UnityHost.RunUntil(() => Play.Requests().Any(r => r.StartsWith("coop/result ")), 40f), Play.Screen());
			Assert.Contains(" ai=1", Play.Requests().Single(r => r.StartsWith("coop/result ")));
		}
	}

	[Fact]
	public void ALostCoopBattleWhoseHostLeavesInsteadOfChoosingIsContinuedWithGoldAndThePartyRevives()
	{
		Play.Server();
		using (var host = new Host()) {
			CoopBattle(host);
			var players = StageObjectManager.I.Players.ToArray();
			// All four players are put down, and the host's PHASE_END then has the guest wait on
			// the host's continue choice.
			foreach (var p in players)
				p.Operator.ExecuteOperations(new Operation[] { new PercentDamageOperation { percent = 100f, damage_flags = DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE } });
			Assert.True(UnityHost.RunUntil(() => players.All(p => p.IsDead && !p.gameObject.activeInHierarchy), 10f), Play.Screen());
			host.SetUpTurn(PlayerConstants.FirstPlayerId, JUDGE.PHASE_END);
			var wait = GUIManager.GetMenu<Menu_MultiContinueDialog>();
			Assert.True(UnityHost.RunUntil(() => wait.CurrentState == EX2D_GUIController.State.Opened, 20f), Play.Screen());
			Assert.StartsWith("COOP_CONTINUE_PARTNER_BODY", Play.Field<TextMesh>(wait, "descText").text);
			host.Dispose();
			// The guest waits 60 s for the host's choice.
			UnityHost.RunFor(60f);
			QuestTests.Says("COOP_CONTINUE_TIMEOUT");
			Play.Press("ForwardButton");
			QuestTests.Says("CONTINUE_BODY");
			Play.Press("ForwardButton");

			Assert.True(UnityHost.RunUntil(() => players.All(p => !p.IsDead), 30f), Play.Screen());
			Assert.Contains(Play.Requests(), r => r.StartsWith("coop/continue token=") && r.Contains(" ai=1"));
			// The gold the test expects the player to have once the continue has gone through.
			Assert.Equal(4, BattleManager.I.BattleData.PrevMyExt.myExt.gold);
		}
	}

	[Fact]
	public void AHostsTurnPacketsMoveItsPlayerOnTheGuestsFieldAndTheGuestsTurnIsSentBack()
	{
		Play.Server();
		using (var host = new Host()) {
			CoopBattle(host);
			host.SetUpTurn(PlayerConstants.FirstPlayerId);
			var player = StageObjectManager.I.GetPlayer(PlayerConstants.FirstPlayerId);
			var start = player.CacheTrans.position;
			// Hold, pull forward and release shoot the host's player, which must then move more
			// than one unit on the guest's field.
			host.Operate(player.Id,
				new CharacterStateOperation { State = Logic_Character_State.STATE.ATTACK_HOLD },
				new PlayerRubberStateOperation { RubberState = RUBBER_STATE.PULL, Direction = Vector3.forward, Power = 1f },
				new PlayerRubberStateOperation { RubberState = RUBBER_STATE.RELEASE, Direction = Vector3.forward, Power = 1f });
			Assert.True(UnityHost.RunUntil(() => Vector3.Distance(player.CacheTrans.position, start) > 1f, 5f), player.State.Current + Play.Screen());
			host.Operate(player.Id, new FinishTurnOperation());

			host.SetUpTurn(PlayerConstants.SecondPlayerId);
			var mine = StageObjectManager.I.GetPlayer(PlayerConstants.SecondPlayerId);
			// The guest's own shot must reach the host as a rubber-state packet with the player's
			// id.
			mine.GetComponent<Sling>().ShootAutomatically(Vector3.forward, 1f, 0.5f);
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_RUBBER_STATE && (int)p["id"] == mine.Id), 5f));
		}
	}

	/// <summary>The co-op battle on the guest's device, up to the guest's first turn (the host's first turn sends the
	/// operations given).</summary>
	static Player GuestsTurn(Host host, params Operation[] hostsTurn)
	{
		CoopBattle(host);
		host.SetUpTurn(PlayerConstants.FirstPlayerId);
		// A FinishTurnOperation is always added, so the host's turn ends after the given
		// operations.
		host.Operate(PlayerConstants.FirstPlayerId, hostsTurn.Concat(new[] { new FinishTurnOperation() }).ToArray());
		host.SetUpTurn(PlayerConstants.SecondPlayerId);
		return StageObjectManager.I.GetPlayer(PlayerConstants.SecondPlayerId);
	}

	[Fact]
	public void TheGuestsSlingSkillStartsOverTheFaceAndIsSentToTheHost()
	{
		Play.Server();
		using (var host = new Host()) {
			var mine = GuestsTurn(host);
			// The first skill button and then the sling skill button must start a SlingSkillBase
			// on the guest's player and send the start to the host.
			Play.Press("SkillButton1");
			Play.Press("SlingSkillButton");

			Play.Wait<Menu_SkillLaunchHelper>();
			Assert.NotNull(mine.GetComponent<SlingSkillBase>());
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.SLING_SKILL_START), 5f), Play.Screen());
		}
	}

	[Fact]
	public void ACombosPointsFillTheCoopBarsOfBothDevicesAndTheAllSlingSkillBeginsAndEnds()
	{
		Play.Server();
		using (var host = new Host()) {
			// The host's combo brought 75 points; the guest's hit, the first of its combo, brings its weapon's 25.
			var mine = GuestsTurn(host, new PlayerAddCoopPointsOperation { CoopPoints = 75f });
			Assert.Equal(75f, AllSlingSkillManager.I.HostCoopPoints);
			// 75 alone is not enough, so the start button stays hidden.
			Assert.False(AllSlingUI.I.LowerUI.StartButton.gameObject.activeSelf);
			// Monitor.Pull shoots the guest's player, and its hit sends both the coop points and
			// the skill points to the host.
			Monitor.Pull(mine);
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_ADD_COOP_POINTS), 10f), Play.Screen());
			Assert.Equal("25", host.Received.First(p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_ADD_COOP_POINTS)["cp"].ToString());
			Assert.Contains(host.Received, p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_ADD_SKILL_POINTS && p["sp"].ToString() == "25");
			Assert.Equal(25f, AllSlingSkillManager.I.GuestCoopPoints);

			// In the guest's next turn the full bars show the start button, which a tap presses.
			host.SetUpTurn(PlayerConstants.SecondPlayerId, afterGuestsTurn: true);
			var status = host.Received.Last(p => (int)p["c"] == (int)PACKET_TYPE.SYNC_STATUS);
			// The guest's status reports the host's 75 and its own 25.
			Assert.Equal("75 25", status["hcp"] + " " + status["gcp"]);
			var start = AllSlingUI.I.LowerUI.StartButton;
			Assert.True(UnityHost.RunUntil(() => start.gameObject.activeInHierarchy, 5f), Play.Screen());
			// The button is tapped a second after it appears.
			UnityHost.RunFor(1f);
			Monitor.Tap(start);
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.ALL_SLING_SKILL_BEGIN), 5f), Play.Screen());
			// Beginning the skill uses up all the points.
			Assert.Equal(0f, AllSlingSkillManager.I.CoopPoints);
			Assert.True(UnityHost.RunUntil(() => mine.State.Current == Logic_Character_State.STATE.ALL_SLING_SKILL, 5f), mine.State.Current + Play.Screen());

			// The lobby's owner ends it; the turn ends.
			host.Send(PacketUtils.CreatePacketAddressedToCoopManager<Coop_Model_Base>(PACKET_TYPE.ALL_SLING_SKILL_END));
			Assert.True(UnityHost.RunUntil(() => BattleManager.I.State.CurrentStateNo == BATTLE_STATE.TURN_SETUP, 10f), Play.Screen());
			// After the end packet the guest's player is back in WAIT and the face panel is open
			// again.
			Assert.Equal(Logic_Character_State.STATE.WAIT, mine.State.Current);
			Assert.True(Play.IsOpen<Menu_FaceInGame>(), Play.Screen());
		}
	}

	/// <summary>A guest joins the lobby this device hosts: the host answers with its choice.</summary>
	static void Join(Host guest)
	{
		// The guest's INIT is sent only after the hosting device is in INIT with its relay socket
		// connected.
		Assert.True(UnityHost.RunUntil(() => CoopManager.I.Current() == COOP_STATE.INIT && ValnetixWebSocket.I.IsConnected(), 10f), Play.Screen());
		guest.Send(new Coop_Model_Init());
		Assert.True(UnityHost.RunUntil(() => guest.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.PLAYER_SELECT), 5f), Play.Screen());
	}

	[Fact]
	public void AGuestLeavingTheHostsLobbyIsDroppedAndTheLobbyStaysOpenForTheNext()
	{
		Play.Server();
		Lobbies();
		Play.Press("ButtonCreateLobby");
		// This device creates the lobby, so the Host objects play the guest with the two tokens
		// swapped.
		Play.Press("ButtonCreateLobbyNonLocation");
		Play.Wait<Menu_Lobby>();
		using (var guest = new Host("guest-1", "owner-2")) {
			Join(guest);
			// The guest's cancel shows the partner-cancel dialog, and once it is closed the lobby
			// sends coop/cancelguest.
			guest.Select(false, true);
			QuestTests.Says("LOBBY_PARTNER_CANCEL");
			Play.Press("ForwardButton");
		}
		Assert.Contains(Play.Requests(), r => r.StartsWith("coop/cancelguest"));

		// A second guest joining must get the host's choice again, with the lobby still open.
		using (var next = new Host("guest-1", "owner-2"))
			Join(next);
		Assert.True(Play.IsOpen<Menu_Lobby>(), Play.Screen());
	}

	[Fact]
	public void AnEmotePressedGoesToThePartnerOverTheRelayAndThePartnersShowsInItsBalloon()
	{
		Play.Server();
		using (var host = new Host()) {
			ChooseAndStart(Lobby(), host);
			// The test expects the fourth emote button to send mn 3, and the partner's emote 5 to
			// show the text EMOTION_06.
			Play.Press("EmoteButton04");
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(p => (int)p["c"] == (int)PACKET_TYPE.EMOTION && (int)p["mn"] == 3), 5f), Play.Screen());

			host.Send(new Coop_Model_PlayerEmote(5));
			var balloon = GUIManager.GetMenu<Menu_FaceInGame>().partnerBalloonHelper;
			Assert.True(UnityHost.RunUntil(() => balloon.NumOfShowingEffects == 1, 5f), Play.Screen());
			Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(EmotionBalloon)), b => Play.Field<TextMesh>(b, "text").text == "EMOTION_06");
		}
	}

	[Fact]
	public void AHostThatLeavesTheLobbySendsTheGuestBackToTheLobbyList()
	{
		Play.Server();
		using (var host = new Host()) {
			// The guest waits in the lobby without choosing. Once its first packet is in, the host
			// cancels, and the guest must return to the lobby list in UIScene.
			Lobby();
			Assert.True(UnityHost.RunUntil(() => host.Received.Any(), 5f));
			host.Select(false, true);

			QuestTests.Says("LOBBY_OWNER_CANCLED");
			Play.Press("ForwardButton");
			Assert.True(UnityHost.RunUntil(() => Application.loadedLevelName == "UIScene", 10f), Play.Screen());
			Play.Wait<Menu_LobbySelect>();
		}
	}
}
