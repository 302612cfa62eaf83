/*
 * Looks up a monster's thumbnail texture by name in a serialized list. The name comes from the
 * character type and, for enemies, from the variation number.
 */
using System;
using System.Linq;
using MRandom = UnityEngine.Random;
using UnityEngine;

public class MonsterThumbnailHelper : Singleton<MonsterThumbnailHelper> {
	private const string ImageHeader = "enemy_img_";
	[SerializeField]
	private MonsterThumbnails thumbnailList;
	
	protected override void Initialize ()
	{
	}
	
	public Texture2D GetThumbnail(CHARA_TYPE type, int variationNo)
	{
		Texture2D thumbnail = new Texture2D(0, 0, TextureFormat.RGBA4444, false);
		
		if (type == CHARA_TYPE.ENEMY) {
			// Enemy variations up to 9 use the DEMONIC_HUMAN image, 10 to 20 use THIEF, and 21 to
			// 26 use the type's own name. For example, 15 gives enemy_img_THIEF.
			if (variationNo <= 9) {
				thumbnail = thumbnailList.thumbnails.Where(t => t.name == ImageHeader + "DEMONIC_HUMAN").FirstOrDefault();
				if (thumbnail != null)
					return thumbnail;
			} else if (variationNo <= 20) {
				thumbnail = thumbnailList.thumbnails.Where(t => t.name == ImageHeader + "THIEF").FirstOrDefault();
				if (thumbnail != null)
					return thumbnail;
			} else if (variationNo <= 26) {
				thumbnail = thumbnailList.thumbnails.Where(t => t.name == ImageHeader + type).FirstOrDefault();
				if (thumbnail != null)
					return thumbnail;
			}
		} else {
			// Other types append the enum name to the prefix.
			thumbnail = thumbnailList.thumbnails.Where(t => t.name == ImageHeader + type).FirstOrDefault();
			if (thumbnail != null)
				return thumbnail;
		}
		
		// Reached when no texture matches or an enemy variation is above 26; callers then get
		// null.
		Debug.LogError("Monster Thumbnail Not Found. : enemy_img_" + type);
		
		return null;
	}
}
