// The start's Battle scene and the prefabs, maps and models the battle loads through Resources.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The battle scene, here as the first battle (the tutorial) has it. BattleManager comes last: its Awake
	/// starts the state machine, which uses the other managers.</summary>
	static void Battle()
	{
		// The layer collision matrix: the floor only takes the touches' rays, and the characters' rebound spheres
		// (which alone stay on while a charging lance passes through the others) meet only the walls.
		for (int layer = 0; layer < 32; layer++) {
			Physics.IgnoreLayerCollision(FloorLayer, layer);
			Physics.IgnoreLayerCollision(ReboundLayer, layer, layer != WallLayer);
		}
		var gui = GUIRoot(InGameNames);
		// The in-game menus take taps only while a GUIBgManager is not fading, as under UIScene's GUI.
		Add<GUIBgManager>(Obj("GUIBGManager", gui));
		// The co-op all-sling skill: the cameras of its cut-in and title, and its UI.
		var cameras = Obj("Camera");
		Add<Camera>(Obj("CutInOverlayCamera", cameras));
		foreach (var cutInCamera in new[] { "UpperCutInCameraController", "LowerCutInCameraController" }) {
			var controller = Obj(cutInCamera, cameras);
			Add<Animator>(controller);
			Add<CutInCameraController>(controller);
			Add<Camera>(Obj("CutInCamera", controller));
		}
		var allSling = Obj("AllSlingUI", gui);
		var upper = Refs(Add<AllSlingUpperUI>(Obj("UpperUI", allSling)), "Text", "HandshakeGem");
		Add<GUIAnchor>(upper.HandshakeGem);
		upper.TimeBar = Add<AllSlingTimeBar>(Add<MeshRenderer>(Obj("TimeBar", upper.gameObject)).gameObject);
		var lower = Refs(Add<AllSlingLowerUI>(Obj("LowerUI", allSling)), "Bar1", "Bar2", "StartButton");
		// The co-op point bars (a co-op turn's status sync refreshes them): borders stretched between two anchors.
		foreach (var bar in new[] { lower.Bar1, lower.Bar2 }) {
			Add<exSpriteBorder>(bar.gameObject);
			Refs(Add<FlexibleSpriteBorder>(bar.gameObject), "leftAnchor", "rightAnchor");
		}
		// The start button, shown once the bars are full: a collider in the GUI layer in front of the GUI camera, at the
		// top of the screen above the buttons' places, that GUIClicker finds under a press.
		var start = lower.StartButton.gameObject;
		start.layer = GUILayer;
		start.transform.localPosition = new Vector3(0f, 390f, 100f);
		Add<BoxCollider>(start, "size", new Vector3(140f, 60f, 10f));
		start.SetActive(false);
		Add<GUIClicker>(gui);
		// The skill's title (the logo and the backgrounds of each orientation), shown by the players' cut-in.
		var logo = Add<MeshRenderer>(Obj("Logo", allSling)).gameObject;
		Add<GUIEmissionFader>(logo);
		Add<GUIColorFader>(logo);
		logo.SetActive(false);
		var backgrounds = Add<OrientationSwitch>(Obj("Background", allSling));
		foreach (var orientation in new[] { "Portrait", "Landscape" }) {
			var background = Obj(orientation, backgrounds.gameObject);
			Add<GUIAnchor>(background);
			Set(backgrounds, orientation, Add<AllSlingBackground>(background).gameObject);
		}
		backgrounds.gameObject.SetActive(false);
		Add<AllSlingUI>(allSling, "UpperUI", upper, "LowerUI", lower, "Logo", Add<AllSlingLogo>(logo), "BackgroundSwitch", backgrounds);
		// The co-op turn's countdown (TimeoutTurnSkip).
		var countDown = Refs(Add<CountDownUI>(Obj("CountDownUI", gui)), "indicator", "num");
		Set(Get<CircularIndicator>(countDown, "indicator"), "IndicatorMat", new Material(Shader.Find("Diffuse")));
		var black = Add<Camera>(Obj("BlackCamera", cameras));
		Obj("BuffUIRoot");
		Add<MonsterThumbnailHelper>(Obj("MonsterThumbnailHelper"), "thumbnailList", ScriptableObject.CreateInstance<MonsterThumbnails>());
		var motions = Motions("PlayerAnimatorController");
		Add<CharacterManager>(Obj("CharacterManager"), "m_WeaponAnimatorController", new[] { motions, motions, motions, motions, motions });
		var coop = Obj("CoopManager");
		Add<AllSlingSkillManager>(coop);
		Add<CoopManager>(coop);
		var cutIn = Refs(Add<CutInController>(Obj("CutInController")), "cutInCamera", "cutInSprite", "criticalSprite");
		Add<MeshRenderer>(Get<GameObject>(cutIn, "cutInSprite"));
		var stage = Obj("Stage");
		Add<LightMapController>(stage);
		Add<Stage>(stage);
		Singletons(typeof(EffectManager), typeof(SkillManager), typeof(TutorialManager), typeof(DropItemManager),
			typeof(PlayerEmoteHandler), typeof(CoopOperationQueue));
		var players = new List<PlayerParameter>();
		for (int i = 0; i < 3; i++)
			players.Add((PlayerParameter)Resources.Load("Data/Character/Player/TutorialPlayer_" + i, typeof(PlayerParameter)));
		players.Add(null);	// one slot a player id (PlayerConstants): a co-op deck fills all four, a solo one leaves the last empty
		var data = new BattleData { Map = MAP.OP, LightMap = LIGHT_MAP.OP };
		data.Phases = new List<PhaseData> { new PhaseData { MainMonster = CHARA_TYPE.SLIME }, new PhaseData { MainMonster = CHARA_TYPE.DRAGON } };
		var manager = Obj("BattleManager");
		Add<StageObjectManager>(manager);
		Add<ScreenWipe>(manager);
		var nodes = Add<NodeMap>(Obj("NodeMap"), "XSize", 19f, "ZSize", 19f, "MaxY", 10f, "XNodes", 20, "ZNodes", 20);
		Add<BattleManager>(manager, "m_BlackCamera", black, "m_PlayerParamList", players, "m_BattleData", data, "NodeMap", nodes,
			"m_ParameterIndex", Resources.Load("Data/ParameterIndex/Tutorial", typeof(ParameterIndex)));
	}

	static void RegisterBattlePrefabs()
	{
		RegisterInGameMenus();
		RegisterCharacters();
		// The battle's sounds (SE/Battle, one per SEParameter field), which SEParameter.GetClip needs loaded.
		foreach (var f in typeof(SEParameter).GetFields())
			if (f.FieldType == typeof(string)) {
				string name = f.Name;
				UnityHost.RegisterAsset(SEParameter.RESOURCE_BASE_PATH + "/" + name, () => AudioClip.Create(name, 44100, 1, 44100, false, false));
			}
		foreach (var f in typeof(EffectParameter).GetFields())
			if (f.FieldType == typeof(string)) {
				string name = f.Name;
				Asset("Effects/Battle/" + name, () => Effect(name));
			}
		// The sling skills' worlds (EFFECT_WORLD_PATH), which stand for the stage while a skill lasts, with the ground the
		// touches are cast on; and the effects and bullets the skills load.
		foreach (var world in new[] { "cosmo_01", "fire_01", "lance_01", "Snowstorm_01", "wind_01" }) {
			string name = "background_" + world;
			Asset("Effects/Sling_Skill/prefab/back_ground/" + name, () => {
				var g = Obj(name);
				Floor(g);
				return g;
			});
		}
		foreach (var path in SlingSkillEffects) {
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Asset("Effects/" + path, () => Add<SlingSkillBullet>(Effect(name)).gameObject);
		}
		Asset("Prefabs/Battle/UI/HpRing", () => {
			var g = Obj("HpRing");
			var ring = Refs(Add<HPRing>(g), "m_RingObject", "frameSprite");
			Add<MeshRenderer>(Get<GameObject>(ring, "m_RingObject")).sharedMaterial = new Material(Shader.Find("Diffuse"));
			return g;
		});
		foreach (var area in new[] { typeof(FanArea), typeof(CircleArea), typeof(StraightArea) }) {
			var type = area;
			Asset("Prefabs/Battle/UI/TargetAreas/" + type.Name, () => {
				var g = Obj(type.Name);
				var shape = Obj("Transform", g);
				Add<MeshFilter>(shape);
				Add<MeshRenderer>(shape);
				return Add(g, type).gameObject;
			});
		}
		Asset("Prefabs/Battle/UI/BuffUI", () => Add<BuffUI>(Obj("BuffUI")).gameObject);
		Asset("Prefabs/Battle/UI/BuffIcon", () => {
			var g = Obj("BuffIcon");
			Add<MeshRenderer>(Obj("Icon", g));
			Set(Refs(Add<BuffIcon>(g), "_text"), "_icon", g.transform.Find("Icon").gameObject);
			return g;
		});
		Asset("Prefabs/Battle/UI/ComboUI", () => {
			var ui = Refs(Add<ComboUI>(Obj("ComboUI")), "num", "comboNum", "label");
			Refs(Get<ComboNumbers>(ui, "comboNum"), "font");
			return ui.gameObject;
		});
		Asset("Effects/UI/Hand", () => Obj("Hand"));
		// The voice bundle of the tutorial players' face (VoiceParameter.m1_asset_bundle_path).
		Asset("voice_m1", () => Obj("voice_m1"));
		foreach (var weapon in new[] { "w_l_000", "w_h_000" })
			Asset(weapon, () => Obj(weapon));
		Asset("Prefabs/Camera/BattleCamera", () => {
			var g = Add<Camera>(Obj("BattleCamera")).gameObject;
			Add<ChaseCameraController>(g);
			Add<InputCameraController>(g);
			return Add<NewBattleCamera>(g).gameObject;
		});
		Asset("Prefabs/Camera/EffectCamera", () => {
			var g = Add<Camera>(Obj("EffectCamera")).gameObject;
			var move = Add<iTweenPath>(Obj("PhaseMovePath", g));
			var look = Add<iTweenPath>(Obj("PhaseLookPath", g));
			move.nodes.AddRange(new[] { new Vector3(0f, 8f, -12f), new Vector3(0f, 6f, -8f) });
			look.nodes.AddRange(new[] { Vector3.zero, Vector3.zero });
			return Add<EffectCamera>(g, "paths", new List<iTweenPath> { move }, "targetPaths", new List<iTweenPath> { look }).gameObject;
		});
		// The cut-in cameras' motions, one a weapon type, each a single state that CutInCameraController plays.
		foreach (CutInCameraMoitonType motion in Enum.GetValues(typeof(CutInCameraMoitonType))) {
			string name = motion + "CutInCameraAnimatorController";
			UnityHost.RegisterAsset("Model/CutIn/" + name, () => UnityHost.AnimatorController(name).AddState("New State", loop: true));
		}
		Asset("Prefabs/Camera/LoadingCamera", () => Add<LoadingCamera>(Add<Camera>(Obj("LoadingCamera")).gameObject).gameObject);
		Asset("Prefabs/Camera/SkillCamera", () => Add<SkillCamera>(Add<Camera>(Obj("SkillCamera")).gameObject).gameObject);
		Asset("Prefabs/Effect/VictoryAnim", () => Add<SmoothMove>(Obj("VictoryAnim")).gameObject);
		// The logos of a battle's end: SmoothMove plays the Animation beside it, which the end of a quest waits for.
		foreach (var logo in new[] { "ClearAnim", "DefeatAnim" })
			Asset("Prefabs/Effect/" + logo, () => Add<SmoothMove>(Add<Animation>(Obj(logo)).gameObject).gameObject);
		Asset("Map/map_op", () => {
			var map = Obj("map_op");
			var move = Add<iTweenPath>(Obj("CameraMovePath", map));
			var look = Add<iTweenPath>(Obj("CameraLookPath", map));
			move.nodes.AddRange(new[] { new Vector3(0f, 10f, -20f), new Vector3(0f, 10f, -10f) });
			look.nodes.AddRange(new[] { Vector3.zero, Vector3.zero });
			Add<MapParameter>(map, "cameraMovePaths", new List<iTweenPath> { move }, "cameraLookPaths", new List<iTweenPath> { look });
			// The ground the touches are cast on, and the walls around the 20 x 20 arena.
			Floor(map);
			for (int i = 0; i < 4; i++) {
				var wall = Obj("Wall" + i, map);
				wall.layer = WallLayer;
				wall.transform.localPosition = Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, 0f, 15f);
				wall.transform.localRotation = Quaternion.Euler(0f, 90f * i, 0f);
				Add<BoxCollider>(wall, "size", new Vector3(40f, 4f, 10f));
			}
			return map;
		});
	}

	// The in-game menus (Prefabs/UI/InGame), which the Battle scene's GUIManager loads.
	static void RegisterInGameMenus()
	{
		Menu<Menu_FaceInGame>((g, m) => {
			Set(m, "singleStatusRingroot", Obj("SingleStatusRings", g), "multiStatusRingroot", Obj("MultiStatusRings", g));
			foreach (var rings in new[] { "singleStatusRings", "multiStatusRings" }) {
				var list = new StatusRingController[PlayerConstants.RESERVER_ID_2nd + 1];
				for (int i = 0; i < list.Length; i++)
					list[i] = Ring(Get<GameObject>(m, rings.Replace("Rings", "Ringroot")), i);
				Set(m, rings, list);
			}
			Refs(m, "skillMaxLabel", "yourTurn", "changeCharaCaption", "skillCounter", "itemNumText", "coinNumText", "materialNumText",
				"_itemIcon", "_coinIcon", "_materialIcon", "materialInfoTrans");
			Set(m, "retireButton", Button(g, "RetireButton", true));
			Refs(Get<SingleSlingUI>(m, "skillCounter"), "Text");
			var yourTurn = Refs(Get<YourTurn>(m, "yourTurn"), "skillOkLabel", "yourTurnTween", "yourTurnAnimation");
			Places(Get<Component>(yourTurn, "yourTurnTween").gameObject, "Right", "Center", "RightCoop", "CenterCoop");
			Refs(Add<ComboNumbersHelper>(g), "numRoot", "label");
			// Where the emote balloons of this device's player and of the partner's show.
			Refs(m, "playerBalloonHelper", "partnerBalloonHelper");
		}, true);
		Menu<Menu_PhaseDialog>((g, m) => Refs(m, "questTitle", "phaeIconLine"), true);
		Menu<Menu_MonsterList>((g, m) => Set(Refs(m, "bg"), "listItemPrefab", Prefab("(prefab)/MonsterListItem")), true);
		Asset("(prefab)/MonsterListItem", () => Refs(Add<MonsterListItem>(Obj("MonsterListItem")), "nameText", "levelText", "countText", "enemyThumb").gameObject);
		Menu<Menu_TurnList>((g, m) => Set(Refs(m, "listAnchor"), "itemPrefab", Prefab("(prefab)/TurnListItem")), true);
		Asset("(prefab)/TurnListItem", () => {
			var item = Refs(Add<TurnListItem>(Obj("TurnListItem")), "m_OrderNumberText");
			Add<BoxCollider>(item.gameObject);
			Add<EX2D_Button>(item.gameObject);
			return item.gameObject;
		});
		Menu<Menu_TalkInGame>((g, m) => {
			Refs(m, "charaIcon", "speech", "talkFrame", "speak", "nospeak");
			Refs(Get<UICharaFace>(m, "charaIcon"), "m_FaceIconTrans", "m_Locator");
			Add<TextMesh>(Get<SpeechText>(m, "speech").gameObject);
			Add<TwoTypePositionOrientationHandler>(Get<Transform>(m, "talkFrame").gameObject);
		}, true);
		// Over the co-op lobby.
		Menu<Menu_ActionDialog>((g, m) => ActionDialog(g, m), true);
		// A reserve taking a player's place: the manual change's confirm and the notice of a change made.
		Menu<Menu_ChangeCharacterDialog>((g, m) => Refs(ActionDialog(g, m), "frame"), true);
		// The co-op continue: the partner's wait and the host's own choice.
		Menu<Menu_MultiContinueDialog>((g, m) => {
			Set(m, "forwardButton", Button(g, "ForwardButton"), "backButton", Button(g, "BackButton"));
			Refs(m, "titleText", "descText", "frame", "loadingAnimation", "icon");
		}, true);
		// Over Menu_FaceInGame: its buttons stand in front of the face's.
		Menu<Menu_SkillSelect>((g, m) => {
			Set(m, "slingSkillButton", Front(Button(g, "SlingSkillButton")), "cancelButton", Front(Button(g, "CancelButton")));
			Refs(m, "slingSkillTitle", "skillNameBg", "autoNewLineText", "notenoughSling");
			var text = Get<AutoNewLineTextMesh>(m, "autoNewLineText");
			Set(text, "textMesh", text.GetComponent<TextMesh>(), "width", 300f);
		}, true);
		// While a sling skill lasts: how to launch it, and the charge gauge of the skills that charge.
		Menu<Menu_SkillLaunchHelper>((g, m) => Refs(m, "instructText", "gauge", "chargeBorder"), true);
		Menu<Menu_ResultInGame>((g, m) => {
			Refs(m, "offsetAnchor", "levelUpAnim", "expBorder", "dungeonNameText", "questNameText", "moneyNumText", "expNumText", "requireExpNumText");
			Set(m, "button", Button(g, "ButtonOK").gameObject, "listItemRewardPrefab", Prefab("(prefab)/ListItemReward"),
				"listItemTreasureBoxPrefab", Prefab("(prefab)/ListItemTreasureBox"), "listItemRewardRecipePrefab", Prefab("(prefab)/ListItemRewardRecipe"));
		}, true);
		// A reward of the event the quest belongs to, announced after the result's counts.
		Menu<Menu_EventRewardDialog>((g, m) => Set(Refs(m, "effect", "title", "titleShadow", "descText", "bg"), "forwardButton", Button(g, "ForwardButton")), true);
		// The rewards: an item, the recipe piece, and an equipment in a box that opens to pop its picture out.
		foreach (var reward in new[] { "ListItemReward", "ListItemRewardRecipe" }) {
			string name = reward;
			Asset("(prefab)/" + name, () => Reward<ListItemReward>(name).gameObject);
		}
		Asset("(prefab)/ListItemTreasureBox", () => {
			var box = Refs(Reward<ListItemTreasureBox>("ListItemTreasureBox"), "box", "boxAnim", "auraEffect", "icon", "boxBottom", "boxTop");
			var icon = Get<GameObject>(box, "icon");
			Get<exSprite>(box, "texture").transform.parent = icon.transform;
			icon.transform.localScale = Vector3.zero;
			return box.gameObject;
		});
		// After the result, the reveal of the recipe piece a won quest brought (the recipe list's detail).
		Panel<Menu_RecipeDetail>(RecipeDetail, inGame: true);
		Menu<Menu_EmoteSelect>((g, m) => {
			// The twelve emotes in the order of EMOTION_01 to EMOTION_12, each button with its text.
			var buttons = new EX2D_Button[12];
			var texts = new TextMesh[buttons.Length];
			for (int i = 0; i < buttons.Length; i++) {
				buttons[i] = Button(g, "EmoteButton" + (i + 1).ToString("D2"));
				texts[i] = Add<TextMesh>(Obj("Text", buttons[i].gameObject));
			}
			Set(m, "openCloseButton", Button(g, "OpenCloseButton", true), "emoteButtons", buttons, "emoteTexts", texts);
			Refs(m, "anchor", "titleText");
		}, true);
	}

	/// <summary>A reward of the result: its frame and background patterns (by rarity), its picture, count and indicator.</summary>
	static T Reward<T>(string name) where T : ListItemReward
	{
		var item = Refs(Add<T>(Obj(name)), "texture", "border", "borderPattern", "bg", "bgPattern", "itemCountBadge", "itemCount", "indicator");
		foreach (var pattern in new[] { "borderPattern", "bgPattern" })
			Get<exSpriteAnimation>(item, pattern).defaultAnimation = ScriptableObject.CreateInstance<exSpriteAnimClip>();
		return item;
	}

	/// <summary>An action dialog's buttons and texts (Menu_ActionDialog's, or those of a dialog with the same fields).</summary>
	static T ActionDialog<T>(GameObject g, T m) where T : EX2D_GUIController
	{
		Set(m, "forwardButton", Front(Button(g, "ForwardButton")), "backButton", Front(Button(g, "BackButton")));
		return Refs(m, "titleText", "descText", "bg");
	}

	/// <summary>The ground of the 20 x 20 arena that the touches are cast on.</summary>
	static void Floor(GameObject parent)
	{
		var floor = Obj("Floor", parent);
		floor.layer = FloorLayer;
		floor.transform.localPosition = Vector3.down * 0.5f;
		Add<BoxCollider>(floor, "size", new Vector3(20f, 1f, 20f));
	}

	/// <summary>A player's status ring on the in-game face: gauges, weapon icon and portrait.</summary>
	static StatusRingController Ring(GameObject parent, int i)
	{
		var ring = Refs(Add<StatusRingController>(Obj("StatusRing" + i, parent)), "gauge", "weaponIcon", "thumbnail", "orientationHandler");
		ring.skillButton = Button(ring.gameObject, "SkillButton");	// renamed SkillButton0..3 by the ring's player
		Refs(Get<UIGaugeController>(ring, "gauge"), "hpGauge", "skillGauge");
		var clip = Clip(Enum.GetValues(typeof(WeaponParameter.TYPE)).Length);
		clip.name = "WeaponIcon";
		Get<exSpriteAnimation>(ring, "weaponIcon").defaultAnimation = clip;
		var thumbnail = Get<GameObject>(ring, "thumbnail");
		Add<MeshFilter>(thumbnail).mesh = new Mesh();
		Add<MeshRenderer>(thumbnail).sharedMaterial = new Material(Shader.Find("Diffuse"));
		Set(ring, "thumbMat", new Material(Shader.Find("Diffuse")));
		// The button that calls this ring's reserve in (its name, ReserveButton0..3, follows the ring's player).
		ring.reserveButton = Button(ring.gameObject, "ReserveButton");
		return ring;
	}

	public const int FloorLayer = 8, WallLayer = 10, StageObjectLayer = 22, ReboundLayer = 23;	// LayerMask "Floor", "Wall", "StageObject" (Define.LAYER_CHARACTER), "ReboundCollider"

	// The characters' prefabs (Prefabs/Battle/...), their models and animator controllers.
	static void RegisterCharacters()
	{
		Asset(CharacterParameter.GetPrefabPath(CHARA_TYPE.PLAYER), () => {
			var g = Character("Player", typeof(Logic_Player_Effect), typeof(Logic_Player_State), typeof(Logic_Player_Status),
				typeof(Logic_Player_Sound), typeof(Logic_Player_Input), typeof(Logic_Player_Shield), typeof(Sling), typeof(WeaponControl),
				typeof(WeaponSettings), typeof(ComboCounter), typeof(PoisonStatus), typeof(PlayerEffectPlayer), typeof(TrajectoryDrawer));
			Add<CharacterGenerator>(Obj("Model", g), "m_SkeletonPrefab", Prefab("(prefab)/BattleSkeleton"));
			Add<HumanBones>(g);
			Add<Player>(g);
			return g;
		});
		Asset("(prefab)/BattleSkeleton", () => {
			var g = Obj("Skeleton");
			Add<Animator>(g);
			var hips = Obj("Hips", Obj("chr_null", g));
			Obj("Hips_root", hips);
			var chest = Obj("Spine2", Obj("Spine1", Obj("Spine", hips)));
			Obj("Head", Obj("Neck", chest));
			foreach (var side in new[] { "Right", "Left" })
				Obj("Wep_null_" + side[0], Obj(side + "Hand", Obj(side + "ForeArm", Obj(side + "Arm", chest))));
			return g;
		});
		Asset(CharacterParameter.GetPrefabPath(CHARA_TYPE.SLIME), () => {
			var g = Character("Slime", typeof(Logic_Slime_Effect), typeof(Logic_Slime_State), typeof(Logic_Monster_Status), typeof(Logic_Slime_Sound));
			Add<Slime>(g);
			return g;
		});
		Asset("Model/Monster/slime/slime", () => Add<Animator>(Obj("slime")).gameObject);
		UnityHost.RegisterAsset("Model/Monster/slime/SlimeAnimatorController", () => Motions("SlimeAnimatorController"));
	}

	/// <summary>An animator controller with the states whose tags and ends the battle's states wait on: attacks
	/// (ATTACK, and ATTACK1-3 by AttackType), damage (DAMAGE_WAIT), death (DEAD), the skill cut-in (CUT_IN), and the
	/// sling skill's hold (SlingHold), where its shots are taken.</summary>
	public static RuntimeAnimatorController Motions(string name)
	{
		var c = UnityHost.AnimatorController(name).AddState("Idle", "IDLE", loop: true);
		foreach (var back in new[] { "Attack=0", "NormalDamage=0", "CutIn=0", "SlingWait=0" })
			c.AddState("Idle", "IDLE", loop: true, when: back);
		c.AddState("Attack", "ATTACK", 0.6f, when: "Attack&AttackType=0");
		for (int i = 1; i <= 3; i++)
			c.AddState("Attack" + i, "ATTACK" + i, 0.5f, when: "Attack&AttackType=" + i);
		return c.AddState("Damage", "DAMAGE", 0.3f, when: "NormalDamage", next: "DamageWait").AddState("DamageWait", "DAMAGE_WAIT", loop: true)
			.AddState("Dead", "DEAD", when: "Dead").AddState("CutIn", "CUT_IN", when: "CutIn", next: "Idle")
			.AddState("SlingHold", loop: true, when: "SlingWait");
	}

	/// <summary>A character's root: its body (rigidbody and sphere) on the character layer with the logic parts every
	/// character has and the given ones.</summary>
	static GameObject Character(string name, params Type[] parts)
	{
		var g = Obj(name);
		g.layer = StageObjectLayer;
		Add<Rigidbody>(g, "useGravity", false, "constraints", RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation);
		Add<SphereCollider>(g, "radius", 0.5f);
		foreach (var t in new[] { typeof(CharacterOperator), typeof(Coop_Helper), typeof(Logic_Character_Move), typeof(CharacterAnimation), typeof(Logic_Character_Buff),
				typeof(Logic_Character_UI), typeof(CollisionDetector) })
			Add(g, t);
		foreach (var t in parts)
			Add(g, t);
		return g;
	}

	// The effects and bullets the sling skills (SlingSkill_*) load, under Effects/.
	static readonly string[] SlingSkillEffects = {
		"Sling_Skill/prefab/BladeFireArrow", "Sling_Skill/prefab/Blade_skilltrail", "Sling_Skill/prefab/Boomerang",
		"Sling_Skill/prefab/ClawComboBase", "Sling_Skill/prefab/CureMissileBase", "Sling_Skill/prefab/Fence_gate",
		"Sling_Skill/prefab/Hand_Base", "Sling_Skill/prefab/ICE_road", "Sling_Skill/prefab/Lance_BigBang", "Sling_Skill/prefab/Lance_gate",
		"Sling_Skill/prefab/Lance_skilltrail", "Sling_Skill/prefab/Lightning_BigBang", "Sling_Skill/prefab/Lightning_cross",
		"Sling_Skill/prefab/Shining_arrow", "Sling_Skill/prefab/Shuriken_01", "Sling_Skill/prefab/SpiralAir", "Sling_Skill/prefab/Throw_Lance",
		"Sling_Skill/prefab/WindBase", "Sling_Skill/prefab/arcaneMissileBase", "Sling_Skill/prefab/fire_Meteor_big",
		"Sling_Skill/prefab/fire_bird", "Sling_Skill/prefab/lightningBoltBase", "Sling_Skill/prefab/sacredGround_01",
		"Sling_Skill/prefab/sacredGround_02", "Sling_Skill/prefab/sacredGround_03", "Sling_Skill/prefab/sacredGround_04",
		"Sling_Skill/prefab/sacredGround_05", "Sling_Skill/prefab/skill_dragon", "Sling_Skill/prefab/skill_hand",
		"bullet/new_bullet/bullet_01", "bullet/new_bullet/bullet_02", "bullet/new_bullet/bullet_fire" };

	// What the code reads of some effects beside their kind: the sling skills' parts and the emote balloon's atlas, which
	// holds the balloons PlayerEmoteHandler names.
	static readonly Dictionary<string, Action<GameObject>> EffectParts = new Dictionary<string, Action<GameObject>> {
		{ "BladeFireArrow", g => Obj("bladeRain", g) }, { "arcaneMissileBase", g => Add<HomingBullet>(g) },
		{ "skill_hand", g => Add<SkinnedMeshRenderer>(Obj("mesh", g)).sharedMaterial = new Material(Shader.Find("Diffuse")) },
		{ "bullet_02", g => { Add<Rigidbody>(g); Add<StickyBomb>(g); } },
		{ "EmotionBalloon", g => {
			var atlas = ScriptableObject.CreateInstance<exAtlas>();
			atlas.elements = Array.ConvertAll(new[] { "fukidasih_01", "fukidasih_02", "fukidasih_03", "fukidasih_04" }, n => new exAtlas.Element { name = n });
			Set(g.GetComponent<EmotionBalloon>(), "atlas", atlas);
		} } };

	// The effects whose code reads more than an EffectBase, by their EffectParameter field.
	static readonly Dictionary<string, Type> EffectKinds = new Dictionary<string, Type> {
		{ "Common_DamageNumbers", typeof(DamageNumbers) }, { "Common_ComboNumbers", typeof(ComboNumbers) },
		{ "Common_ComboLinkLabel", typeof(ComboLinkLabelEffect) }, { "Common_Weakness", typeof(WeaknessEffect) },
		{ "Common_ComboDamageEffect", typeof(ComboDamageEffect) }, { "SlingSkill_TrajectoryPoint", typeof(TrajectoryPoint) },
		{ "SlingSkill_ImpactPoint", typeof(TrajectoryPoint) }, { "EmotionBalloon", typeof(EmotionBalloon) } };

	/// <summary>An effect (Effects/Battle/field of EffectParameter): its EffectBase, or the kind its code reads with the
	/// parts that kind shows, a Chaser for effects that follow a character, and the parts EffectParts names.</summary>
	static GameObject Effect(string name)
	{
		var g = Obj(name);
		Type kind;
		if (EffectKinds.TryGetValue(name, out kind)) {
			var c = Add(g, kind);
			for (var t = kind; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(SerializeField), false) && typeof(Component).IsAssignableFrom(f.FieldType))
						Refs(c, f.Name);
		}
		if (g.GetComponent<EffectBase>() == null)
			Add<EffectBase>(g);
		Add<Chaser>(g);
		Action<GameObject> parts;
		if (EffectParts.TryGetValue(name, out parts)) parts(g);
		return g;
	}
}
