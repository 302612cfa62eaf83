/*
 * ScriptableObject asset holding lists of eye and face entries, each with a key and an integer
 * gender; eye entries also carry x and y.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvaterDef : ScriptableObject {
	[SerializeField]
	public List<Eye> EyeSet;
	[SerializeField]
	public List<Face> FaseSet;
}

[Serializable]
public class Eye {
	
	public string key;
	public int  gender;
	public float x;
	public float y;
	
}


[Serializable]
public class Face {
	
	public string key;
	public int  gender;

	
}
