/*
 * Tests of the damage rules of Logic_Character_Status, the battle's records and the buff icons,
 * each run against objects built by hand in UnityHost rather than a played battle. Wolf resets the
 * host and registers a face-panel prefab and a "Battle" scene. The scene holds a GUI, the scene
 * and transfer managers, the stripped BattleRecords and one wolf. Wolf then loads the scene and
 * returns the wolf's status, which each damage test starts from. The buff-icon test registers its
 * own textures and prefab and loads no scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleRuleTests
{
	// The battle manager with only its records of the battle: its own start (cameras, states, music, effects) and end
	// belong to the battle's job and do not run here.
	class BattleRecords : BattleManager
	{
		/// <summary>
		/// Only a fresh AchievementParams is made, so every record starts at zero in each test; the
		/// records test reads it back through BattleManager.I.
		/// </summary>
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
		// Resetting first keeps objects and registrations from an earlier test out of this one.
		UnityHost.Reset();
		Scenes.Asset("Prefabs/UI/InGame/Menu_FaceInGame", () => {
			var g = Scenes.Obj("Menu_FaceInGame");
			// RESERVER_ID_2nd + 1 slots, so ids 0 through RESERVER_ID_2nd each get a ring object
			// of their own under the panel.
			var rings = new StatusRingController[PlayerConstants.RESERVER_ID_2nd + 1];
			for (int i = 0; i < rings.Length; i++)
				rings[i] = Scenes.Add<StatusRingController>(Scenes.Obj("StatusRing" + i, g));
			// Scenes.Add takes name and value pairs after the object and sets those fields on the
			// new component, as it does for the wolf's Owner and m_HP below.
			Scenes.Add<Menu_FaceInGame>(g, "singleStatusRings", rings, "skillCounter", Scenes.Add<SingleSlingUI>(Scenes.Obj("SkillCounter", g)),
				"itemNumText", Scenes.Add<TextMesh>(Scenes.Obj("ItemNum", g)), "coinNumText", Scenes.Add<TextMesh>(Scenes.Obj("CoinNum", g)),
				"materialNumText", Scenes.Add<TextMesh>(Scenes.Obj("MaterialNum", g)));
			return g;
		});
		// The scene callback sets this only when LoadFirstScene runs it, so it is read after that
		// call.
		Logic_Character_Status status = null;
		UnityHost.RegisterScene("Battle", () => {
			var gui = Scenes.Obj("GUI");
			gui.AddComponent<Camera>();
			Scenes.Obj("InGame", gui);
			var group = new GUIManager.MenuGroup();
			// The group's one prefab slot is left null beside its name Menu_FaceInGame, the path
			// registered above with Scenes.Asset.
			Scenes.Set(group, "m_Name", "InGame", "m_Prefabs", new GameObject[1], "m_PrefabNames", new[] { "Menu_FaceInGame" });
			Scenes.Add<GUIManager>(gui, "m_MenuPrefabs", new[] { group });
			Scenes.Add<SceneManager>(Scenes.Obj("SceneManager"));
			Scenes.Add<DataTransferManager>(Scenes.Obj("DataTransferManager"));
			Scenes.Add<BattleRecords>(Scenes.Obj("BattleManager"));
			var wolf = Scenes.Obj("Wolf");
			// hp goes straight into m_HP, so the wolf starts the test at that value.
			status = Scenes.Add<Logic_Character_Status>(wolf, "Owner", Scenes.Add<Wolf>(wolf), "m_HP", hp);
		});
		UnityHost.LoadFirstScene("Battle");
		return status;
	}

	[Fact]
	public void AHitThatMustNotKillStopsAtOneHPAndADryRunOnlyReportsTheDamage()
	{
		var status = Wolf(30);

		// A dry run reports the whole 40 though the wolf has only 30 HP and DONT_DIE is set, and
		// it leaves HP untouched; the real hit after it deals 30 - 1 = 29 and stops at 1 HP.
		Assert.Equal(40, status.DirectDamage(40, DAMAGE_FLAGS.DRY_RUN | DAMAGE_FLAGS.DONT_DIE));
		Assert.Equal(30, status.HP);

		// Without a damage number, whose effects are the battle's.
		Assert.Equal(29, status.DirectDamage(40, DAMAGE_FLAGS.DONT_DIE | DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
		Assert.Equal(1, status.HP);
		// At 1 HP a hit that must not kill has nothing left to take, so it deals 0.
		Assert.Equal(0, status.DirectDamage(40, DAMAGE_FLAGS.DONT_DIE | DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
		Assert.False(status.IsDie);
	}

	[Fact]
	public void ASeededHitSpreadsTheSameWayForTheSameSeedWithinSixPercentAndAnUnseededOneNot()
	{
		var status = Wolf(100);
		// A million HP keeps forty hits of at most 1060 each (42400 in all) far from death.
		Scenes.Set(status, "m_MaxHP", 1000000, "m_HP", 1000000);

		// Seeds run from 1 to 40, so hits[6] is the hit of seed 7, which is checked again below.
		var hits = Enumerable.Range(1, 40).Select(seed => status.DirectDamage(1000, seed, DAMAGE_FLAGS.DONT_SHOW_DAMAGE)).ToArray();

		// 940 to 1060 is 1000 plus or minus 6%.
		Assert.All(hits, damage => Assert.InRange(damage, 940, 1060));
		// More than 10 different results in 40 hits shows that the seed really changes the spread.
		Assert.True(hits.Distinct().Count() > 10);
		Assert.Equal(hits[6], status.DirectDamage(1000, 7, DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
		// Without a seed the hit deals exactly the 1000 asked for.
		Assert.Equal(1000, status.DirectDamage(1000, DAMAGE_FLAGS.DONT_SHOW_DAMAGE));
	}

	[Fact]
	public void TheBattleRecordsKeepTheHighestHitOnAMonsterAndTheLongestComboButSumTheDamageToPlayers()
	{
		var status = Wolf(100);
		// 1000 HP: the four hits below take 170 and leave 830, and the 900 hit with DONT_DIE then
		// stops at 1 HP.
		Scenes.Set(status, "m_MaxHP", 1000, "m_HP", 1000);
		var records = BattleManager.I.achievementParams;
		// The combo counter sits on the wolf's own object, so its counts reach the same records.
		var combo = Scenes.Add<ComboCounter>(status.gameObject);

		status.DirectDamage(30, DAMAGE_FLAGS.DONT_SHOW_DAMAGE);
		status.DirectDamage(20, DAMAGE_FLAGS.DONT_SHOW_DAMAGE);
		// The 30 and 20 before this line are summed into UserDamage (50). Once the owner is an
		// ENEMY, the 80 and 40 hits keep only the highest, 80, in MaxDamage.
		Scenes.Set(status.Owner, "m_PlayerType", PLAYER_TYPE.ENEMY);
		status.DirectDamage(80, DAMAGE_FLAGS.DONT_SHOW_DAMAGE);
		status.DirectDamage(40, DAMAGE_FLAGS.DONT_SHOW_DAMAGE);
		Assert.Equal(50, records.UserDamage);
		Assert.Equal(80, records.MaxDamage);
		// A hit that must not kill is recorded at its full size.
		status.DirectDamage(900, DAMAGE_FLAGS.DONT_SHOW_DAMAGE | DAMAGE_FLAGS.DONT_DIE);
		Assert.Equal(1, status.HP);
		Assert.Equal(900, records.MaxDamage);

		// The test expects clearing after a 3-combo with two links to keep 3 as MaxComboNum, move
		// the 2 links into MaxComboLinkNum and reset the current links to 0. The next 1-combo must
		// not lower those maximums.
		combo.AddComboCount(3);
		records.CurrentComboLinkNum++;
		records.CurrentComboLinkNum++;
		combo.ClearComboCount();
		combo.AddComboCount(1);
		Assert.Equal(3, records.MaxComboNum);
		Assert.Equal(0, records.CurrentComboLinkNum);
		Assert.Equal(2, records.MaxComboLinkNum);
	}

	[Fact]
	public void ABuffIconShowsTheUpPictureForAGainOrNoChangeAndTheDownPictureForALoss()
	{
		UnityHost.Reset();
		// Each texture is named after the last part of its path, so the assertions can tell from
		// its name which picture was chosen.
		foreach (var icon in new[] { "ATK_UP", "ATK_DOWN", "SPD_UP", "SPD_DOWN" }) {
			string name = "statusicon_" + icon;
			UnityHost.RegisterAsset("Textures/BuffIcons/" + name, () => new Texture2D(1, 1) { name = name });
		}
		Scenes.Asset("Prefabs/Battle/UI/BuffIcon", () => {
			var g = Scenes.Obj("BuffIcon");
			var picture = Scenes.Obj("Icon", g);
			Scenes.Add<MeshRenderer>(picture);
			// The picture child has the only MeshRenderer, so GetComponentInChildren<Renderer> in
			// the assertions finds it.
			Scenes.Add<BuffIcon>(g, "_icon", picture, "_text", Scenes.Add<TextMesh>(Scenes.Obj("Text", g)));
			return g;
		});
		var ui = new GameObject("BuffUI").AddComponent<BuffUI>();

		// -5 gives ATK_DOWN with the text "-5%". 0 gives SPD_UP with "+0", so no change counts as
		// a gain.
		ui.AddIcon(BUFF_TYPE.ATTACK, -5f);
		ui.AddIcon(BUFF_TYPE.SPEED, 0f);

		Assert.Equal("statusicon_ATK_DOWN", ui.Icons[0].GetComponentInChildren<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal("-5%", ui.Icons[0].TextMesh.text);
		Assert.Equal("statusicon_SPD_UP", ui.Icons[1].GetComponentInChildren<Renderer>().sharedMaterial.mainTexture.name);
		Assert.Equal("+0", ui.Icons[1].TextMesh.text);
	}
}
