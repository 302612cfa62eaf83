/*
 * Keeps a set of sound paths and a dirty flag. EnsureSoundsLoaded loads every path into the shared
 * Sounds clip cache on its first call after construction or after MakeDirty. Paths added to
 * SoundPaths are not loaded until the loader is marked dirty again.
 */
using System.Collections.Generic;

using UnityEngine;


public class SoundLoader {
	/// <summary>
	/// サウンドデータの格納先パスのセット
	/// </summary>
	HashSet<string> _soundPaths = new HashSet<string>();
	
	
	/// <summary>
	/// サウンドファイルのロードが必要かどうかのフラグ
	/// </summary>
	bool _dirty = true;
	
	
	public SoundLoader() {
	}

	/// <summary>
	/// サウンドファイルのパスがdirty化しているか
	/// </summary>
	public bool IsDirty {
		get { return _dirty; }
	}
	
	
	public HashSet<string> SoundPaths {
		get { return this._soundPaths; }
	}
	
	
	/// <summary>
	/// サウンドファイルのパスをdirtyにする
	/// </summary>
	public void MakeDirty() {
		_dirty = true;
	}
	
	
	/// <summary>
	/// サウンドファイルがロードされていることを保証する
	/// </summary>
	public void EnsureSoundsLoaded() {
		if (this._dirty) {
			foreach (string value in this._soundPaths) {
				this.LoadSound(value);
			}
			
			// The flag is cleared only after the loop, so if a load throws, the next call retries
			// the whole set.
			this._dirty = false;
		}
	}
	
	
	/// <summary>
	/// サウンドファイルをロードする
	/// </summary>
	/// <param name="path">サウンドファイルのパス</param>
	void LoadSound(string path) {
		var combinedPath = AssetPathUtils.CombinePaths( SEParameter.RESOURCE_BASE_PATH, path);
		
		if ( !Sounds.GetClip( combinedPath ) ) {
			var audioClip = UnityUtils.LoadAsset< AudioClip >( combinedPath, true );			
			Sounds.ClipDict.Add(combinedPath, audioClip);
		}
		
	}
}
