/*
 * Holds one server model per API path, fetched through HTTPRequest2 while nothing is cached and
 * served from memory afterwards. Callers only receive clones, so editing one leaves the cache
 * untouched until Update stores a clone.
 */
using System;
using UnityEngine;

public class LocalCache<T> where T : BaseModel<T>, new()
{
	string m_apiUrl;

	T m_CacheModel;
	
	public LocalCache(string api)
	{
		m_apiUrl = api;
	}

	public void get(LocalCacheOneCallback<T> callback = null, Action failed = null)
	{
		if(m_CacheModel != null) 
		{
			T model = m_CacheModel.Clone<T>();
			
			if( callback != null) callback(model);
		}
		else
		{
			getServer(callback, failed);
		}
	}
	
	public T GetClone()
	{
		if( m_CacheModel == null)
		{
			return null;
		}

		return m_CacheModel.Clone<T>();
	}
	
	void getServer(LocalCacheOneCallback<T> callback = null, Action failed = null)
	{
		Debug.Log("LocalCacheRequest:" + m_apiUrl);
		
		Singleton<HTTPRequest2>.I.RequestAPI<T>(m_apiUrl, (T result) => {
			
			//レスポンスをキャッシュして、キャッシュのクローンを返る
			m_CacheModel = result;
			T model = m_CacheModel.Clone<T>();
			
			if( callback != null) callback(model);
		},
		null,
		false
		);
	}

	public void Update(T model)
	{
		m_CacheModel = model.Clone<T>();
	}

	public void Clear()
	{
		// The next get requests the server again.
		m_CacheModel = null;
	}
}
