/*
 * Pools effect instances by resource path. LoadEffect loads a prefab from Resources, requires an
 * EffectBase on it, creates its queue and fills it with inactive copies. CreateEffect loads on
 * demand, then reuses a queued instance or instantiates a new one, and DestroyEffect returns an
 * instance to the queue named by its Path. The prefab and queue dictionaries share keys, and the
 * unload methods drop both together with the queued copies. A language-specific EffectParameter
 * asset is loaded at initialization.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エフェクトの管理クラス
/// </summary>
public class EffectManager : Singleton<EffectManager> {
    
	// ディレクトリパス
	public const string DIRECTORY_PATH = "Effects/";

    // エフェクトパラメータ
    private EffectParameter m_effectParam;

	// プレハブのディクショナリ
	private Dictionary<string, GameObject> m_EffectPrefabs 
        = new Dictionary<string, GameObject>();
	// エフェクトのバッファ
	private Dictionary<string, Queue<EffectBase>> m_EffectBuffer 
        = new Dictionary<string, Queue<EffectBase>>();

    private static Logger _logger = Logging.GetLogger("root.effect-manager");

    /// <summary>
    /// 初期化処理
    /// </summary>
    protected override void Initialize() {
        // 初期エフェクトを読み込む
        string key = null;
        var lang = Singleton<LocalCacheManager>.I.Language;
        // Japanese selects the JA parameters; every other language falls back to EN.
        switch (lang) {
        case Language.JA:
            key = "Effects/EffectParameter_JA";
            break;
        default:
            key = "Effects/EffectParameter_EN";
            break;
        }
        m_effectParam = (EffectParameter)Resources.Load(key, typeof(EffectParameter));
        _logger.LogDebug("EffectParameter `{0}' loaded.", key);
    }

    /// <summary>
    /// キャッシュを追加する
    /// </summary>
	public void AddCache(string path, int cache_num) {
        // まず指定されたエフェクトが読み込まれているか
		if (!m_EffectPrefabs.ContainsKey(path)) {
			// AddCache only tops up a path already registered by LoadEffect; an unknown path is
			// logged and ignored.
			_logger.LogError("Effect `{0}' not loaded.", path);
			return;
		}

        // エフェクトの正当性確認
		var effect_data = m_EffectPrefabs[path];
		if (effect_data == null) {
			return;
		}
		var effect_base = effect_data.GetComponent<EffectBase>();
		if (effect_base == null) {
            _logger.LogError("EffectBase not found in the effect `{0}'.", path);
			return;
		}

        for (int i = 0; i < cache_num; i++) {
            GameObject effect = (GameObject)GameObject.Instantiate(effect_data) as GameObject;
            if (effect == null) {
                continue;;
            }
            var effect_b = effect.GetComponent<EffectBase>();
            effect_b.Path = path;
            effect_b.transform.parent = this.transform;
		    // Each copy goes straight into the pool through DestroyEffect, which deactivates it
		    // and resets its transform.
		    DestroyEffect(effect_b);
        }
    }

    /// <summary>
    /// エフェクトを読み込んで、キャッシュに入れる。もうすでに読み込まれていたら何もしない。
    /// 読み込めたら、あるいはすでに読み込まれていたら true, 読み込みに失敗したら false を返す
    /// </summary>
    /// <param name="path">ロードするエフェクトのリソース上のパス</param>
	public bool LoadEffect(string path, int cache_num = 1) {

        if (string.IsNullOrEmpty(path)) {
            _logger.LogWarning("The effect path is null or empty.");
            return false;
        }

        // An already registered path returns true without touching the pool, so cache_num is
        // ignored here; AddCache adds copies later.
        if (m_EffectPrefabs.ContainsKey(path)) {
            return true;
        }

        GameObject effect = (Resources.Load(path, typeof(GameObject))) as GameObject;
        if (effect != null) {
            var effect_base = effect.GetComponent<EffectBase>();
            if (effect_base == null) {
                _logger.LogError("EffectBase not found in the effect `{0}'.", path);
                return false;
            }

            m_EffectPrefabs.Add(path, effect);
            // This queue is what lets DestroyEffect accept instances of the path.
            m_EffectBuffer.Add(path, new Queue<EffectBase>());

            for (int i = 0; i < cache_num; i++) {
                var effect_obj = (GameObject)GameObject.Instantiate(effect) as GameObject;
                if (effect_obj != null) {
                    var e = effect_obj.GetComponent<EffectBase>();
                    e.Path = path;
                    e.transform.parent = this.transform;
                    DestroyEffect(e);
                }
            }
			
			_logger.LogDebug("The effect `{0}' loaded.", path);

            return true;
        } else {
            _logger.LogWarning("Effect `{0}' not found.", path);
			return false;
        }
    }
	
	// エフェクトを破棄する
	// unload_option : Resources.UnloadUnusedAssetsを実行するかのフラグ
	//                 他にエフェクトが使われていない場合に使用する
	public void UnloadEffect(string path, bool unload_option = false)
	{
		if(m_EffectBuffer.ContainsKey(path)) {
			
			Queue<EffectBase> buffer = m_EffectBuffer[path];
			// Only queued instances are destroyed; ones handed out by CreateEffect stay alive, and
			// a later DestroyEffect on them finds no queue and does nothing.
			while(0 < buffer.Count) {
				
				// バッファ内の先頭を破棄
				EffectBase effect = buffer.Dequeue();
				if(effect != null) {
					Destroy(effect.gameObject);
				}
			}
			buffer.Clear();
			m_EffectBuffer.Remove(path);
		}
		
		if(m_EffectPrefabs.ContainsKey(path)) {
			m_EffectPrefabs.Remove(path);
		}
		
		if(unload_option) {
			Resources.UnloadUnusedAssets();
		}
	}
	
	// 全エフェクトを破棄する
	public void UnloadAllEffect()
	{
		// Keys are copied first because UnloadEffect removes entries, and changing a Dictionary
		// while enumerating it throws.
		var keys = new List<string>(m_EffectPrefabs.Keys);
		foreach(string key in keys) {
			UnloadEffect(key, false);
		}
		m_EffectBuffer.Clear();
		m_EffectPrefabs.Clear();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	// エフェクトを作成する
	// バッファから取ってくる
	public EffectBase CreateEffect(string effect_path, Vector3 position, Quaternion rotation)
	{
		// もしエフェクトが読み込まれていない場合は、エフェクトを読み込む
		if(m_EffectPrefabs.ContainsKey(effect_path) == false) {
            // A path that fails to load makes this return null, so callers must check the result.
            if (!LoadEffect(effect_path)) {
                // 読み込めない
                return null;
            }
		}
		
		if(m_EffectBuffer.ContainsKey(effect_path) 
            && m_EffectBuffer[effect_path].Count > 0) {
			// バッファから取ってくる
			EffectBase effect = m_EffectBuffer[effect_path].Dequeue();
			effect.Path = effect_path;
			// Pooled instances stay parented under the manager, so these values are relative to
			// its transform; a fresh instance below receives them in world space with no parent.
			effect.transform.localPosition = position;
			effect.transform.localRotation = rotation;
			effect.gameObject.SetActive(true);
			return effect;
		} else {
			// バッファがなかったので、生成する
			GameObject effect = (GameObject)GameObject.Instantiate(
            	m_EffectPrefabs[effect_path], position, rotation) as GameObject;
			if (effect == null) {
				return null;
			}
			EffectBase b = effect.GetComponent<EffectBase>();
			if (b == null) {
				Destroy(effect);
				return null;
			}
			b.Path = effect_path;
			return b;
		}
	}
	
	// エフェクトを作成する
	// バッファから取ってくる
	public EffectBase CreateEffect(string path)
	{
		return CreateEffect(path, Vector3.zero, Quaternion.identity);
	}
	
	public EffectBase CreateEffect(string path, Vector3 position)
	{
		return CreateEffect(path, position, Quaternion.identity);
	}
	
	// エフェクトを破棄する
	// バッファに戻す
	public void DestroyEffect( EffectBase effect)
	{
        if (effect == null) {
            return;
        }
		// An effect whose Path has no queue, for example after its path was unloaded, is neither
		// deactivated nor stored.
		if(m_EffectBuffer.ContainsKey(effect.Path) == true) {
			Transform t = effect.transform;
			t.parent = transform;
			t.position = Vector3.zero;
			t.rotation = Quaternion.identity;
			t.localScale = Vector3.one;

			effect.gameObject.SetActive(false);
			m_EffectBuffer[effect.Path].Enqueue(effect);
		}
	}

    /// <summary>
    /// エフェクトパラメータファイル
    /// </summary>
    /// <value>The effect param.</value>
    public EffectParameter EffectParam {
        get {
            return m_effectParam;
        }
    }
}
