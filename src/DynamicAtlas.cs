/*
 * Packs textures into one runtime atlas texture with an ex2D alpha-blended material, and keeps it
 * in a static registry keyed by atlas name, along with each frame's UV rect keyed by texture name.
 * Create replaces an entry with the same name, GetAtlas reads one back, and RemoveAtlas and
 * ClearAtlases only drop registry entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicAtlas
{
	private static int padding = 1;

	/// <summary>
	/// ダイナミックアトラスを格納するマップ
	/// Key=アトラス名, Value=アトラス情報
	/// </summary>
	private static Dictionary<string,DynamicAtlasInfo> dynamicAtlases = new Dictionary<string, DynamicAtlasInfo>();

	public static DynamicAtlasInfo GetAtlas (string atlasName)
	{
		DynamicAtlasInfo retAtlasInfo = new DynamicAtlasInfo();
		// On a miss, TryGetValue sets the variable to the type's default, replacing the instance
		// made above; the warning is only logged.
		dynamicAtlases.TryGetValue(atlasName, out retAtlasInfo);

		if (retAtlasInfo.material != null)
		{
			return retAtlasInfo;
		}
		else
		{
			Debug.LogWarning ("DynamicAtlas Not Found. AtlasName:" + atlasName);
		}

		return retAtlasInfo;
	}

	public static void Create(Texture2D[] frames,string atlasName, int size=512)
	{
		// Removing first keeps the final Add from throwing on a name that already exists.
		RemoveAtlas(atlasName);
		
		// 情報を生成
		DynamicAtlasInfo atlasInfo = new DynamicAtlasInfo ();
		
		// ひとつの大きなテクスチャ
		Texture2D atlasTexture = new Texture2D (size, size, TextureFormat.RGBA4444, false);
		
		// テクスチャをまとめて、uv情報を保存
		Rect[] uvs = atlasTexture.PackTextures (frames, padding, size);
		
		// マテリアルを生成
		atlasInfo.material = new Material (Shader.Find("ex2D/Alpha Blended"))
		{
			name = "DynamicAtlas"+atlasName,
			mainTexture =  atlasTexture
		};
		
		// UV情報の登録
		atlasInfo.uvs = new Dictionary<string, Rect> ();
		for (int i=0; i<frames.Length; i++) {
			 
			// PackTextures returns one rect per input in frames order, and two frames with the
			// same texture name make this Add throw before the atlas is registered.
			atlasInfo.uvs.Add(frames[i].name, uvs[i]);
			Debug.Log ("Creating DynamicAtlas Frames. FrameName:" + frames[i].name);
		}
		
		dynamicAtlases.Add (atlasName, atlasInfo);
		
		Debug.Log ("Created DynamicAtlas. AtlasName:" + atlasName);
	}

	public static void RemoveAtlas (string atlasName)
	{
		if(dynamicAtlases.ContainsKey(atlasName))
		{
			dynamicAtlases.Remove(atlasName);
			
			Debug.Log ("Remove DynamicAtlas. Name:" + atlasName);
		}
	}

	public static void ClearAtlases()
	{
		dynamicAtlases.Clear();
	}
}

public class ConstantAtlasName
{
	public static readonly string PLAYR_THUMB = "PlayerThumbnails";
	public static readonly string TALK_EVENT_THUMB = "TalkEventThumbnails";
}
