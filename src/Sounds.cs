/*
 * Plays background music on one AudioSource and short sounds on a pool of cloned AudioSources, and
 * keeps the SE and BGM switches in PlayerPrefs. Initialize reads the switches and fills the UI
 * track list, Start builds the pool and loads the parameter assets, and LateUpdate resets the
 * per-frame play counts that PlaySE checks. Tracks marked built-in in BGMClipPair.TABLE load from
 * Resources under BGM/. Other tracks come from ResourceManager once PrepareBGM has requested them,
 * and the table supplies a fallback when no clip is found. The static ClipDict caches clips by
 * path and is shared with UISEParameter and VoiceParameter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Sounds : Singleton<Sounds>
{
    // effect playing maximum instances
    private const int SAME_FRAME_PLAYABLE_SAME_SE_NUM = 3;

    // BGMのプレイヤー
    public AudioSource m_BGMPlayer;
    /// <summary>
    /// Clip last handed to m_BGMPlayer by PlayBGM; it is unloaded with Resources.UnloadAsset when
    /// PlayBGM replaces it.
    /// </summary>
    public AudioClip m_BGMClip;

    // Playerのプレファブ
    public AudioSource m_SEPlayer;
    List<AudioSource> m_SEPlayerList;

    // loop SE player
    public AudioSource m_LoopSEPlayer;

    // バイブ再生インターバル
    public float m_VibeTime;

    // パラメーターを保存しておく変数
    SEParameter m_SEParameter;             // SE用
    UISEParameter m_UISEParameter;         // UI用
    VoiceParameter m_VoiceParameter;       // Voice用

    // effectg 再生マネジメント
    Dictionary<string, int> m_SEPlayNum = new Dictionary<string, int>();

    private static Dictionary<string, AudioClip> m_ClipDict = null;


    /// <summary>
    /// Holders of asset-bundle BGM keyed by the BGMClips name, used by PrepareBGM to skip tracks
    /// already requested.
    /// </summary>
    private Dictionary<string, ResourceHolder> prepared_bgm = new Dictionary<string, ResourceHolder>();

    /// <summary>
    /// SE設定Key
    /// </summary>
    public static string SETTING_SE { get { return UserSettings.SETTINGS_PREFIX + UserSettings.SETTING_KEY.SE.ToString(); } }

    /// <summary>
    /// BGM設定Key
    /// </summary>
    public static string SETTING_BGM { get { return UserSettings.SETTINGS_PREFIX + UserSettings.SETTING_KEY.BGM.ToString(); } }

    /// <summary>
    /// SE/BGMの有効無効管理
    /// </summary>
    public bool m_IsSEEnabled = true;
    /// <summary>
    /// Writing these public fields directly skips both SaveTo and the stop or resume done by the
    /// BGMEnabled setter.
    /// </summary>
    public bool m_IsBGMEnabled = true;

    /// <summary>
    /// 管理するSEプレイヤーの数
    /// </summary>
    [SerializeField]
    int m_SEChannelCount = 8;

    /// <summary>
    /// 再生中のBGMのEnum
    /// </summary>
    BGMClips m_CurrentBGMId = BGMClips.ERROR;

    /// <summary>
    /// UI用BGM
    /// </summary>
    List<BGMClips> m_UIBGMList = new List<BGMClips>();

    /// <summary>
    /// SEのパラメータ
    /// </summary>
    public SEParameter SEParameter { get { return m_SEParameter; } }

    /// <summary>
    /// UIのSEパラメータ
    /// </summary>
    public UISEParameter UISEParameter { get { return m_UISEParameter; } }

    /// <summary>
    /// ボイスのパラメータ
    /// </summary>
    public VoiceParameter VoiceParameter { get { return m_VoiceParameter; } }

    #region 初期化系

    /// <summary>
    /// Clearing the static ClipDict drops every cached clip, including those stored by
    /// UISEParameter and VoiceParameter.
    /// </summary>
    protected override void Initialize()
    {
        //保存されている情報から、有効無効の状態を取得
        LoadFrom();
        //UI用のBGMをリストに入れておく
        m_UIBGMList.Add(BGMClips.BGM_Battle_DL);
        m_UIBGMList.Add(BGMClips.BGM_MainTitle_DL);
        m_UIBGMList.Add(BGMClips.BGM_Menu_DL);
        m_UIBGMList.Add(BGMClips.BGM_Gacha_DL);
        m_UIBGMList.Add(BGMClips.BGM_Quest_DL);
        m_UIBGMList.Add(BGMClips.BGM_Evolve_DL);
        if (SEParameter != null) SEParameter.Init();
        ClipDict.Clear();
    }

    /// <summary>
    /// 再生機の初期化
    /// </summary>
    void Start()
    {
        // The pool is built only when empty. Instantiate names a clone after its template with
        // (Clone) appended, and the two-digit count is added to that, so a template named SE with
        // eight channels gives SE(Clone)00 to SE(Clone)07.
        if (m_SEPlayerList == null || m_SEPlayerList.Count <= 0)
        {

            m_SEPlayerList = new List<AudioSource>();
            for (int i = 0; i < m_SEChannelCount; i++)
            {
                AudioSource a = Instantiate(m_SEPlayer) as AudioSource;
                if (a != null)
                {
                    a.name = a.name + m_SEPlayerList.Count.ToString("D2");
                    a.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
                    a.pitch = 1f;
                    a.transform.parent = transform;
                    m_SEPlayerList.Add(a);
                }
            }
        }

        // パラメータ読み込み
        m_SEParameter = Resources.Load("SE/SEParameter", typeof(SEParameter)) as SEParameter;
        m_UISEParameter = Resources.Load("SE/UISEParameter", typeof(UISEParameter)) as UISEParameter;
        m_VoiceParameter = Resources.Load("SE/VoiceParameter", typeof(VoiceParameter)) as VoiceParameter;
        Debug.Log("loaded: " + (m_SEParameter != null));
    }

    /// <summary>
    /// 毎フレーム、SE再生タイミング管理用変数を初期化
    /// </summary>
    void LateUpdate()
    {
        // Resetting here makes the PlaySE cap apply per frame rather than per session.
        m_SEPlayNum.Clear();
    }

    #endregion 初期化系

    /// <summary>
    /// SE/BGMの処理をSaveData(UserSettings)から行う。
    /// SettingWindowは廃止
    /// </summary>
    public bool SEEnabled
    {
        get
        {
            return this.m_IsSEEnabled;
        }
        set
        {
            this.m_IsSEEnabled = value;
            SaveTo();
        }
    }

    public bool BGMEnabled
    {
        get
        {
            return this.m_IsBGMEnabled;
        }
        set
        {
            this.m_IsBGMEnabled = value;
            if ( value == false )
            {
                StopBGM();
            }
            else
            {
                ResumeBGM();
            }
            SaveTo();
        }
    }


    /// <summary>
    /// 設定の保存
    /// </summary>
    public void SaveTo()
    {
        //設定内容を保存
        PlayerPrefs.SetInt(SETTING_SE, m_IsSEEnabled ? 1 : 0);
        PlayerPrefs.SetInt(SETTING_BGM, m_IsBGMEnabled ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 設定の保存を読み込んで反映
    /// </summary>
    public void LoadFrom()
    {
        // A missing key reads as 1, so both switches start enabled; any stored value other than 1
        // counts as disabled.
        this.m_IsSEEnabled = PlayerPrefs.GetInt(SETTING_SE, 1) == 1 ? true : false;
        this.m_IsBGMEnabled = PlayerPrefs.GetInt(SETTING_BGM, 1) == 1 ? true : false;
    }

    //--------効果音再生関連操作---------

    /// <summary>
    /// 振動開始
    /// </summary>
    public void Vibe()
    {
        // At most one vibration per 0.3 seconds: calls at 1.0, 1.2 and 1.4 seconds vibrate at 1.0
        // and 1.4 only, since 1.2 minus 1.0 is not above 0.3.
        if (Time.time - m_VibeTime > 0.3f)
        {
            Handheld.Vibrate();
            m_VibeTime = Time.time;
        }
    }
           
    /// <summary>
    /// UI用BGMのロード
    /// </summary>
    public void PrepareUIBGM()
    {
        PrepareBGM(m_UIBGMList, null);
    }

    /// <summary>
    /// UI用BGMのアンロード
    /// </summary>
    public void UnloadUIBGM()
    {
        foreach ( BGMClips clip in m_UIBGMList )
        {
            UnLoadBGM( clip );
        }
    }

    /// <summary>
    /// BGMのロード
    /// </summary>
    /// <param name="clipIndex"></param>
    /// <param name="oncomplete"></param>
    public void PrepareBGM(List<BGMClips> clipIndex, System.Action oncomplete = null)
    {
        // Requests only tracks that are not built-in, are not already in prepared_bgm and exist
        // for ResourceManager, then records the returned holders. oncomplete runs either at once,
        // when nothing needs loading, or from the load callback.
        List<LoadCommand> commands = new List<LoadCommand>();

        // 引数のBGMインデックスから
        // 未ロードのBGMのみをロードリストに登録
        foreach ( BGMClips clipId in clipIndex )
        {
            BGMClips clip = clipId;
            // TABLE is indexed by the enum's integer value, so every BGMClips value needs a row at
            // that position.
            var inf = BGMClipPair.TABLE[(int)clip];
            if ( !inf.is_builtin )      //resourceフォルダ内のBGMは無理やりassetbundle化してあるのでスキップする
            {
                if ( prepared_bgm.Where( bgm => bgm.Key == clip.ToString() ).Count() > 0 )
				{
                    continue;
				}

                if ( Singleton<ResourceManager>.I.CheckFileExists( clip.ToString() ) )
                {
                    // A version saved in PlayerPrefs under the track name overrides the table
                    // version.
                    int version = inf.version;
                    if ( PlayerPrefs.HasKey( clip.ToString() ) )
                    {
                        version = PlayerPrefs.GetInt( clip.ToString() );
                    }
                    commands.Add( new LoadCommand( clip.ToString(), version ) );
                }
            }
        }

        if ( commands.Count == 0 )
        {
            if ( oncomplete != null )
            {
                oncomplete();
            }
            return;
        }

        Singleton<ResourceManager>.I.Load(commands
        , holders =>
        {
            foreach ( var holder in holders )
            {
                // The ContainsKey guard keeps Add from throwing when a holder with the same key is
                // already recorded.
                if ( !prepared_bgm.ContainsKey( holder.Key ) )
                {
                    prepared_bgm.Add( holder.Key, holder.Value );
                }
            }
            if ( oncomplete != null )
            {
                oncomplete();
            }
        }
        );
    }

    /// <summary>
    /// BGMのアンロード
    /// </summary>
    /// <param name="clipindex"></param>
    public void UnLoadBGM(BGMClips clipindex)
    {
        // Built-in tracks are never recorded, so there is nothing to remove. Removing the entry
        // only drops this reference and lets PrepareBGM request the track again.
        if ( BGMClipPair.TABLE[(int)clipindex].is_builtin )
        {
            return;
        }

        string key = clipindex.ToString();

        if ( prepared_bgm.ContainsKey( key ) )
        {
            prepared_bgm.Remove( key );
        }
    }

    /// <summary>
    /// BGMの再生
    /// </summary>
    /// <param name="clipIndex"></param>
    public void PlayBGM(BGMClips clipIndex)
    {
        // A running FadeOut would call StopBGM on completion and silence the new track, so it is
        // stopped by name first.
        iTween.StopByName(m_BGMPlayer.gameObject, "FadeOut");
        // Asking for the track already playing restores its volume and does not restart it.
        if ( m_CurrentBGMId == clipIndex )
        {
            m_BGMPlayer.audio.volume = m_IsBGMEnabled ? 1f : 0f;
            return;
        }

        // 音量初期化
        if ( !m_IsBGMEnabled )
        {
            m_BGMPlayer.audio.volume = 0f;
        }
        else
        {
            m_BGMPlayer.audio.volume = 1f;
        }

        AudioClip clip = null;
        if ( BGMClipPair.TABLE[(int)clipIndex].is_builtin )
        {
            clip = Resources.Load( "BGM/" + clipIndex.ToString() ) as AudioClip;
        }
        else
        {
            // Looks the track up in ResourceManager directly rather than in prepared_bgm, so
            // prepared_bgm does not decide whether a clip is found.
            ResourceHolder holder = Singleton<ResourceManager>.I.GetResource( clipIndex.ToString() );
            if ( holder != null && holder.Resource != null )
            {
                clip = holder.Resource as AudioClip;
            }
        }

        // 取得できなかった場合は代替のBGMを使う
        if ( clip == null )
        {
            // The fallback id replaces the requested one. If the fallback is already playing, the
            // current track keeps going at the volume set above. The fallback is always loaded
            // from Resources under BGM/.
            clipIndex = BGMClipPair.TABLE[(int)clipIndex].fall_back;
            if ( m_CurrentBGMId == clipIndex )
            {
                return;
            }
            // Loads the fallback id itself, which m_CurrentBGMId is then set to.
            clip = Resources.Load( "BGM/" + clipIndex.ToString() ) as AudioClip;
        }

        m_BGMPlayer.Stop();
        if ( m_BGMClip != null )
        {
            Resources.UnloadAsset( m_BGMClip );
            m_BGMClip = null;
        }
        m_CurrentBGMId = clipIndex;
        m_BGMClip = clip;
        m_BGMPlayer.clip = m_BGMClip;
        m_BGMPlayer.Play();
    }

    /// <summary>
    /// BGMのフェードイン
    /// </summary>
    /// <param name="clipIndex"></param>
    /// <param name="duration"></param>
    public void FadeInBGM(BGMClips clipIndex, float duration)
    {
        // Stops every tween on the player object, including a fade-out, then plays. Because
        // PlayBGM returns early for the track already playing, asking for that track fades it in
        // from silence without restarting it. When music is disabled, the volume simply stays at
        // 0.
        iTween.Stop(m_BGMPlayer.gameObject);
        PlayBGM(clipIndex);

        // 音量初期化
        m_BGMPlayer.audio.volume = 0f;
        if( BGMEnabled )
        {
            iTween.ValueTo(m_BGMPlayer.gameObject, iTween.Hash(
                "name", "FadeIn"
                , "from", 0f
                , "to", 1f
                , "time", duration
                , "onupdate", (System.Action<float>)((val) =>
                {
                    m_BGMPlayer.audio.volume = val;
                })
                , "oncomplete", (System.Action<float>)((val) =>
                {
                })
            ));
        }

    }


    /// <summary>
    /// BGMの再生停止処理
    /// </summary>
    public void StopBGM()
    {
        // Only the tracked id and the clip field are cleared; m_BGMPlayer keeps its clip, so
        // ResumeBGM later replays that clip from its beginning.
        m_BGMPlayer.Stop();
        m_BGMClip = null;
        m_CurrentBGMId = BGMClips.ERROR;
    }



    /// <summary>
    /// BGMを指定の秒数でフェードアウトさせます
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="oncomplete"></param>
    /// <param name="stop_bgm"></param>
    public void FadeOutBGM(float duration, System.Action oncomplete = null, bool stop_bgm = true )
    {
        // Fades from the current volume, whatever it is, down to 0. The tween is named FadeOut so
        // PlayBGM can cancel it. On completion the track is stopped only when stop_bgm is true,
        // and oncomplete runs either way.
        iTween.Stop(m_BGMPlayer.gameObject);
        iTween.ValueTo(m_BGMPlayer.gameObject, iTween.Hash(
            "name", "FadeOut"
            , "from", m_BGMPlayer.audio.volume
            , "to", 0f
            , "time", duration
            , "onupdate", (System.Action<float>)((val) =>
            {
                m_BGMPlayer.audio.volume = val;
            })
            , "oncomplete", (System.Action<float>)((val) =>
            {
                if ( stop_bgm )
                {
                    StopBGM();
                }
                if ( oncomplete != null )
                {
                    oncomplete();
                }
            })
        ));
    }

    /// <summary>
    /// BGMの尺を返す
    /// </summary>
    /// <returns></returns>
    public float GetCurrentBgmLength()
    {
        if ( m_BGMPlayer != null )
        {
            // Length in seconds of the clip on the BGM source; 0 only when there is no source.
            return m_BGMPlayer.audio.clip.length;
        }
        return 0f;
    }

    /// <summary>
    /// 効果音の再生
    /// </summary>
    /// <param name="clip"></param>
    public void PlaySE(AudioClip clip, float volume = 1f, float pitch = 1f)
    {
		if ( clip == null )
		{
			return;
		}
        if (!m_IsSEEnabled)
        {
            return;
        }

        //既に同激かフレーム再生予定のSEの再生制限処理
        if (m_SEPlayNum.ContainsKey(clip.name))
        {
            // The count is checked before it is raised: the first play stores 1, the next three
            // raise it to 2, 3 and 4 and play, and the fifth sees 3 < 4 and returns. That allows
            // four plays per clip name per frame.
            if (SAME_FRAME_PLAYABLE_SAME_SE_NUM < m_SEPlayNum[clip.name])
            {
                return;
            }

            m_SEPlayNum[clip.name]++;
        }
        else
        {
            m_SEPlayNum.Add(clip.name, 1);
        }

        // Uses the first idle source in pool order; when all are busy the sound is dropped, though
        // it was already counted above.
        foreach (AudioSource source in m_SEPlayerList)
        {
            if (source.isPlaying)
            {
                continue;
            }
            source.audio.clip = (AudioClip)clip;
            source.volume = volume;
            source.pitch = pitch;
            source.audio.Play();
            break;
        }
    }


    /// <summary>
    /// Clipが再生中か
    /// </summary>
    /// <param name="clip"></param>
    /// <returns>true 再生中 false 止まっている</returns>
    public bool isPlaying(AudioClip clip)
    {
        // Only the first pooled source holding this clip decides; a source keeps its clip after it
        // finishes, so a finished one answers false.
        foreach (AudioSource source in m_SEPlayerList)
        {
            if (source.audio.clip == clip)
            {
                return source.isPlaying;
            }
        }

        return false;
    }

    /// <summary>
    /// Clipの再生時間を取得
    /// </summary>
    /// <param name="clip"></param>
    /// <returns>float 再生時間</returns>
    public float GetTime(AudioClip clip)
    {
        // Playback position in seconds on the first pooled source holding the clip, or 0 when none
        // does.
        foreach (AudioSource source in m_SEPlayerList)
        {
            if (source.audio.clip == clip)
            {
                return source.audio.time;
            }
        }

        return 0f;
    }

    public void PlayBattleSE(string path)
    {
        PlaySE(SEParameter.GetClip(path));
    }

    /// <summary>
    /// ボイスの再生
    /// </summary>
    /// <param name="assetbundle_path"></param>
    /// <param name="path"></param>
    public void PlayVoice(string assetbundle_path, string path)
    {
        // Voices go through PlaySE, so they share the SE switch, the pool and the per-frame cap.
        PlaySE(VoiceParameter.GetClip(assetbundle_path, path));
    }

    /// <summary>
    /// UI用SEの再生
    /// </summary>
    /// <param name="path"></param>
    public void PlayUISE(string path, float volume = 1f, float pitch = 1f)
    {
        PlaySE(UISEParameter.GetClip(path), volume, pitch);
    }

    /// <summary>
    /// ループ無しの効果音を止める
    /// </summary>
    public void StopAllSEs()
    {
        // Stops the template source and every pooled source; the loop player is left alone.
        m_SEPlayer.audio.Stop();
        m_SEPlayerList.ForEach(source => source.audio.Stop());
    }

    /// <summary>
    /// ループ効果音を止める
    /// </summary>
    public void StopLoopSE()
    {
        m_LoopSEPlayer.Stop();
    }

    /// <summary>
    /// ネイティブ → BootStrapManager → ここ
    /// bgm再生を止める。増幅の再生など、アプリ側で追加の制御を入れたい場合にここにコードを入れる
    /// </summary>
    public void PauseBgmFromNative( string mode )
    {
        // Null or empty input is ignored; the exact string false stops the music, and any other
        // value, such as true, resumes it.
        if ( mode == null || mode == string.Empty )
        {
            return;
        }

        if ( mode.Equals( "false" ) )
        {
            StopBGM();
        }
        else
        {
            ResumeBGM();
        }
    }

    private void ResumeBGM()
    {
        float volume = m_IsBGMEnabled == true ? 1 : 0;
        // Skips the restart when the source is already playing at the target volume, which is 1
        // when music is enabled and 0 otherwise; when music is disabled the track still plays,
        // muted.
        if ( m_BGMPlayer.isPlaying == true && System.Math.Abs( m_BGMPlayer.volume - volume ) < float.Epsilon )
        {
            return;
        }

        m_BGMPlayer.volume = ( m_IsBGMEnabled == true ) ? 1 : 0;
        m_BGMPlayer.Play();
    }

    #region アクセッサ

    /// <summary>
    /// 再生中のBGMのEnum
    /// </summary>
    public BGMClips CurrentBGMId
    {
        get
        {
            return m_CurrentBGMId;
        }
    }

    public List<BGMClips> UIBGMList
    {
        get
        {
            return m_UIBGMList;
        }
    }

    public static Dictionary<string, AudioClip> ClipDict
    {
        get
        {
            // Created on first use; being static, it is shared by every caller and outlives any
            // one Sounds instance.
            if (m_ClipDict == null)
            {
                m_ClipDict = new Dictionary<string, AudioClip>();
            }
            return m_ClipDict;
        }
    }

    #endregion
    /// <summary>
    /// 効果音のClipを取得
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static AudioClip GetClip(string path)
    {
        // Failed loads are cached too: a path whose Resources.Load returned null is stored as
        // null, and later calls return that null from the cache without loading again.
        AudioClip clip = null;
        if (ClipDict.TryGetValue(path, out clip))
        {
            return clip;
        }

        clip = Resources.Load(path) as AudioClip;
        ClipDict.Add(path, clip);

        return clip;
    }
}
