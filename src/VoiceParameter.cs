/*
 * ScriptableObject whose string fields name voice clips inside per-character asset bundles, which
 * are named by the constants here. GetClip finds a clip in a bundle already held by
 * ResourceManager and caches it in Sounds.ClipDict.
 */
using UnityEngine;

/// <summary>
/// 各キャラクターのサウンド管理
/// 普通のSEやBGM は引き続きSoundParameterを使用するけど
/// ボイスはここに一箇所に管理します！
/// </summary>
public class VoiceParameter : ScriptableObject  
{

    /// <summary>
    /// ボイスのAssetBundleを指定する文字列定数群
    /// Playerへの登録時に遍歴シテボイスリソースの群路を取得する際に、以下で指定しているバンドル名で、
    /// </summary>
    public const string m1_asset_bundle_path = "voice_m1";
    public const string m2_asset_bundle_path = "voice_m2";
    public const string m3_asset_bundle_path = "voice_m3";
    public const string f1_asset_bundle_path = "voice_f1";
    public const string f2_asset_bundle_path = "voice_f2";
    public const string f3_asset_bundle_path = "voice_f3";

    #region プレイヤーボイスパス
    //プレイヤーボイス
    public string
        attack1,                //通常攻撃1
        attack2,                //通常攻撃2
        combo1,                 //コンボ攻撃1
        combo2,                 //コンボ攻撃2（二発目回し中） 天罰受け2につかう
        combo3,                 //コンボ攻撃3（三発目回し中）
        combo4,                 //コンボ攻撃4 これは使わない
        combo5,                 //コンボ攻撃5 これは使わない
        attack_special, 	    // スロー攻撃
        start_skill,            // チェイン開始
        start_dual_skill,       // 同時発動チェイン開始
        damage,                 // 被ダメージ
        dead,                   // 死ぬとき
        battle_start,           // 戦闘開始
        slingshot1,             // 回避1
        slingshot2,             // 回避2
        slingshot3,             // 回避3
        slingshot4,             // 回避4
        slingshot5,             // 回避5
        change,                 // ボタンのタップボイス
        victory,                // 勝利
        decide,                 // ボタンのタップボイス　そのうち統一できるかも
        decide2,                // ボタンのタップボイス　そのうち統一できるかも
        thanks,                 // 購入制限から解除されたとき
        yes;                    // ボタンのタップボイス　そのうち統一できるかも

    #endregion

    /// <summary>
    /// ボイス音声データの群路を取得しAudioClipをもらい、Playerに登録する。asset_bundle_pathはLoader読み込み時に指定している名前で、
    /// </summary>
    /// <param name="asset_bundle_path"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public static AudioClip GetClip(string asset_bundle_path, string path)
    {
        //Resourceから読んだときをリプレースしたら修正が必要
        if (string.IsNullOrEmpty(path))
        {
            // Null or empty paths return null before any lookup or caching.
            return null;
        }

        // The bundle name and clip path are joined with no separator, so voice_m1 and attack1 give
        // voice_m1attack1.
        string dict_path = asset_bundle_path + path;
        if (Sounds.ClipDict.ContainsKey(dict_path))
        {
            return Sounds.ClipDict[dict_path];
        }

        // 音声データリソースを群路からロード
        ResourceHolder holder = Singleton<ResourceManager>.I.GetResource(asset_bundle_path);
        // Errors return null without caching, so the next call tries the bundle again.
        if (holder == null)
        {
            Debug.LogError("Voice AssetBundle is not found : " + asset_bundle_path);
            return null;
        }
        if (!holder.Contains(path))
        {
            Debug.LogError(asset_bundle_path + " dose not contain : " + path);
            return null;
        }
        // Reached only when the key is absent from the cache, so the Add below cannot hit a
        // duplicate; an asset that is not an AudioClip is cached as null.
        AudioClip clip = holder.Load(path) as AudioClip;
        // 連続的なローディングを防ぐためにキャッシュしておく
        Sounds.ClipDict.Add(dict_path, clip);

        return clip;
    }
}
