/*
 * PlaySound resolves an alias through the subclass's dictionary, falling back to the given string.
 * It then wraps the battle SE call between the BeginPlaySound and EndPlaySound hooks.
 * SoundPlayerTemplate gives each concrete TSoundPlayer its own static alias dictionary and lazily
 * built SoundLoader, since static fields of a generic class are separate per type argument. Its
 * BeginPlaySound makes sure the loader's clips are loaded before each play.
 */
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// サウンドプレイヤー
/// </summary>
public abstract class SoundPlayer : MonoBehaviour {
	/// <summary>
	/// サウンドのパスをレコードに持つ辞書
	/// </summary>
	protected abstract Dictionary<string, string> SoundPathsForAliases { get; }


	/// <summary>
	/// サウンドを再生する
	/// </summary>
	/// <param name="soundPath">サウンドファイルのパス</param>
	public void PlaySound(string soundPath) {
		// GetValueOrDefault gives null for an unknown key, so a name with no alias entry is played
		// unchanged.
		soundPath = this.SoundPathsForAliases.GetValueOrDefault(soundPath) ?? soundPath;

		this.BeginPlaySound(soundPath);

		try {
			Singleton<Sounds>.I.PlayBattleSE(soundPath);
		} finally {
			// finally runs EndPlaySound even when PlayBattleSE throws.
			this.EndPlaySound(soundPath);
		}
	}


	/// <summary>
	/// サウンドの再生を開始する
	/// </summary>
	/// <param name="soundPath">サウンドファイルのパス</param>
	/// <remarks>継承先でオーバーライド可能なメソッド</remarks>
	protected virtual void BeginPlaySound(string soundPath) {}


	/// <summary>
	/// サウンドの再生を終了する
	/// </summary>
	/// <param name="soundPath">サウンドファイルのパス</param>
	/// <remarks>継承先でオーバーライド可能なメソッド</remarks>
	protected virtual void EndPlaySound(string soundPath) {}
}

	public abstract class SoundPlayerTemplate< TSoundPlayer> : SoundPlayer
	where TSoundPlayer : SoundPlayerTemplate< TSoundPlayer> {

		static SoundLoader _sharedSoundLoader = null;
		static Dictionary< string, string> _sharedSoundPathsForAliases = new Dictionary< string, string>();
		
		
		/// <summary>
		/// サウンドデータの格納先パスのセット
		/// </summary>
		public static SoundLoader SharedSoundLoader {
			get {
				// The loader is built once and copies the alias values present at that moment;
				// aliases added afterwards are not in its path set.
				if (SoundPlayerTemplate<TSoundPlayer>._sharedSoundLoader == null) {
					SoundPlayerTemplate<TSoundPlayer>._sharedSoundLoader = new SoundLoader();
					SoundPlayerTemplate<TSoundPlayer>._sharedSoundLoader.SoundPaths.UnionWith(
						SoundPlayerTemplate<TSoundPlayer>.SharedSoundPathsForAliases.Values
					);
	
					SoundPlayerTemplate<TSoundPlayer>._sharedSoundLoader.MakeDirty();
				}
	
				return SoundPlayerTemplate<TSoundPlayer>._sharedSoundLoader;
			}
		}
		
		
		/// <summary>
		/// サウンドのパスをレコードに持つ辞書
		/// </summary>
		protected static Dictionary< string, string> SharedSoundPathsForAliases {
			get { return SoundPlayerTemplate< TSoundPlayer>._sharedSoundPathsForAliases; }
		}
		
		
		protected override Dictionary< string, string> SoundPathsForAliases {
			get { return SoundPlayerTemplate< TSoundPlayer>._sharedSoundPathsForAliases; }
		}
		
		
		protected override void BeginPlaySound(string soundPath) {
			SoundPlayerTemplate<TSoundPlayer>.SharedSoundLoader.EnsureSoundsLoaded();
		}
	}
