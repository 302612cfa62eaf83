/// <summary>
/// Pairs each BGM clip with a fall-back clip and a built-in flag, and lists every pairing in the
/// static TABLE. The first four TABLE entries map built-in clips to themselves. Each _DL entry
/// names a downloadable clip with a built-in fall-back; for example, BGM_Result_DL falls back to
/// BGM_Boss. GetBGMByBoss picks the downloadable boss track for a character type.
/// </summary>
public class BGMClipPair
{
	public BGMClips main;
	public BGMClips fall_back;
	public bool is_builtin;
	public int version;

	public BGMClipPair(BGMClips _main, BGMClips _fallback, bool builtin)
	{
		main = _main;
		fall_back = _fallback;
		is_builtin = builtin;
		// No constructor argument sets version, so every TABLE entry starts at 1.
		version = 1;
	}

	/// <summary>
	/// BGMLoaderの挙動決定マップ
	/// </summary>
	/// <remarks>
	/// RAIDサーバに存在しないBGMがCheckListにあるとBGMLoaderがダウンロードを開始してしまうため
	/// 一度クリアされるまで切り替えを開始しないようにする
	/// -> falsiにすることでClearされるまで切り替わらない
	///    先述のように、RaidサーバーにあるかどうかはBGMLoaderでチェックされる
	/// 
	/// ダウンロードcheckに引っかかるかどうかは、tureにすることで、download管理対象にしている
	/// version番号はRaidのBGMclipのversionと等しくする<- ここで数を変えるとダウンロードしに行く
	/// is_builtinはBGMLoader内で廃止
	/// </remarks>
	public static BGMClipPair[] TABLE = new BGMClipPair[]
	{
		// バイナリにデフォルトで積まれてる定数
		new BGMClipPair(BGMClips.BGM_Battle    , BGMClips.BGM_Battle    , true), 
		new BGMClipPair(BGMClips.BGM_MainTitle , BGMClips.BGM_MainTitle , true),
		new BGMClipPair(BGMClips.BGM_Menu      , BGMClips.BGM_Menu      , true),
		new BGMClipPair(BGMClips.BGM_Boss		   , BGMClips.BGM_Boss	    , true),
		// asset bundleから再生する定数
		new BGMClipPair(BGMClips.BGM_Battle_DL     , BGMClips.BGM_Battle , false),
		new BGMClipPair(BGMClips.BGM_Result_DL     , BGMClips.BGM_Boss   , false),
		new BGMClipPair(BGMClips.BGM_MainTitle_DL  , BGMClips.BGM_MainTitle , false),
		new BGMClipPair(BGMClips.BGM_Menu_DL       , BGMClips.BGM_Menu , false),
		new BGMClipPair(BGMClips.BGM_Gacha_DL      , BGMClips.BGM_Menu    , false),
		new BGMClipPair(BGMClips.BGM_Quest_DL      , BGMClips.BGM_Menu    ,  false),
		new BGMClipPair(BGMClips.BGM_Boss_DL       , BGMClips.BGM_Boss , false),
		new BGMClipPair(BGMClips.BGM_Dragon_DL     , BGMClips.BGM_Boss , false),
		new BGMClipPair(BGMClips.BGM_Frog_DL       , BGMClips.BGM_Boss , false),
		new BGMClipPair(BGMClips.BGM_Mushroom_DL   , BGMClips.BGM_Boss , false),
		new BGMClipPair(BGMClips.BGM_Golem_DL      , BGMClips.BGM_Boss , false),
		new BGMClipPair(BGMClips.BGM_Skill_DL      , BGMClips.BGM_Battle , false),
		new BGMClipPair(BGMClips.BGM_Evolve_DL     , BGMClips.BGM_Menu , false),
		new BGMClipPair(BGMClips.BGM_GachaOp_DL    , BGMClips.BGM_Menu , false),
		new BGMClipPair(BGMClips.BGM_DualSkill_DL  , BGMClips.BGM_Battle , false),
	};

	public static BGMClips GetBGMByBoss(CHARA_TYPE char_type)
	{
		// ERROR is only a placeholder: every branch, default included, overwrites res, so this
		// method never returns ERROR.
		BGMClips res = BGMClips.ERROR;
		switch (char_type)
		{
			// DRAGON yields BGM_Dragon_DL, which TABLE backs with BGM_Boss; FROG, MUSHROOM and
			// GOLEM follow the same pattern with their own tracks.
			case CHARA_TYPE.DRAGON:
				res = BGMClips.BGM_Dragon_DL;
				break;

			case CHARA_TYPE.FROG:
				res = BGMClips.BGM_Frog_DL;
				break;

			case CHARA_TYPE.MUSHROOM:
				res = BGMClips.BGM_Mushroom_DL;
				break;

			case CHARA_TYPE.GOLEM:
				res = BGMClips.BGM_Golem_DL;
				break;

			// Any other character type, boss or not, gets the generic BGM_Boss_DL.
			default:
				res = BGMClips.BGM_Boss_DL;
				break;
		}
		return res;
	}
}
