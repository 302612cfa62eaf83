/*
 * Login response gathering user data, owned characters, equipment and items, tips, login bonus,
 * latest tutorial flag, assets to download, synergy rates, achievements, settings and face id. It
 * also carries asset bundle force-clear instructions: a clear-all flag plus directory and file
 * path lists. Three read-only properties expose those short-named fields under longer names, and
 * they only read the stored values.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LoginModel : BaseModel<LoginModel>
{
    public MyModel my;
    public MyExtModel myext;
	public List<CharaModel> charas;
	public List<EquipmentModel> equipments;
	public List<ItemModel> items;
	public int parameterIndexVersion;
    public List<TipsModel> tips;
    public LoginBonusModel loginBonus;
    public bool recommendUpdate;
    public int tutorialFlag;	// 最新のチュートリアルフラグ
    public List<AssetBundleModel> downloadAssetList;
    public List<int> synergyRate;
    public List<AchievementModel> achievements;
    public SettingModel setting;

    // アセットバンドル強制クリア
    public bool abfcall;                        // 全消去フラグ
    public List<string> abfcDPaths; // 削除ディレクトリリスト
    public List<string> abfcFPaths;   // 削除ファイルリスト

	// 顔ID
	public int faceId;


    /// <summary>
    /// Returns abfcall unchanged; this class offers no setter.
    /// </summary>
    public bool AssetBundleForceClearAll
    {
        get
        {
            return this.abfcall;
        }
    }

    /// <summary>
    /// Returns the list reference itself, so a caller editing it edits this model's data.
    /// </summary>
    public List<string> AssetBundleForceClearDirectoryPaths
    {
        get
        {
            return this.abfcDPaths;
        }
    }

    /// <summary>
    /// Same pass-through for the file path list.
    /// </summary>
    public List<string> AssetBundleForceClearFilePaths
    {
        get
        {
            return this.abfcFPaths;
        }
    }
}

[Serializable]
public class TipsModel
{
    public string menu;
    public string text;
}

/// <summary>
/// Tip list wrapper; the parameterless constructor leaves list null and the other stores the given
/// list as is.
/// </summary>
[Serializable]
public class TipsListModel : BaseModel<TipsListModel>
{
    public List<TipsModel> list;
    public TipsListModel()
    {
        list = null;
    }
    public TipsListModel(List<TipsModel> _list)
    {
        list = _list;
    }
}
