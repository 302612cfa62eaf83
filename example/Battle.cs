// The start's Battle scene and the prefabs, maps and models the battle loads through Resources.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The battle scene, here as the first battle (the tutorial) has it. BattleManager comes last: its Awake
	/// starts the state machine, which uses the other managers.</summary>
	static void Battle()
	{
		GUIRoot(InGameNames);
		var black = Add<Camera>(Obj("BlackCamera", Obj("Camera")));
		Obj("BuffUIRoot");
		var coop = Obj("CoopManager");
		Add<AllSlingSkillManager>(coop);
		Add<CoopManager>(coop);
		var cutIn = Refs(Add<CutInController>(Obj("CutInController")), "cutInCamera", "cutInSprite", "criticalSprite");
		Add<MeshRenderer>(Get<GameObject>(cutIn, "cutInSprite"));
		var stage = Obj("Stage");
		Add<LightMapController>(stage);
		Add<Stage>(stage);
		Singletons(typeof(EffectManager), typeof(SkillManager), typeof(TutorialManager), typeof(DropItemManager),
			typeof(AllSlingUI), typeof(PlayerEmoteHandler));
		var players = new List<PlayerParameter>();
		for (int i = 0; i < 3; i++)
			players.Add((PlayerParameter)Resources.Load("Data/Character/Player/TutorialPlayer_" + i, typeof(PlayerParameter)));
		var data = new BattleData { Map = MAP.OP, LightMap = LIGHT_MAP.OP };
		data.Phases = new List<PhaseData> { new PhaseData { MainMonster = CHARA_TYPE.SLIME }, new PhaseData { MainMonster = CHARA_TYPE.DRAGON } };
		var manager = Obj("BattleManager");
		Add<StageObjectManager>(manager);
		Add<ScreenWipe>(manager);
		Add<BattleManager>(manager, "m_BlackCamera", black, "m_PlayerParamList", players, "m_BattleData", data);
	}

	static void RegisterBattlePrefabs()
	{
		Asset("Prefabs/Camera/BattleCamera", () => Add<NewBattleCamera>(Obj("BattleCamera")).gameObject);
		Asset("Prefabs/Camera/EffectCamera", () => Add<EffectCamera>(Obj("EffectCamera")).gameObject);
		Asset("Prefabs/Camera/LoadingCamera", () => Add<LoadingCamera>(Add<Camera>(Obj("LoadingCamera")).gameObject).gameObject);
		Asset("Prefabs/Camera/SkillCamera", () => Add<SkillCamera>(Obj("SkillCamera")).gameObject);
		Asset("Prefabs/Effect/VictoryAnim", () => Add<SmoothMove>(Obj("VictoryAnim")).gameObject);
		Asset("Prefabs/Effect/ClearAnim", () => Add<SmoothMove>(Obj("ClearAnim")).gameObject);
		Asset("Map/map_op", () => {
			var map = Obj("map_op");
			var move = Add<iTweenPath>(Obj("CameraMovePath", map));
			var look = Add<iTweenPath>(Obj("CameraLookPath", map));
			move.nodes.AddRange(new[] { new Vector3(0f, 10f, -20f), new Vector3(0f, 10f, -10f) });
			look.nodes.AddRange(new[] { Vector3.zero, Vector3.zero });
			Add<MapParameter>(map, "cameraMovePaths", new List<iTweenPath> { move }, "cameraLookPaths", new List<iTweenPath> { look });
			return map;
		});
	}
}
