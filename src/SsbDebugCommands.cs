/*
 * Static debug console commands, each tagged with DebugCommand under a command name plus optional
 * aliases and description, which inspect or change the running game. Most battle commands first
 * check IsInBattleScene and return a fixed error string outside the scene named "Battle". Commands
 * that return a string hand back a message or null after acting. They act through shared
 * singletons such as BattleManager, StageObjectManager, GUIManager and HTTPRequest2. The only
 * state of their own is the debugToken and debugFriendId pair, filled by the request chain
 * GetDebugToken then RequestUserBattleModel. The phase commands share PhaseMove, which resets
 * characters, enemies and gimmicks before sending the battle back to enemy setup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;



public static class SsbDebugCommands
{
	/// <summary>
	/// True only while the loaded Unity level is named "Battle". Commands that touch BattleManager
	/// or StageObjectManager check it, so outside a battle they return the error text instead of
	/// acting.
	/// </summary>
	private static bool IsInBattleScene
	{
		get { return Application.loadedLevelName == "Battle"; }
	}

	/// <summary>
	/// Returned by the battle-only commands in place of a result whenever IsInBattleScene is false.
	/// </summary>
	const string OUT_OF_BATTLE_SCENE_ERROR_MESSAGE = "Error: out of battle scene.";

	[DebugCommand("emote")]
	public static void OpenEmoteMenu()
	{
		// Toggles the emote menu. It opens only when the state is Closed, so any other state value
		// takes the close branch.
		if( GUIManager.GetMenu<Menu_EmoteSelect>().CurrentState == EX2D_GUIController.State.Closed )
			GUIManager.GetMenu<Menu_EmoteSelect>().Open( "None" );
		else
			GUIManager.GetMenu<Menu_EmoteSelect>().Close( "None" );
	}

	[DebugCommand( "battle-state" )]
	public static string ShowBattleState()
	{
		// Joins the previous and current state numbers, e.g. "Prev:3\nCurrent5" (no colon follows
		// Current). Returns null when no BattleManager instance exists.
		if( Singleton<BattleManager>.I != null )
			return "Prev:"
			+ Singleton<BattleManager>.I.State.PrevStateNo
			+ "\nCurrent"
			+ Singleton<BattleManager>.I.State.CurrentStateNo;
		return null;
	}

	[DebugCommand( "countdown" )]
	public static void Countdown( float from )
	{
		// Drives the countdown UI with an iTween value tween from the given number down to 1 over
		// (from - 1) seconds, so the value drops one unit per second. For example, from = 5 tweens
		// 5 to 1 over 4 seconds.
		var _args = new Hashtable();
		_args[ "time" ] = from - 1;
		_args[ "from" ] = from;
		_args[ "to" ] = 1f;
		_args[ "easetype" ] = iTween.EaseType.linear;
		// Each tween update passes the current float to CountDownUI.
		_args[ "onupdate" ] = new Action<float>((t) => { Singleton<CountDownUI>.I.UpdateCountDown( t ); } );
		// When the tween ends, the countdown is stopped before its finish animation plays.
		_args[ "oncomplete" ] = new Action(() => { Singleton<CountDownUI>.I.Stop(); Singleton<CountDownUI>.I.PlayCountFinishAnim(); });
		iTween.ValueTo( Singleton<CountDownUI>.I.gameObject, _args );
	}

	[DebugCommand( "init-ingame-help" )]
	public static void InitInGameHelpKeys()
	{
		// Deletes a fixed set of five help keys from PlayerPrefs. Any other key is left untouched.
		PlayerPrefs.DeleteKey( "battle_help_00_00" );
		PlayerPrefs.DeleteKey( "battle_help_01_00" );
		PlayerPrefs.DeleteKey( "battle_help_02_00" );
		PlayerPrefs.DeleteKey( "battle_help_03_00" );
		PlayerPrefs.DeleteKey( "battle_help_04_00" );
	}

	[DebugCommand( "ingame-locker" )]
	public static string IngameLocker()
	{
		// Returns the literal "Null" when the face menu cannot be found. With a menu but no
		// InputLocker keys, the result is an empty string.
		var _menu = GUIManager.GetMenu<Menu_FaceInGame>();
		string _locker = "Null";
		if( _menu == null )
			return _locker;
		_locker = string.Empty;
		// Each key gets a leading newline, so keys A and B give "\nA\nB".
		foreach( var key in _menu.InputLocker.Keys )
		{
			_locker += "\n" + key.ToString();
		}
		return _locker;
	}

	[DebugCommand( "input-lock-keys" )]
	public static string InputLockKeys()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Unlike ingame-locker, this reads InputManager's lock and puts separators only between
		// keys, so A and B give "A\nB".
		return string.Join( "\n", Singleton<InputManager>.I.InputLock.Keys.Select( k => k.ToString() ).ToArray() );
	}

	[DebugCommand("shader-handheld-clear", description = "Did crash.")]
	public static void CallClearShaderCache()
	{
		Handheld.ClearShaderCache();
	}

	/// <summary>
	/// The shader commands call Unity directly without a scene check. WarmupAllShaders loads every
	/// shader currently known to the engine up front.
	/// </summary>
	[DebugCommand("shader-warmup")]
	public static void CallWarmUpAllShader()
	{
		Shader.WarmupAllShaders();
	}

	[DebugCommand("shader-cache-clear", description = "Doesn't crash.")]
	public static void CallDeleteShaderCache()
	{
		Cache.DeleteShaderCache();
	}
	
	[DebugCommand( "zero-damage" )]
	public static void ZeroDamage()
	{
		// Sets a static flag on Logic_Character_Status. No command here sets it back to false.
		Logic_Character_Status.ZeroDamage = true;
	}
	
	[DebugCommand("restart", description="Force the current scene to restart."
	             , aliases=new string[]{"reset"} )]
	public static void RestartScene()
	{
		// Gesture.ClearAll runs before the reload, while the old scene still exists. The same
		// level is then reloaded by name, so issuing this in Battle restarts the battle scene.
		Gesture.ClearAll();
		Application.LoadLevel( Application.loadedLevelName );
	}

	[DebugCommand("fps")]
	public static void SetFPS(int fps)
	{
		// Passing -1 asks Unity for the platform's default frame rate.
		Application.targetFrameRate = fps;
	}

	[DebugCommand("time-scale")]
	public static void TimeScale(float timeScale)
	{
		// Scales Unity time globally; 0 stops time-scaled updates. The x1, x2, x4 and x8 commands
		// are fixed shortcuts through this method.
		Time.timeScale = timeScale;
	}

	[DebugCommand("time-scale-x1", aliases=new string[]{"x1"})]
	public static void TimeScaleX1()
	{
		TimeScale(1f);
	}

	[DebugCommand("time-scale-x2", aliases=new string[]{"x2"})]
	public static void TimeScaleX2()
	{
		TimeScale(2f);
	}

	[DebugCommand("time-scale-x4", aliases=new string[]{"x4"})]
	public static void TimeScaleX4()
	{
		TimeScale(4f);
	}

	[DebugCommand("time-scale-x8", aliases=new string[]{"x8"})]
	public static void TimeScaleX8()
	{
		TimeScale(8f);
	}

	[DebugCommand("shop")]
	public static void Shop()
	{
		var _shop = GUIManager.GetMenu<Menu_ShopInGame>();
		// onForward is replaced on every call, so moving forward from the shop closes it. The
		// panel is then toggled by its current state, as with the emote menu.
		_shop.onForward = () => { _shop.Close("None"); };
		if( _shop.GetState() == EX2D_GUIController.State.Closed )
			_shop.OpenPanel( "None", true );
		else
			_shop.ClosePanel( "None" );
	}

	[DebugCommand("story")]
	public static void Story( int storyID )
	{
		// The story ID and a fixed 1 are stored on the talk menu before every panel is closed, so
		// the value is already set when the talk panel reopens.
		GUIManager.GetMenu<Menu_Talk>().SetExtendValue( new int[]{ storyID, 1 } );
		GUIManager.CloseAllPanel();
		GUIManager.GetMenu<Menu_Talk>().OpenPanel( "None", true );
	}

	[DebugCommand("toggle-tutorial")]
	public static void SwitchTutorial()
	{
		// With no tutorial manager nothing happens. Turning skip on also closes tutorial objects
		// and the cached talk and clears Current. Turning it off only resets the flag and reopens
		// nothing.
		if( Singleton<UITutorialManager>.I != null )
		{
			if( !Singleton<UITutorialManager>.I.m_IsSkip )
			{
				Singleton<UITutorialManager>.I.m_IsSkip = true;
				Singleton<UITutorialManager>.I.CloseTutObjects();
				Singleton<UITutorialManager>.I.CacheTalk.Close( "None" );
				Singleton<UITutorialManager>.I.Current = null;
			}
			else
			{
				Singleton<UITutorialManager>.I.m_IsSkip = false;
			}
		}
	}

	[DebugCommand("web-debug")]
	public static void WebDebug()
	{
		// Finds the scene object named APITool and sends it InitAPIS through SendMessage.
		// GameObject.Find returns null when no active object has that name.
		var _tool = GameObject.Find( "APITool" ).GetComponent<APITool>();
		_tool.SendMessage( "InitAPIS" );
	}

	/// <summary>
	/// debugToken and debugFriendId carry data between two chained requests. GetDebugToken fills
	/// the friend ID, then RequestUserBattleModel creates the token and sends both.
	/// </summary>
	private static string debugToken;
	private static int debugFriendId;
	[DebugCommand("get-debug-token")]
	public static void GetDebugToken()
	{
		Singleton<GUIManager>.I.DispConnecting( true, false, LayerMaskDef.Default );
		// The connecting indicator stays up until the friend-list reply arrives. The callback then
		// hides it, takes the first stranger's id as the partner and starts the battle request, so
		// the chain continues only from here.
		Singleton<HTTPRequest2>.I.RequestAPI<UserQuestFriendModel>( "/quest/friendlist", ( result ) =>
    	{
			Singleton<GUIManager>.I.DispConnecting( false, false, LayerMaskDef.Default );
			debugFriendId = result.strangers[0].id;
			RequestUserBattleModel();
		}, "DebugGUI GetDebugToken" );
	}

	[DebugCommand( "weapon-list" )]
	static string WeaponList()
	{
		// DebugWeaponList.LoadInstance supplies the full weapon name list, printed one name per
		// line.
		var _instance = DebugWeaponList.LoadInstance();
		return string.Join( "\n", _instance.WeaponNames );
	}

	[DebugCommand("blade", description = "Change the active player's weapon with any blade.")]
	static string RandomBlade()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Keeps names with the w_b_ prefix, shuffles them and takes the first. The hammer, lance,
		// glove and rod commands differ only in prefix (w_h_, w_l_, w_g_, w_r_).
		return ChangeWeapon( DebugWeaponList.LoadInstance().WeaponNames.Where( s => s.StartsWith( "w_b_" ) ).Shuffle().First() );
	}

	[DebugCommand("hammer", description = "Change the active player's weapon with any hammer.")]
	static string RandomHammer()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		return ChangeWeapon( DebugWeaponList.LoadInstance().WeaponNames.Where( s => s.StartsWith( "w_h_" ) ).Shuffle().First() );
	}

	[DebugCommand("lance", description = "Change the active player's weapon with any lance.")]
	static string RandomLance()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		return ChangeWeapon( DebugWeaponList.LoadInstance().WeaponNames.Where( s => s.StartsWith( "w_l_" ) ).Shuffle().First() );
	}

	[DebugCommand("glove", description = "Change the active player's weapon with any glove.")]
	static string RandomGlove()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		return ChangeWeapon( DebugWeaponList.LoadInstance().WeaponNames.Where( s => s.StartsWith( "w_g_" ) ).Shuffle().First() );
	}

	[DebugCommand("rod", description = "Change the active player's weapon with any rod.")]
	static string RandomRod()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		return ChangeWeapon( DebugWeaponList.LoadInstance().WeaponNames.Where( s => s.StartsWith( "w_r_" ) ).Shuffle().First() );
	}

	[DebugCommand("change-weapon", description = "Change the active player's weapon.")]
	static string ChangeWeapon( string weaponName )
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Only a Player can change weapon; any other active character gets an error string.
		var player = Singleton<BattleManager>.I.ActiveCharacter as Player;
		if( player == null )
			return "Error: active character is not player.";

		List<LoadCommand> _commands = new List<LoadCommand>();
		// The name change and UpdateWeapon run in the Load callback, so they happen when
		// ResourceManager reports completion. The command itself returns null straight away.
		Singleton<ResourceManager>.I.Load( _commands, ( holders ) =>
		{
			player.Parameter.WeaponParam.Name = weaponName;
			player.UpdateWeapon();
		} );

		return null;
	}

	[DebugCommand("skip-turn", description = "Skip the active player's turn.")]
	public static string Skip()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// A non-player active character is left alone.
		var player = Singleton<BattleManager>.I.ActiveCharacter as Player;
		if( player == null )
			return null;

		// The player is put into WAIT before the battle moves to TURN_END, so the turn closes with
		// the player already idle.
		player.State.Change( Logic_Character_State.STATE.WAIT );
		Singleton<BattleManager>.I.ChangeState( BATTLE_STATE.TURN_END );
		
		return null;
	}

	[DebugCommand("full-skill-points", aliases = new string[]{"fullsp"}, description = "Give all players 100 skill points.")]
	public static string FullSkillPoints()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Delegates to AddSkillPoints with 100, whose own scene check repeats this one.
		return AddSkillPoints( 100 );
	}

	[DebugCommand("add-skill-points", aliases = new string[]{"addsp"}, description = "Give all players the skill points.")]
	public static string AddSkillPoints( int skillPoints )
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Uses the whole Players list, without the NonReservePlayers or Alive filters that shield
		// and muteki apply.
		foreach( var player in StageObjectManager.I.Players )
		{
			player.GetComponent<Logic_Player_Status>().AddSkillPoint( skillPoints );
		}
		return null;
	}

	[DebugCommand("all-sling-skill", description = "Start all-sling-skill.")]
	public static string AllSlingSkill()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		AllSlingSkillManager.I.BeginAllSlingSkill( true );

		return null;
	}

	[DebugCommand("barrels", aliases = new string[]{"taru"}, description = "Put barrels all over the map.")]
	public static string Barrels()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Collects placeable grid points over the stage into an array, then creates a SkillBumper
		// at each. Every bumper is given character 0, cast to Player, as owner.
		var _points = AIUtil.GridPointsSpherePlacable( Singleton<Stage>.I, 3f, .7f, 0f ).ToArray();
		foreach( var p in _points )
		{
			SkillBumper.Create( (Player)StageObjectManager.I.GetCharacter( 0 ), p );
		}

		return null;
	}

	[DebugCommand("shield", description = "Give the shield for each player.")]
	public static string Shield()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Only alive, non-reserve players get their shield unfolded.
		foreach( var player in StageObjectManager.I.NonReservePlayers.Alive() )
		{
			player.Shield.Unfold();
		}

		return null;
	}

	[DebugCommand("muteki", description = "Give very strong buffs for each player.")]
	public static string Muteki()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// One Buff object with value and turns of 999999 is passed for all three buff types on
		// every alive non-reserve player.
		var _buff = new Buff();
		_buff.BuffValue = 999999;
		_buff.Turns = 999999;

		foreach( var player in StageObjectManager.I.NonReservePlayers.Alive() )
		{
			player.Buff.AddBuff( BUFF_TYPE.ATTACK, _buff );
			player.Buff.AddBuff( BUFF_TYPE.DEFENSE, _buff );
			player.Buff.AddBuff( BUFF_TYPE.SPEED, _buff );
		}
		return null;
	}

	[DebugCommand("win", description = "You will win the battle instantly.")]
	public static string ForceToWin()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Without a LoginManager, GetDebugToken starts the request chain that later sets a battle
		// token. Its reply is handled in a callback, and this method does not wait for it before
		// ending the battle.
		if( Singleton<LoginManager>.I == null )
			GetDebugToken();

		// The cleared flag is set before the switch to BATTLE_END, so the value is in place when
		// that state begins.
		Singleton<SceneManager>.I.m_IsCleared = true;
		Singleton<BattleManager>.I.ChangeState( BATTLE_STATE.BATTLE_END );
		return null;
	}

	[DebugCommand("lose", description = "You will lose the battle instantly.")]
	public static string ForceToLose()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		if( Singleton<LoginManager>.I == null )
			GetDebugToken();

		Singleton<SceneManager>.I.m_IsCleared = false;
		
		// Every character's game object is deactivated, players and enemies alike, before the
		// battle ends with the cleared flag false.
		foreach( CharacterBase character in StageObjectManager.I.Characters )
		{
			character.gameObject.SetActive( false );
		}

		Singleton<BattleManager>.I.ChangeState( BATTLE_STATE.BATTLE_END );
		return null;
	}

	[DebugCommand("next-phase", description = "Move to the next phase.")]
	public static string MoveToNextPhase()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// The index is clamped to 0..Phases.Count-1, so next-phase on the last phase replays it.
		// For example, with 3 phases and current 2, the value 3 clamps back to 2.
		int phase = Mathf.Clamp( Singleton<BattleManager>.I.CurrentPhaseId + 1, 0, Singleton<BattleManager>.I.BattleData.Phases.Count - 1 );
		PhaseMove( phase );
		return null;
	}

	[DebugCommand("prev-phase", description = "Move to the previous phase.")]
	public static string MoveToPreviousPhase()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// At phase 0 the result clamps to 0, so prev-phase restarts the first phase.
		int phase = Mathf.Clamp( Singleton<BattleManager>.I.CurrentPhaseId - 1, 0, Singleton<BattleManager>.I.BattleData.Phases.Count - 1 );
		PhaseMove( phase );
		return null;
	}

	[DebugCommand("damage", description = "Damage to character.")]
	public static string Damage( int characterId, int damage )
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Takes the first character whose Id equals characterId. No match returns an error string.
		var targetCharacters = StageObjectManager.I.Characters.Where( c => c.Id == characterId );
        var targetCharacter = targetCharacters.FirstOrDefault();
        if( targetCharacter == null )
            return "Error: no target.";

        var flags = DAMAGE_FLAGS.NONE;
        // An active target is moved into the damage state. An inactive one takes the damage with
        // display suppressed.
        if( targetCharacter.gameObject.activeSelf )
            flags |= DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE;
        else
            flags |= DAMAGE_FLAGS.DONT_SHOW_DAMAGE;

        targetCharacter.Status.DirectDamage( damage, flags );
        
		return null;
	}

	[DebugCommand("continue", description = "Continue to current phase.")]
	public static string Continue()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Re-enters the current phase through PhaseMove. This resets characters and enemies
		// without changing the phase index.
		PhaseMove( Singleton<BattleManager>.I.CurrentPhaseId );

		return null;
	}

	[DebugCommand("show-user-id", aliases = new string[]{ "userid" })]
	public static string ShowUserId()
	{
		// In battle the id comes from BattleData's PrevMyModel; elsewhere it comes from
		// LoginManager's USER_ID.
		if( IsInBattleScene )
		{
			return Singleton<BattleManager>.I.BattleData.PrevMyModel.id.ToString();
		}
		else
		{
			return Singleton<LoginManager>.I.USER_ID.ToString();
		}
	}
	
	[DebugCommand("show-characters", aliases = new string[]{ "showchars", "chars" })]
	public static string ShowCharacterStats()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		var sb = new StringBuilder();

		// ActiveCharacter is tested as a Unity object, so a missing or destroyed one prints None.
		if( Singleton<BattleManager>.I.ActiveCharacter )
		{
			sb.Append( "ActiveCharacter: " + Singleton<BattleManager>.I.ActiveCharacter.name );
		}
		else
		{
			sb.Append( "ActiveCharacter: None" );
		}

		sb.Append( "\n\n" );

		foreach( var character in StageObjectManager.I.Characters )
		{
			sb.AppendFormat( "Name: {0}\n", character.name );
			sb.AppendFormat( "Type: {0}\n", character.GetType() );
			sb.AppendFormat( "ID: {0}\n", character.Id );
			
			// Only enemies add Level and VariationNo, read through MonsterParameter and Monster
			// casts.
			if( character.PlayerType == PLAYER_TYPE.ENEMY )
			{
				sb.AppendFormat( "Level: {0}\n", (character.Parameter as MonsterParameter).Level );
				sb.AppendFormat( "VariationNo: {0}\n", (character as Monster).VariationNo );
			}

			sb.AppendFormat( "HP: {0}\n", character.Parameter.GetMaxHP() );
			sb.AppendFormat( "Speed: {0}\n", character.Parameter.GetAtb() );
			sb.AppendFormat( "CurrentSpeed: {0}\n", character.SpeedCounter.CurrentSpeed );
			sb.AppendFormat( "Priority: {0}\n", character.SpeedCounter.Priority );
			sb.AppendFormat( "Defense: {0}\n", character.GetStats().Defense );
			// Attack powers print comma-separated inside brackets, e.g. "[120, 80]".
			sb.AppendFormat( "Attack Powers: [{0}]\n", string.Join( ", ", character.GetStats().AttackPowers.Select( i => i.ToString() ).ToArray() ) );
			
			sb.AppendFormat( "Current State: {0}\n", character.State.Current );
			sb.AppendFormat( "Last State: {0}\n", character.State.Prev );

			// The combo count line appears only when the cached lookup finds a ComboCounter.
			var comboCounter = character.ComponentCache.GetComponent<ComboCounter>( false );
			if( comboCounter )
			{
				sb.AppendFormat( "Combo Count: {0}\n", comboCounter.ComboCount );
			}

			sb.Append( "\n\n" );
		}
		
		return sb.ToString();
	}

	[DebugCommand("delete-cache", description="delete all cache")]
	public static string DeleteCache()
	{
		// Recursively deletes the whole image cache directory when it exists. A missing directory
		// does nothing.
		var _path = ImageCache.CACHE_PATH;
		if (Directory.Exists(_path))
			Directory.Delete(_path, true);
		return null;
	}

	[DebugCommand("attack")]
	public static string Attack()
	{
		var player = Singleton<BattleManager>.I.ActiveCharacter as Player;
		if( player == null )
			return "Error: The active character is not player.";

		// Int Random.Range excludes its maximum, so the angle is a whole degree from 0 to 359. It
		// becomes a horizontal unit vector in the XZ plane; for example, 90 degrees gives about
		// (0, 0, 1).
		var angleH = UnityEngine.Random.Range( 0, 360 ) * Mathf.Deg2Rad;
		var _slingVector = new Vector3( Mathf.Cos( angleH ), 0f, Mathf.Sin( angleH ) );
		player.Sling.ShootAutomatically( _slingVector, 1f, 0.3f );

		return null;
	}

	[DebugCommand("player-ai")]
	public static string PlayerAI()
	{
		var player = Singleton<BattleManager>.I.ActiveCharacter as Player;
		if( player == null )
			return "Error: The active character is not player.";

		// Each call adds a new PlayerAI component, so repeating the command stacks another one on
		// the same object.
		var ai = player.gameObject.AddComponent< PlayerAI >();
		ai.Play();

		return null;
	}

	[DebugCommand("player-ai-all")]
	public static string PlayerAIAll()
	{
		foreach( var player in StageObjectManager.I.Players )
		{
			var ai = player.gameObject.AddComponent< PlayerAI >();
			// Every player gets a PlayerAI, but only the one equal to BattleManager.CurrentPlayer
			// is started here.
			if( player == Singleton<BattleManager>.I.CurrentPlayer )
			{
				ai.Play();
			}
		}

		return null;
	}

	[DebugCommand("poison", description = "Make the active character poisoned.")]
	public static string Poison()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Runs one poison operation (type 1, damage 100, one turn) through the active character's
		// Operator. half-poison differs only in damage 50.
		var op = new ToBePosionStatusOperation {
			type = 1,
			damage = 100f,
			turn_count = 1
		};
		Singleton<BattleManager>.I.ActiveCharacter.Operator.ExecuteOperations( new Operation[]{ op } );

		return null;
	}

	[DebugCommand("half-poison", description = "Make the active character poisoned.")]
	public static string HalfPoison()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		var op = new ToBePosionStatusOperation {
			type = 1,
			damage = 50f,
			turn_count = 1
		};
		Singleton<BattleManager>.I.ActiveCharacter.Operator.ExecuteOperations( new Operation[]{ op } );

		return null;
	}

	[DebugCommand("poison-immunity")]
	public static string PoisonImmunity()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// PoisonStatus comes from the component cache; without one, the command does nothing.
		var status = Singleton<BattleManager>.I.ActiveCharacter.ComponentCache.GetComponent<PoisonStatus>( false );
		if( status )
			status.IsImmuneToPoison = true;
		return null;
	}

	[DebugCommand("poison-all", description = "Make all my character poisoned.")]
	public static string PoisonAll()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		// Own characters are indices 0..2, or 0..3 in co-op. Inactive ones are logged and skipped.
		var characterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		for (int i = 0; i < characterCount; i++) {
			var player = StageObjectManager.I.GetCharacter(i);
			if (!player.gameObject.activeSelf) {
				Debug.Log("gameObject is not active\tplayer=" + player);
				continue;
			}
			var op = new ToBePosionStatusOperation {
			    type = 1,
			    damage = 100f,
			    turn_count = 1
			};
			player.Operator.ExecuteOperations( new Operation[]{ op } );
		}
		return null;
	}

	[DebugCommand("poison-enemies", description = "Make the all enemies poisoned.")]
	public static string PoisonEnemies()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		//poison by operation
		foreach( var enemy in Singleton<BattleManager>.I.GetCharacters( GetCharactersPlayerType.Any,
		                                                               GetCharactersTeamType.Enemy,
		                                                               GetCharactersLifeState.Alive )
		    )
		{
			// Each alive enemy is poisoned twice: first through an operation, then directly with
			// percent-type 100 for one turn, the latter only when PoisonStatus exists.
			var op = new ToBePosionStatusOperation {
				type = 1,
				damage = 100f,
				turn_count = 1
			};
			enemy.Operator.ExecuteOperations( new Operation[]{ op } );

			//poison directly
			var poison = enemy.ComponentCache.GetComponent<PoisonStatus>( false );
			if( poison )
				poison.MakePoisoned( POISON_DAMAGE_TYPE.PERCENT, 100f, 1 );
		}

		return null;
	}
	
	[DebugCommand("full-coop-points", aliases = new string[]{"fullcp"})]
    public static void ShowAllSlingButton()
    {
		// Host and guest coop points are both set to 50, the bars refreshed to match, and the
		// start button shown, with no scene check.
		AllSlingSkillManager.I.HostCoopPoints = 50;
		AllSlingSkillManager.I.GuestCoopPoints = 50;
		AllSlingSkillManager.I.RefreshCoopPointBars();
		AllSlingUI.I.LowerUI.ShowStartButton();
    }

	/// <summary>
	/// Resets the battle to the start of the given phase. It starts the camera phase move, stores
	/// the index, clears both drag inputs, stops BGM and calls OnPhaseEnd on every character's
	/// IPhaseEndHandler components. Only then are characters reinitialized, enemies and gimmicks
	/// removed and status rings reset. ENEMY_SETUP is set last, so setup begins on a cleared stage.
	/// </summary>
	private static void PhaseMove( int phase )
	{
		Singleton<BattleManager>.I.EffectCamera.StartPhaseMove( true, null, 0f );
		Singleton<BattleManager>.I.CurrentPhaseId = phase;
		Singleton<InputManager>.I.HorizenDrag = null;
		Singleton<InputManager>.I.VerticalDrag = null;
		Singleton<Sounds>.I.StopBGM();
		// The query is enumerated in the loop below, before RemoveCharacter runs. Handlers on
		// enemies about to be destroyed therefore still get OnPhaseEnd.
		var handlers = from chara in StageObjectManager.I.Characters
		               from handler in chara.GetComponents( typeof( IPhaseEndHandler ) ).Cast< IPhaseEndHandler >()
		               select handler;
		foreach( var handler in handlers )
		{
			handler.OnPhaseEnd();
		}
		InitializeCharacterStatus();
		RemoveCharacter();
        RemoveStageGimmicks();
		GUIManager.GetMenu<Menu_FaceInGame>().ResetStatusRings();
		Singleton<BattleManager>.I.ChangeState( BATTLE_STATE.ENEMY_SETUP );
	}

	static void RemoveCharacter()
	{
		// The enemy list is copied with ToList first, so removing objects from StageObjectManager
		// does not change the sequence being walked.
		foreach( var chara in StageObjectManager.I.Characters.Where( c => c.PlayerType == PLAYER_TYPE.ENEMY ).ToList() )
		{
			StageObjectManager.I.RemoveStageObject( chara );
			UnityEngine.Object.Destroy( chara.gameObject );
		}

		// Speed counters are reset for the characters left once the enemies are removed.
		foreach( var chara in StageObjectManager.I.Characters )
		{
			chara.SpeedCounter.Reset();
		}
	}

    static void RemoveStageGimmicks()
    {
        // ToArray snapshots the gimmicks before removal. The truth test skips entries already
        // destroyed as Unity objects.
        foreach( var gimmick in StageObjectManager.I.Gimmicks.ToArray() )
        {
            if( gimmick )
            {
                UnityEngine.Object.Destroy( gimmick.gameObject );
                StageObjectManager.I.RemoveStageObject( gimmick );
            }
        }
    }

	static void InitializeCharacterStatus()
	{
		foreach( CharacterBase character in StageObjectManager.I.Characters )
		{
			// Clears buffs, reactivates the character and re-initializes Status from its
			// Parameter. It then refills the HP ring, sets WAIT and clears the Dead animator flag,
			// with the attack base effect switched on and then off.
			character.Buff.ClearBuff();
			character.gameObject.SetActive( true );
			character.UI.SetAttackBaseEffect( true );
			
			character.Status.Init( character.Parameter );
			character.UI.HpRing.SetHPImmediate( 1 );
			
			character.State.Change( Logic_Character_State.STATE.WAIT );
			
			character.UI.SetAttackBaseEffect( false );
			character.CacheAnimator.SetBool( AnimatorHashes.GetHash( "Dead" ), false );
			
			// Players with an Id above PLAYER_ID_2nd are deactivated again after the reset, so
			// only players up to that ID stay active.
			if( character.PlayerType == PLAYER_TYPE.PLAYER && character.Id > PlayerConstants.PLAYER_ID_2nd )
			{
				character.gameObject.SetActive( false );
			}
		}
		
		// The dead player list is emptied only after every character has been revived.
		Singleton<BattleManager>.I.CurrentDiePlayerList.Clear();
	}

	private static void RequestUserBattleModel()
	{
		Singleton<GUIManager>.I.DispConnecting( true, false, LayerMaskDef.Default );
		// The token is a fresh GUID with hyphens removed, a 32-character hex string. It is kept in
		// debugToken so the success callback can copy it into BattleData.
		debugToken = Guid.NewGuid().ToString().Replace( "-", String.Empty );
		Debug.Log( "debugToken" + debugToken );
		
		// Posts the token, quest id 1 and the partner id found by GetDebugToken. On success the
		// indicator is hidden and BattleToken is set.
		Singleton<HTTPRequest2>.I.RequestAPI<UserBattleModel>( "/quest/battle",
		                                                      HTTP.MakePostParams2( new string[]
		                                                                          {
			"token", debugToken,
			"questId", "1",
			"partnerId", debugFriendId.ToString(),
		}  ), ( user ) =>
		{
			Singleton<GUIManager>.I.DispConnecting( false, false, LayerMaskDef.Default );
			Debug.Log( "Success Get Debug BattleToken" );
			Singleton<BattleManager>.I.BattleData.BattleToken = debugToken;
		}, "DebugGUI RequestUserBattleModel" );
	}

	[DebugCommand( "damage-active-chara", description = "Coop My Chara Continue" )]
	public static string DamageActiveChara()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		var coopCharacterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		// The character just after the own slots (index 3, or 4 in co-op) serves as the damage
		// source.
		var hostObject = StageObjectManager.I.GetCharacter(coopCharacterCount);
		var activeCharacter = Singleton<BattleManager>.I.ActiveCharacter;
		var damage = activeCharacter.Status.Damage(hostObject, 0, DAMAGE_FLAGS.DRY_RUN);
		damage = 10000;
		// A 10000 direct damage operation from that source runs on the active character. The
		// source then runs FinishTurnOperation to close the turn.
		var operation = hostObject.CreateDirectDamageOperation(
			activeCharacter, damage, 3f, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
		);
		activeCharacter.Operator.ExecuteOperations(new Operation[]{ operation });
		hostObject.Operator.ExecuteOperations(new Operation[]{ new FinishTurnOperation() });
		return "!SUCCESS!";
	}

	[DebugCommand( "damage-all-chara", description = "chara0,1,2,3にダメージ" )]
	public static string DamageAllChara()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		var coopCharacterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		var allSlingHost = StageObjectManager.I.GetCharacter(coopCharacterCount);
		// Each own character (0..2, or 0..3 in co-op) gets a 10000 damage operation from the slot
		// after them. A single FinishTurnOperation follows the loop.
		for (int i = 0; i < coopCharacterCount; i++) {
			var targetCharacter = StageObjectManager.I.GetCharacter(i);
			var damage = 10000;
			var damageOperation = allSlingHost.CreateDirectDamageOperation(
				targetCharacter, damage, 3f, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
			);
			targetCharacter.Operator.ExecuteOperations(new Operation[]{ damageOperation });
		}
		allSlingHost.Operator.ExecuteOperations(new Operation[]{ new FinishTurnOperation() });
		return "!SUCCESS!";
	}

	[DebugCommand( "damage-01-chara", description = "chara0,1にダメージ" )]
	public static string Damage01Chara()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;

		var coopCharacterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		var allSlingHost = StageObjectManager.I.GetCharacter(coopCharacterCount);
		// Hits only indices 0 and 1, regardless of co-op.
		for (int i = 0; i < 2; i++) {
			var targetCharacter = StageObjectManager.I.GetCharacter(i);
			var damage = 10000;
			var damageOperation = allSlingHost.CreateDirectDamageOperation(
				targetCharacter, damage, 3f, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
			);
			targetCharacter.Operator.ExecuteOperations(new Operation[]{ damageOperation });
		}
		allSlingHost.Operator.ExecuteOperations(new Operation[]{ new FinishTurnOperation() });
		return "!SUCCESS!";
	}

	[DebugCommand( "damage-23-chara", description = "chara2,3にダメージ" )]
	public static string Damage23Chara()
	{
		if( !IsInBattleScene ) {
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		}

		var coopCharacterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		var allSlingHost = StageObjectManager.I.GetCharacter(coopCharacterCount);
		// Starting at 2, this hits only character 2 without co-op, and characters 2 and 3 in
		// co-op.
		for (int i = 2; i < coopCharacterCount; ++i) {
			var targetCharacter = StageObjectManager.I.GetCharacter(i);
			var damage = 10000;
			var damageOperation = allSlingHost.CreateDirectDamageOperation(
				targetCharacter, damage, 3f, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
			);
			targetCharacter.Operator.ExecuteOperations(new Operation[]{ damageOperation });
		}
		allSlingHost.Operator.ExecuteOperations(new Operation[]{ new FinishTurnOperation() });
		return "!SUCCESS!";
	}

	[DebugCommand( "win-piece-get", description = "(ex1)win-piece-get 4 1 (ex2) win-piece-get 4 2 ...etc" )]
	public static void PieceGet( int baseNum, int dropPieceNo )
	{
		dropPieceNo = (dropPieceNo < 1) ? 0 : (dropPieceNo - 1); //スタッフさんがデバッグ指定する石版キャラ位置が1スタートで来るので内部処理は0スタートに合わす
		// For example, win-piece-get 4 1 stores "0,4", and any value below 1 also gives 0. The
		// string is stored before ForceToWin ends the battle.
		Menu_ResultInGame.debugResultGetPiece = dropPieceNo.ToString() + "," + baseNum.ToString(); //debug必ずGETにする
		ForceToWin();
	}

	[DebugCommand( "win-piece-comp4", description = "4分割石版完成確認(演出のみ)" )]
	public static void PieceComp()
	{
        int pieceNum = 4;
		// With pieceNum 4 this stores "3,4", the last zero-based piece of four.
		Menu_ResultInGame.debugResultGetPiece = (pieceNum - 1).ToString() + "," + pieceNum.ToString(); //debug完成状態の情報
		ForceToWin();
	}

	[DebugCommand( "dameage-hp1-my-chara", description = "すべてのキャラのhpを1にする" )]
	public static void damageHp1MyChara()
	{
		// Outside battle this returns silently, since it has no result string to report.
		if( !IsInBattleScene )
			return;
		
		//chara0,1,2,3にダメージ
		var coopCharacterCount = (Singleton<CoopManager>.I.IsCoop ? 4 : 3);
		var allSlingHost = StageObjectManager.I.GetCharacter(coopCharacterCount);
		for (int i = 0; i < coopCharacterCount; i++) {
			var targetCharacter = StageObjectManager.I.GetCharacter(i);
			// Damage of HP - 1 leaves the target at 1 HP when applied in full; for example, HP 850
			// takes 849.
			var damage = targetCharacter.Status.HP - 1;
			Debug.LogError(targetCharacter.Status.HP);
			var damageOperation = allSlingHost.CreateDirectDamageOperation(
				targetCharacter, damage, 3f, 0.8f, DAMAGE_FLAGS.CHANGE_INTO_DAMAGE_STATE
			);
			targetCharacter.Operator.ExecuteOperations(new Operation[]{ damageOperation });
		}
		allSlingHost.Operator.ExecuteOperations(new Operation[]{ new FinishTurnOperation() });
	}

	[DebugCommand("cut-in")]
    public static string CutIn()
    {
		if (!IsInBattleScene) {
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
        }

		// Every alive non-reserve player is switched to PLAYER_CUT_IN at once.
		foreach (var player in StageObjectManager.I.NonReservePlayers.Alive()) {
            player.State.Change(Logic_Character_State.STATE.PLAYER_CUT_IN);
        }
        return null;
    }

	[DebugCommand("passive-skill")]
	public static string PassiveSkill( string passiveSkillType, float value )
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		// Resolves the passive skill type by name; an unknown name returns an error that quotes
		// it.
		var type = TypeHelper.GetType( passiveSkillType, false );
		if( type == null )
			return string.Format( "Error: The type `{0}' not found", passiveSkillType );
		
		// Uses CurrentPlayer rather than ActiveCharacter and reports whether ApplyPassiveSkill
		// succeeded.
		var player = Singleton<BattleManager>.I.CurrentPlayer;
		if( !player )
			return "Error: The current character is not player.";
		
		var result = PassiveSkillUtils.ApplyPassiveSkill( type, player, value );
		if( !result )
			return "Error: Applying the passive skill is failed.";
		
		return string.Format( "Applying the passive skill `{0}' is successful.", passiveSkillType );
	}

	[DebugCommand("combo-count")]
	public static string ComboCount()
	{
		if( !IsInBattleScene )
			return OUT_OF_BATTLE_SCENE_ERROR_MESSAGE;
		
		foreach( var player in StageObjectManager.I.NonReservePlayers.Alive() )
		{
			// Adds 10 to the combo count of every alive non-reserve player.
			player.ComboCounter.AddComboCount( 10 );
		}
		
		return null;
	}


	[DebugCommand( "location" )]
	public static string Location()
	{
		Debug.Log( "location\tmanager" );
		// Location acquisition runs as a coroutine hosted on GUIManager. InvokeAfterCoroutine gets
		// the value of IsCompleted() and a callback that opens an OK dialog with latitude,
		// longitude and status.
		Singleton<GUIManager>.I.StartCoroutine( Singleton<LocationManager>.I.StartAcquiringLocation() );
		AIUtil.InvokeAfterCoroutine( Singleton<GUIManager>.I, () =>
		                            {
			string _message = "lat=" + Singleton<LocationManager>.I.Latitude + "\n"
				+ "lon=" + Singleton<LocationManager>.I.Longitude + "\n"
				+ "Status=" + Singleton<LocationManager>.I.CurrentStatus;
			Dialog.Open( "None", _message, EX2D_DialogType.OK );
		}
		                            , Singleton<LocationManager>.I.IsCompleted() );

		return null;
	}

	[DebugCommand( "shop-items" )]
	public static void ShopList()
	{
		Debug.Log( "shop-items" );
		Singleton<HTTPRequest2>.I.RequestAPI<ShopItemsModel>( "/shop/items", ( result ) =>
		{
			// Saves the reply's abc field under ssDebugShopAbcToken and flushes PlayerPrefs, so
			// shop-get can send it later. Run shop-items first.
			PlayerPrefs.SetString( "ssDebugShopAbcToken", result.abc );
			PlayerPrefs.Save();
		} );
	}

	[DebugCommand( "shop-watch" )]
	public static void ShopWatch()
	{
		Debug.Log( "shop-watch" );
		// Posts sId 1 and ignores the reply.
		Singleton<HTTPRequest2>.I.RequestAPI<ShopWatchModel>( "/shop/watch",
		                                                          HTTP.MakePostParams2( new string[]{
			"sId", "1"
		} ),
		                                                          ( result ) =>
		{
			
		} );
	}

	[DebugCommand( "shop-get" )]
	public static void ShopGet()
	{
		// Reads the value shop-items saved; GetString returns an empty string when nothing was
		// saved. The ts field needs a LoginManager instance to generate its token.
		var _abc = PlayerPrefs.GetString( "ssDebugShopAbcToken" );
		Debug.Log( "shop-get\tabc=" + _abc );
		Singleton<HTTPRequest2>.I.RequestAPI<ShopGetModel>( "/shop/get",
		                                                   HTTP.MakePostParams2( new string[]{
			"sId", "1",
			"abc", _abc,
			"ts", Singleton<LoginManager>.I.GenerateToken()
		} ),
		                                                   ( result ) =>
		{
			
		} );
	}
	
	[DebugCommand( "encrypted_param_index")]
	public static void EncryptedParamIndex()
	{
		Debug.Log( "EncryptedParamIndex" );
		
		var commands = new List<LoadCommand>();
		string p_name = "w1_1.0_ParameterIndex";
		int size = 100;
		string token = "YOUR_PARAM_INDEX_TOKEN";
		// Queues one LoadCommand of size 100 under p_name and shows the connecting indicator on
		// the GUI layer.
		commands.Add(new LoadCommand(p_name, token, size, false));
		Singleton<GUIManager>.I.DispConnecting(true, true, LayerMaskDef.GUI);

		
		Singleton<ResourceManager>.I.Load( commands, ( holders ) =>
		                          {
			// On load, the resource is fetched from holders by the same name, cast to
			// ParameterIndex and logged as an error entry.
			ParameterIndex data = (ParameterIndex)holders[p_name].Resource;
			Debug.LogError( data );
		} );
	}
}
