/*
 * Gives one consumer a reference to a counted cached asset: the constructor retains it, and
 * Dispose, called directly or by the finalizer, releases it once, so ResourceManager can unload
 * the entry when no holders remain.
 */
using UnityEngine;

[System.Serializable]
public class ResourceHolder : System.IDisposable {
	
	[SerializeField] ResourceManager.ReferenceCountingAsset managed_asset;
	bool disposed;
	
	public ResourceHolder(ResourceManager.ReferenceCountingAsset managedasset)
	{
		managed_asset = managedasset;
		
		// リソースを子に渡したのでRetainしておく。
		managed_asset.Retain();
	}
	
	~ResourceHolder()
	{
		Dispose();
	}
	
	public Object Resource
	{
		get{
			return managed_asset.GetResource();
		}
	}
		
	public void Dispose()
	{
		if(!disposed)
		{
			managed_asset.Release();
			managed_asset = null;
		}
		disposed = true;
	}

	public bool Contains(string path)
	{
		return managed_asset.Contains(path);
	}
	
	public Object Load(string path)
	{
		return managed_asset.Load(path);
	}
	
	public void Unload()
	{
		managed_asset.Unload();
	}
}
