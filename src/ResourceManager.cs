/*
 * Serves resources one request at a time and shares loaded assets through reference counts. Load
 * queues LoadCommands and starts a coroutine that polls their status. Update takes the next
 * command only when none is active and serves it from the memory cache, the Resources folder, the
 * disk cache or the server, passing downloads to LoadAssetBundle. That coroutine can decrypt the
 * bundle, caches it in memory and on disk, records its version in PlayerPrefs and completes the
 * command. Update also unloads cached entries whose count has reached zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// テクスチャやServerTableModel のデータ管理する予定。
/// リファレンスカウンティング機能を有し、破棄する際はdefault化する事
/// </summary>
public class ResourceManager : Singleton<ResourceManager> {
	[System.Serializable]
	public class ReferenceCountingAsset
	{
		Object resource;
		AssetBundle asset_bundle;
		/// <summary>
		/// Starts at 0 and each ResourceHolder adds one, so a cached entry whose holders are all
		/// disposed is unloaded and dropped by the next Update.
		/// </summary>
		[SerializeField] int ref_count;
		int version;
		
		public ReferenceCountingAsset()
		{
		}
		
		public bool IsZeroRefCount()
		{
			return ref_count == 0;
		}
		
		public int Version
		{
			get{
				return version;
			}
			set{
				version = value;
			}
		}
		
		public void Retain()
		{
			ref_count ++;
		}

		public void Release()
		{
			ref_count --;
			if(ref_count < 0)
			{
				Debug.LogError("Over Released : " + resource.name );
			}
		}
		
		public void SetResource(AssetBundle assetbundle)
		{
			asset_bundle = assetbundle;
		}
		
		public void SetResource( Object obj )
		{
			resource = obj;
		}

		/// <summary>
		/// Unload(false) frees the bundle but keeps objects already loaded from it; assets set
		/// through the Object overload are left alone.
		/// </summary>
		public void Unload()
		{
			if(asset_bundle)
			{
				asset_bundle.Unload(false);
			}
		}
		
		public Object GetResource()
		{
			if(asset_bundle)
			{
				return asset_bundle.mainAsset;
			}
			return resource;
		}
		
		public bool Contains(string path)
		{
			if(asset_bundle == null)
			{
				return false;
			}
			
			return asset_bundle.Contains(path);
		}
		
		public Object Load(string path)
		{
			if(asset_bundle == null)
			{
				return null;
			}
			return asset_bundle.Load(path);
		}
	}

	const float TIMEOUT_TIME = 30f;
	LoadCommand downloading_command;

	Dictionary<string, ReferenceCountingAsset> cached_resource = new Dictionary<string, ReferenceCountingAsset>();
	Queue<LoadCommand> download_queue = new Queue<LoadCommand>();

	bool disk_error_flag;

	protected override void Initialize ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// 単純取得
	/// </summary>
	public ResourceHolder GetResource(string path)
	{	
		// A Resources hit gets a fresh counting asset that is never added to cached_resource, so
		// it is neither shared nor evicted; the result is null when neither source has the path.
		if(!cached_resource.ContainsKey( path ))
		{
			Object obj = Resources.Load( path );
			if(obj != null)
			{
				ReferenceCountingAsset refCountingAsset = new ReferenceCountingAsset();
				refCountingAsset.SetResource(obj);
				return new ResourceHolder(refCountingAsset);
			}
			return null;
		}
		else
		{
			return new ResourceHolder( cached_resource[ path ] );
		}
	}
	
	/// <summary>
	/// キャッシュの存在チェック
	/// </summary>
	public bool CheckFileExists(string path)
	{
		return File.Exists( CreateCachePath( path ) );
	}
	
	/// <summary>
	/// キャッシュの存在チェック / バージョン考記
	/// </summary>
	public bool CheckFileExists(string path, int version)
	{
		// True only when the disk file exists and the recorded version is not older than the
		// requested one.
		return File.Exists( CreateCachePath( path ) ) && !IsNewVersion(path, version);
	}
	
	/// <summary>
	/// メモリキャッシュのチェック
	/// </summary>
	public bool CheckMemoryCacheExists(string path)
	{
		return cached_resource.ContainsKey(path);
	}
	
	public bool IsNewVersion(string path, int version)
	{
		// A path with no recorded version never counts as outdated; a stored 2 with a requested 3
		// returns true.
		return PlayerPrefs.HasKey(path) && PlayerPrefs.GetInt(path) < version;
	}

	/// <summary>
	/// キャッシュ or リソース読み込み
	/// </summary>
	public YieldInstruction Load( List<LoadCommand> commands, System.Action<Dictionary<string, ResourceHolder> > oncomplete, System.Action<int> load_progress = null, System.Action<float> file_progress = null )
	{
		// ダウンロード用のキューにコマンドを追加していきます
		foreach( LoadCommand c in commands )
		{
			// Commands join the shared queue behind any earlier batch; the returned coroutine can
			// be yielded on to wait for this batch.
			download_queue.Enqueue( c );
		}

		// ダウンロードが完了するまでチェック
		return StartCoroutine( CheckLoadStatus(commands, oncomplete, load_progress, file_progress) );

	}
	
	IEnumerator CheckLoadStatus(List<LoadCommand> commands, System.Action<Dictionary<string, ResourceHolder> > oncomplete, System.Action<int> load_progress = null, System.Action<float> file_progress = null)
	{
		var timer = 0f;
		// The limit is 30 seconds per command, so four commands get 120; an empty list skips the
		// loop and reaches the timeout call at once. Time.deltaTime is scaled, so slow motion
		// stretches the limit.
		var time_out_time = TIMEOUT_TIME * commands.Count;
		while( timer < time_out_time )
		{
			// コマンドの完了数
			int complete_num = commands.Where( (c) => { return c.Status == LoadCommand.LoadStatus.COMPLETE; } ).Count();
			
			// ローディング一括のステータスが必要な時は使う
			if( load_progress != null )
			{
				load_progress(complete_num);
			}
			
			// ダウンロード中のファイルのステータスが欲しい場合は使う
			// 完了したファイルを除外している所以当然インデックスはずれるため調べるようにする
			if( file_progress != null )
			{
				// downloading_command is shared by all batches, so file progress is reported only
				// when the active command belongs to this one.
				int downloading_index = commands.IndexOf( downloading_command );
				
				if( downloading_index >= 0 )
				{
					file_progress( downloading_command.Progress );
				}
			}

			// 全てのコマンドが完了したら終了
			if( complete_num == commands.Count )
			{
				Dictionary<string, ResourceHolder> holder = new Dictionary<string, ResourceHolder>();
				
				foreach( LoadCommand command in commands )
				{
					if( !holder.ContainsKey( command.Path ) ){
						holder.Add( command.Path, command.ResourceHolder);
					}
				}
				
				if( oncomplete != null )
				{
					oncomplete(holder);
				}
			
				yield break;
			}

			// 次のフレームまで待機
			timer += Time.deltaTime;
			yield return null;
		}

		// TimeOut
		oncomplete(null);
	}

	void Update()
	{
		// 現在ダウンロード中のコマンドとダウンロード待ちのキューが無ければ何もしません
		if( downloading_command == null && download_queue.Count > 0 )
		{
			// ダウンロード待ちのキューからコマンドを貰います
			downloading_command = download_queue.Dequeue();
			
			// 「Resource」Foldar配下のファイルだった場合、該当のAssetBundleは無いのでダミーに入っていると仮定し進行させます
			if( downloading_command.Path == null )
			{
				downloading_command.Complete();
				downloading_command = null;
			}
			else
			{
				// 既にキャッシュにある場合はリソースを返してそのまま終了
				ReferenceCountingAsset refCountingAsset = GetReferenceCountingAsset( downloading_command.Path );
				if( refCountingAsset != null )
				{
					// A newer requested version deletes the stale disk file, yet the in-memory
					// asset is still returned for this request.
					if (refCountingAsset.Version < downloading_command.Version){
						string filepath = CreateCachePath(downloading_command.Path);
						if (File.Exists(filepath))
						{
							File.Delete(filepath);
						}
					}
					
					downloading_command.ResourceHolder = new ResourceHolder( refCountingAsset );
								
					downloading_command.Complete();
					downloading_command = null;
				}
				else{
					// assetbundle化されていないリソースはここで読んでしまいます
					Object obj = Resources.Load(downloading_command.Path );
					if(obj != null)
					{
						ReferenceCountingAsset refCountingAs = new ReferenceCountingAsset();
						refCountingAs.SetResource(obj);
						downloading_command.ResourceHolder = new ResourceHolder(refCountingAs);
						downloading_command.Complete();
						downloading_command = null;
					}
					// リソースのみ検索の場合はここで終わる
					else if(downloading_command.SerchOnlyResource){
						// A Resources-only request that misses completes with no holder, which
						// Complete logs as a failure.
						downloading_command.Complete();
						downloading_command = null;
					}
					else
					{
						// キャッシュにあったrがNULLでもダウンロード中のコマンドが無い場合は
						// キャッシュに入る前にキューに入ってきたダウンロード中のコマンドのパスと同じ
						// ダウンロードを行わないようにする
						
						string path = downloading_command.Path;
						
						var cache_path = CreateCachePath( path );

						// バージョンチェック
						if( IsNewVersion(path, downloading_command.Version) && File.Exists(cache_path)) {
							// The outdated disk file is removed first so the existence check below
							// falls through to the server URL.
							File.Delete( cache_path );
						}

						// キャッシュがあるならfile://から
						if( File.Exists( cache_path ) )
						{
							path = "file://" + CreateCachePath( path );
						}
						else{
							path = HTTP.CreateAssetBundleURL( downloading_command.Path, downloading_command.Version );
						}
						downloading_command.Status = LoadCommand.LoadStatus.DOWNLOADING;
						
						Debug.Log("[ResourceManager] Start DownLoad from server : " + downloading_command.Path );
						
						List<string> url_list = new List<string>();
						url_list.Add( path );
						// On failure the command completes with the error code and the queue moves
						// on; on success the first WWW goes to LoadAssetBundle, started by name
						// with it as the single argument.
						HTTP.RequestAssetBundles2(url_list, (index) => {}, (progress)=>{
							downloading_command.Progress = progress;
						}, (wwwList, error_code) =>
						{
							// リクエスト失敗
							if (error_code != ErrorCode.OK || wwwList == null || wwwList.Count <= 0)
							{
								// エラーが発生したのにコマンドに完了フラグを入れ忘れていたのでちゃんと入れる

								// リソース取得に失敗した情報を入れる
								downloading_command.errorMessage = error_code.ToString();
								
								downloading_command.Complete();
								
								downloading_command.Status = LoadCommand.LoadStatus.COMPLETE;
									
								downloading_command = null;
							}
							else
							{
								StartCoroutine( "LoadAssetBundle", wwwList[ 0 ] );
							}
						}, TIMEOUT_TIME );
					}
				}
			}
		}
		
		List<string> delete_key = new List<string>();
		// Keys are collected first because removing from a Dictionary while enumerating it throws.
		foreach (var kv in cached_resource)
		{
			if( kv.Value.IsZeroRefCount() )
			{
				delete_key.Add(kv.Key);
			}
		}
		
		foreach(string path in delete_key)
		{
			cached_resource[ path ].Unload();
			cached_resource.Remove( path );
		}

	}
	
	IEnumerator LoadAssetBundle( WWW www )
	{
		try{
		ReferenceCountingAsset counting_asset = new ReferenceCountingAsset();
		// The command's version is stored with the asset, and Update later compares it against the
		// versions of new requests.
		counting_asset.Version = downloading_command.Version;
		
		// 暗号化しなかったアセット
		if(string.IsNullOrEmpty(downloading_command.CipherKey))
			counting_asset.SetResource( www.assetBundle );
		// 暗号化したアセット
		else
		{
			// バイト数チェック
			TextAsset textAsset = www.assetBundle.mainAsset as TextAsset;
			// The ciphertext is the main TextAsset and the length sits in a second asset. The
			// bundle is unloaded once both are read, and only the first recorded-length bytes of
			// the decrypted data become the new bundle.
			TextAsset bytesLengthTextAsset = www.assetBundle.Load(downloading_command.GetBytesLengthAssetName()) as TextAsset;
			www.assetBundle.Unload(false);
			Debug.Log(downloading_command.GetBytesLengthAssetName() + " bytes length" + int.Parse(bytesLengthTextAsset.text));
			
			byte[] decryptedData = AES.Decrypt(textAsset.bytes, downloading_command.CipherKey);
			
			int bytesLength = int.Parse(bytesLengthTextAsset.text);
			
			byte[] tmpBytes= new byte[bytesLength];
			
			Array.Copy(decryptedData,tmpBytes,bytesLength );
				
			AssetBundleCreateRequest asRequest = AssetBundle.CreateFromMemory(tmpBytes);
			
			yield return asRequest;
			
			counting_asset.SetResource(asRequest.assetBundle);
		}
		cached_resource.Add( downloading_command.Path, counting_asset );
		
		
		// キャッシュにファイルを保存
		// AssetBundleのキャッシュ機能がサーバでのマニフェスト設定が必要そうなので自己で管理する
		try{
			if( !www.url.StartsWith( "file://" ) )
			{
				var cacheDir = GetCacheDirectory();
				if (!Directory.Exists(cacheDir)) Directory.CreateDirectory(cacheDir);
				
				// working tmp filenam
				string tmpName = Convert.ToString( Time.time * 1000 ) + "_" + UnityEngine.Random.Range( 0, 1000 ) + "_" + UnityEngine.Random.Range( 0, 1000 );

				// working tmp filepath
				string tmpPath = CreateCachePath(tmpName);
				
				// サブフォルダの存在チェック
				if( downloading_command.Path.IndexOf( "/" ) >= 0 )
				{
					// Only the first path segment is created as a subfolder, e.g. chara/hero
					// creates chara under the cache directory.
					Directory.CreateDirectory( tmpPath.Substring( 0,  tmpPath.LastIndexOf( "/" ) + 1 ) + downloading_command.Path.Substring( 0, downloading_command.Path.IndexOf( "/" ) ) );
				}
					
				// A write that fails midway leaves only the temporary file, never a partial file
				// at the cache path, and the version is recorded only after the move.
				File.WriteAllBytes(tmpPath, www.bytes);
				File.Move(tmpPath, CreateCachePath(downloading_command.Path) );
				
				PlayerPrefs.SetInt(downloading_command.Path, downloading_command.Version);
				PlayerPrefs.Save();
			}
		}
		catch(Exception e){
			Debug.LogError(   "[ResourceManager] failed to write a downloaded asset to file cache. : " + www.url + " error:" + e );
			// A disk failure only raises DiskError; the finally below still hands the loaded asset
			// to the command.
			disk_error_flag = true;
		}
		finally
		{
			// 後は後始末
			www.Dispose();
			
			// The holder retains the asset in the same run that cached it, before Update can see a
			// zero count and evict it.
			downloading_command.ResourceHolder = new ResourceHolder(counting_asset);
							
			downloading_command.Complete();
			downloading_command = null;
		}
		}
		finally
		{
			// 途中で失敗した場合もキューを進める
			if( downloading_command != null )
			{
				// Reached with a command still set only if something threw before the inner
				// finally, such as int.Parse rejecting the length text; completing it keeps the
				// queue moving.
				downloading_command.errorMessage = "LoadAssetBundle failed";
				downloading_command.Complete();
				downloading_command = null;
			}
		}
	}

	ReferenceCountingAsset GetReferenceCountingAsset( string path )
	{
		if( !cached_resource.ContainsKey( path ) )
		{
			return null;
		}
		return cached_resource[ path ];
	}
	
	string GetCacheDirectory()
	{
		return Path.Combine( ImageCache.CACHE_PATH, "assets" );
	}
	
	string CreateCachePath( string name )
	{
		return Path.Combine( GetCacheDirectory(), name );
	}

	public bool DiskError
	{
		get{
			return disk_error_flag;
		}
		set{
			disk_error_flag = value;
		}
	}
}
