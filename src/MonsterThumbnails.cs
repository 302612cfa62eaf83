/*
 * Asset holding the thumbnail textures that are searched by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterThumbnails : ScriptableObject {
	public List<Texture2D> thumbnails = new List<Texture2D>();
}
