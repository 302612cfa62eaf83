/*
 * Describes one queued resource request: the path, the expected version, an optional decryption
 * key and whether to look only in the Resources folder. ResourceManager fills in ResourceHolder,
 * Progress and errorMessage while serving the request. It then calls Complete, which runs the
 * callback and marks the command COMPLETE so that batch polling can count it.
 */
using UnityEngine;
public class LoadCommand {
	
	public enum LoadStatus {
		WAIT = 0,
		DOWNLOADING = 1,
		COMPLETE = 2,
	}
	
	LoadStatus status;
	string path;
	int version;
	string cipherKey;
	
	ResourceHolder resource_holder;
	/// <summary>
	/// Download progress is written only by the manager's HTTP progress callback, so it stays
	/// untouched for requests served from the cache or from Resources.
	/// </summary>
	float progress;
	bool is_searchonlyresources;
	
	// コールバック
	System.Action<ResourceHolder> oncomplete;
	
	// リソース取得に失敗した情報を格納しておく
	public string errorMessage;
	

	public LoadCommand(string path, int version = 1,bool search_only_resource = false)
	{
		this.path = path;
		this.oncomplete = null;
		this.version = version;
		
		this.status = LoadStatus.WAIT;
		is_searchonlyresources = search_only_resource;
	}
	
	public LoadCommand(string path, System.Action<ResourceHolder> oncomplete, int version = 1, bool search_only_resource = false)
	{
		this.path = path;
		this.oncomplete = oncomplete;
		this.version = version;
		
		this.status = LoadStatus.WAIT;
		is_searchonlyresources = search_only_resource;
	}
	
	/// <summary>
	/// A non-empty key makes the manager treat the downloaded bundle as encrypted data to decrypt;
	/// the other constructors leave the key null, so their bundles are used as they are.
	/// </summary>
	public LoadCommand(string path, string encryptionKey, int version = 1, bool search_only_resource = false)
	{
		this.path = path;
		this.oncomplete = null;
		this.version = version;
		this.cipherKey = encryptionKey;
			
		this.status = LoadStatus.WAIT;
		is_searchonlyresources = search_only_resource;
	}
	
	/// <summary>
	/// Success is logged only when a holder with a non-null resource exists and no error text was
	/// set. The callback runs before Status becomes COMPLETE, so it still sees the earlier status,
	/// and it may receive a null holder.
	/// </summary>
	public void Complete()
	{

		if(resource_holder != null && resource_holder.Resource != null && string.IsNullOrEmpty(errorMessage)){
			Debug.Log("[LoadCommand] Complete Load Path : " + Path );
		}
		else{
			Debug.Log("[LoadCommand] Failed Load Path : " + Path + " error -> " + errorMessage );
		}

		if (oncomplete != null) {
			oncomplete(resource_holder);
		}
		
		Status = LoadStatus.COMPLETE;
	}

	public LoadStatus Status{
		get{
			return status;
		}
		set{
			status = value;
		}
	}
		
	public string Path{
		get{
			return path;
		}
	}
	
	public int Version{
		get{
			return version;
		}
	}
	
	public string CipherKey{
		get{
			return cipherKey;
		}
	}
	
	public ResourceHolder ResourceHolder{
		get{
			return resource_holder;
		}
		set{
			resource_holder = value;
		}
	}
	
	public float Progress{
		get{
			return progress;
		}
		set{
			progress = value;
		}
	}
	
	public bool SerchOnlyResource{
		get{
			return is_searchonlyresources;
		}
	}
	
	/// <summary>
	/// Gives the name of the asset that holds the payload length, e.g. path ui/map gives
	/// ui/mapLength_android.
	/// </summary>
	public string GetBytesLengthAssetName(){
		string platform = "android";
        return this.path + "Length_" + platform;
	}
}
