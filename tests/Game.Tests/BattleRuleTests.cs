using UnityEngine;
using Xunit;

public class BattleRuleTests
{
	// The battle manager with only its records of the battle: its own start (cameras, states, music, effects) and end
	// belong to the battle's job and do not run here.
	class BattleRecords : BattleManager
	{
		protected override void Initialize()
		{
			achievementParams = new AchievementParams();
		}

		void OnDestroy() { }
	}

	// What a hit reads besides the character (the battle's records and the in-game face panel), and a wolf with hp of
	// its 100 HP.
	static Logic_Character_Status Wolf(int hp)
	{
		UnityHost.Reset();
		Scenes.Asset("Prefabs/UI/InGame/Menu_FaceInGame", () => {
			var g = Scenes.Obj("Menu_FaceInGame");
			var rings = new StatusRingController[PlayerConstants.RESERVER_ID_2nd + 1];
			for (int i = 0; i < rings.Length; i++)
				rings[i] = Scenes.Add<StatusRingController>(Scenes.Obj("StatusRing" + i, g));
			Scenes.Add<Menu_FaceInGame>(g, "singleStatusRings", rings, "skillCounter", Scenes.Add<SingleSlingUI>(Scenes.Obj("SkillCounter", g)),
				"itemNumText", Scenes.Add<TextMesh>(Scenes.Obj("ItemNum", g)), "coinNumText", Scenes.Add<TextMesh>(Scenes.Obj("CoinNum", g)),
				"materialNumText", Scenes.Add<TextMesh>(Scenes.Obj("MaterialNum", g)));
			return g;
		});
		Logic_Character_Status status = null;
		UnityHost.RegisterScene("Battle", () => {
			var gui = Scenes.Obj("GUI");
			gui.AddComponent<Camera>();
			Scenes.Obj("InGame", gui);
			var group = new GUIManager.MenuGroup();
			Scenes.Set(group, "m_Name", "InGame", "m_Prefabs", new GameObject[1], "m_PrefabNames", new[] { "Menu_FaceInGame" });
			Scenes.Add<GUIManager>(gui, "m_MenuPrefabs", new[] { group });
			Scenes.Add<SceneManager>(Scenes.Obj("SceneManager"));
			Scenes.Add<DataTransferManager>(Scenes.Obj("DataTransferManager"));
			Scenes.Add<BattleRecords>(Scenes.Obj("BattleManager"));
			var wolf = Scenes.Obj("Wolf");
			status = Scenes.Add<Logic_Character_Status>(wolf, "Owner", Scenes.Add<Wolf>(wolf), "m_HP", hp);
		});
		UnityHost.LoadFirstScene("Battle");
		return status;
	}

	[Fact]
	public void AHitThatMustNotKillStopsAtOneHPAndADryRunOnlyReportsTheDamage()
	{
		var status = Wolf(30);

		Assert.Equal(40, status.DirectDamage(40, DAMAGE_FLAGS.DRY_RUN | DAMAGE_FLAGS.DONT_DIE));
		Assert.Equal(30, status.HP);

		// Without a damage number, whose effects are the battle's.
		Assert.Equal(29, status.DirectDamage(40, DAMAGE_FLAGS.DONT_DIE | DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
		Assert.Equal(1, status.HP);
		Assert.Equal(0, status.DirectDamage(40, DAMAGE_FLAGS.DONT_DIE | DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
		Assert.False(status.IsDie);
	}

	[Fact]
	public void ABuffIconShowsTheUpPictureForAGainOrNoChangeAndTheDownPictureForALoss()
	{
		UnityHost.Reset();
		foreach (var icon in new[] { "ATK_UP", "ATK_DOWN", "SPD_UP", "SPD_DOWN" }) {
			string name = "statusicon_" + icon;
			UnityHost.RegisterAsset("Textures/BuffIcons/" + name, () => new Texture2D(1, 1) { name = name });
		}
		Scenes.Asset("Prefabs/Battle/UI/BuffIcon", () => {
			var g = Scenes.Obj("BuffIcon");
			var picture = Scenes.Obj("Icon", g);
			Scenes.Add<MeshRenderer>(picture);
			Scenes.Add<BuffIcon>(g, "_icon", picture, "_text", Scenes.Add<TextMesh>(Scenes.Obj("Text", g)));
			return g;
		});
		var ui = new GameObject("BuffUI").AddComponent<BuffUI>();

		ui.AddIcon(BUFF_TYPE.ATTACK, -5f);
		ui.AddIcon(BUFF_TYPE.SPEED, 0f);

		Assert.Equal("statusicon_ATK_DOWN", ui.Icons[0].GetComponentInChildren<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal("-5%", ui.Icons[0].TextMesh.text);
		Assert.Equal("statusicon_SPD_UP", ui.Icons[1].GetComponentInChildren<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal("+0", ui.Icons[1].TextMesh.text);
	}
}
