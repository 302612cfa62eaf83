// The start's Battle scene and the prefabs, maps and models the battle loads through Resources.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void Battle()
	{
		var gui = GUIRoot(InGameNames);
		var cameras = Obj("Camera");
		var black = Add<Camera>(Obj("BlackCamera", cameras));
		var manager = Obj("BattleManager");
		Add<StageObjectManager>(manager);
		Add<ScreenWipe>(manager);
		var players = new List<PlayerParameter>();
		for (int i = 0; i < 3; i++)
			players.Add((PlayerParameter)Resources.Load("Data/Character/Player/TutorialPlayer_" + i, typeof(PlayerParameter)));
		Add<BattleManager>(manager, "m_BlackCamera", black, "m_PlayerParamList", players);
		Obj("BuffUIRoot");
		var coop = Obj("CoopManager");
		Add<AllSlingSkillManager>(coop);
		Add<CoopManager>(coop);
		foreach (var t in new[] { typeof(Stage), typeof(InputManager), typeof(EffectManager), typeof(SkillManager), typeof(TutorialManager),
				typeof(DropItemManager), typeof(AllSlingUI), typeof(CutInController), typeof(PlayerEmoteHandler) })
			Add(Obj(t.Name), t);
	}

	static void RegisterBattlePrefabs()
	{
		Asset("Prefabs/Camera/BattleCamera", () => Add<NewBattleCamera>(Obj("BattleCamera")).gameObject);
		Asset("Prefabs/Camera/EffectCamera", () => Add<EffectCamera>(Obj("EffectCamera")).gameObject);
		Asset("Prefabs/Camera/LoadingCamera", () => Add<LoadingCamera>(Obj("LoadingCamera")).gameObject);
		Asset("Prefabs/Camera/SkillCamera", () => Add<SkillCamera>(Obj("SkillCamera")).gameObject);
		Asset("Prefabs/Effect/VictoryAnim", () => Add<SmoothMove>(Obj("VictoryAnim")).gameObject);
		Asset("Prefabs/Effect/ClearAnim", () => Add<SmoothMove>(Obj("ClearAnim")).gameObject);
		Asset("Map/map_op", () => Obj("map_op"));
	}
}
