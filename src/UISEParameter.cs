/*
 * ScriptableObject whose public string fields hold UI sound paths. The static GetClip resolves a
 * path under the SE resource folder through the shared Sounds cache, and GetSEPath reads one of
 * the fields by its name.
 */
using UnityEngine;
using System.Reflection;

public class UISEParameter : ScriptableObject
{
    public const string ROOT_PATH = "Assets/Brarovik/Resources/SE";
    /// <summary>
    /// Prefix joined to every path passed to GetClip, so callers give paths relative to this
    /// Resources folder.
    /// </summary>
    public const string RESOURCE_BASE_PATH = "SE";
	public string
		Error,                  // 不正解タップ
        Click,                  // 馬蹄タップ
        Ok,                     // 決定（白）
        Cancel,                 // 決定（黒）
        TitleStart,             // タイトルからの開始
        Flash,                  // 各アプリで画面のフラッシュ
        Gacha01,                //ガチャ開始SE
        Gacha02,                //ガチャ開始SE
        GouseiCollision,        //合成素材衝突
        GouseiMagicalPowder,    //合成魔法の粉SE
        GouseiGreatSuccess,     //大成功！！SE
        GouseiLevelUp,          //レベルアップ
        GouseiLevelMax,         //絶対能力値を超えた
        GouseiEvolve,           //限界突破
        GouseiEvolveEnd,        //限界突破演出終了後
        Gacha_Slime,            //ガチャPot上昇開始
        Gacha_Slime_runstart,   //ガチャPot移動開始
        Gacha_Door_Open,        //ガチャ扉開く時
        Gacha_Door_Close,       //ガチャ扉閉まる時
        Gacha_WhiteOut,         //ガチャ演出開始ま開始SE
        Gacha_GetLegend,        //ガチャ演出 Legend開始
        Gacha_GetSS,            //ガチャ演出 SS開始
        Gacha_GetA,             //ガチャ演出 A開始
        Recipe_Get,             //防具の新規作成取得
        Recipe_Comp,            //取得防具の作成完了
        Get_Reward,             //報酬演出開始
        SellItem,               //売却実行
        BalloonUnlock,          //風船解放
        DungeonOpen,            //ギルド地点解放
        EqiupOn,                //装備
        EqiupOff,               //装備解除
        GachaCarBreak,          //ガチャカー/演出カーの車輪ブレーキ
        GachaCarOpen,           //ガチャカー扉開く
        RewardNotice,           //報酬演出フェードインSE 金銀銅
        RewardGet,              //報酬演出回収SE
        LobbyMatching;          //ロビーマップイベント ここにはあるがSEでは鳴ってないSE

    // デバッグ用ボイス設定
    public string
        m1_try,                 //デバッグモード時のボイスチェック用ボタンボイス
        m2_try,
        m3_try,
        f1_try,
        f2_try,
        f3_try;
    public static AudioClip GetClip(string path)
    {
        string path_ = AssetPathUtils.CombinePaths(RESOURCE_BASE_PATH, path);
        AudioClip clip = Sounds.GetClip(path_);
        // Sounds.GetClip caches a failed load as null, so a miss is retried here and written with
        // the indexer, which replaces the existing key where Add would reject it.
        if (clip == null)
        {
            clip = Resources.Load(path_) as AudioClip;
            Sounds.ClipDict[path_] = clip;
        }

        return clip;
    }
    /// <summary>
    /// 確認用にフィールド名からパスを取得する
    /// </summary>
    /// <param name="field_name"></param>
    /// <returns></returns>
    public string GetSEPath(string field_name)
    {
        var type = this.GetType();
        // Only public instance fields match. An unknown name logs an error and returns an empty
        // string, and a field that is not a string yields null through the as cast.
        var field = type.GetField(field_name, BindingFlags.Instance|BindingFlags.Public|BindingFlags.GetField|BindingFlags.SetField);
        if (field != null)
        {
            return field.GetValue(this) as string;
        }

        Debug.LogError("Sound Key Not Found : " + field_name);

        return string.Empty;
    }
}
