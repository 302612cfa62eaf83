/*
 * Clears local cache folders and tracks when a contents-download prompt was last shown.
 * DeleteCache empties the image and shader caches and resets that timestamp, so the prompt check
 * passes again; otherwise the check passes once more than three hours have gone by since
 * OnContentsDownloadShown.
 */
using System;
using System.IO;
using UnityEngine;

public static class Cache 
{
	private static DateTime _lastContentsDownloadShown = DateTime.MinValue;
	
	private static readonly TimeSpan ContentsDownloadInterval = new TimeSpan (3, 0, 0);

	public static string DeleteCache()
	{
		var directory = ImageCache.CACHE_PATH;
		if (Directory.Exists (directory)) {
			TryDeleteRecursively(directory);
		}
		DeleteShaderCache ();
		_lastContentsDownloadShown = DateTime.MinValue;
		// Always returns null.
		return null;
	}
	
	public static void DeleteShaderCache() {
		var directory = Application.persistentDataPath + "/shader";
		if (Directory.Exists (directory)) {
			TryDeleteRecursively(directory);
			// Shaders are warmed up only when the shader folder existed and was deleted.
			Shader.WarmupAllShaders();
		}
	}
	
	public static void DeleteCacheDirectory(string name){
		var directory = Application.temporaryCachePath + "/" + name;
		if(Directory.Exists(directory)){
			TryDeleteRecursively(directory);
		}
	}
	
	public static void DeleteCacheFile(string name){
		var file = Application.temporaryCachePath +"/"+ name;
		if(File.Exists(file)) File.Delete(file);
	}

	public static void OnContentsDownloadShown()
	{
		_lastContentsDownloadShown = DateTime.Now;
	}
	
	public static bool CheckNeedShowContentsDownload()
	{
		return (DateTime.Now - _lastContentsDownloadShown).TotalSeconds > ContentsDownloadInterval.TotalSeconds;
	}
	
	private static void TryDeleteRecursively (string path)
	{
		var files	 = Directory.GetFiles (path);
		var directories = Directory.GetDirectories (path);
		
		foreach (var file in files) {
			try {
				File.Delete (file);
			} catch (Exception ex) {
				Debug.LogError (ex.Message);
			}
		}
		
		foreach (var directory in directories) {
			TryDeleteRecursively(directory);
		}
		
		try {
			// Each file failure above is logged without stopping the rest; if anything remains,
			// this non-recursive delete fails, is logged, and the folder stays.
			Directory.Delete(path,false);
		} catch (Exception ex) {
			Debug.LogError (ex.Message);
		}
	}
}
