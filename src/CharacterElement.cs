/*
 * Holds one instantiated character model, built from a Resources path, an object or an
 * AssetBundle's mainAsset. Each constructor pairs every non-root particle system with its parent's
 * name. Callers can read the model's skinned mesh and bone names, and DestroyObj removes the
 * clone.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一つのキャラクターのデータクラス
/// </summary>
[System.Serializable]
public class CharacterElement
{
	// キャラクターのプレハブ
	GameObject m_Clone ;
	// エフェクトプレハブのディクショナリ
	List<EffectKVP> m_EffectDict = new List<EffectKVP>() ;
	
	/// <summary>
	/// エフェクトキーバリュークラス
	/// </summary>
	public class EffectKVP
	{
		public string key ;
		public GameObject value ;
		public EffectKVP( string _key , GameObject _val )
		{
			key = _key ;
			value = _val ;
		}
	}
	
	// コンストラクタ
	public CharacterElement (string path)
	{
		var go = Resources.Load(path) as GameObject;
		// On a failed load, m_Clone stays null and EffectDict empty, so the later members
		// dereference null.
		if (go == null) {
			Debug.LogError("Model File is not Found : " + path);
			return;
		}
		m_Clone = (GameObject)GameObject.Instantiate(Resources.Load( path ));

		var parentObj = m_Clone;

		// Keys are parent object names and may repeat, since this is a list. The clone root has no
		// parent, so a particle system on the root itself is left out.
		var particles = parentObj.GetComponentsInChildren<ParticleSystem>();
		foreach( var particle in particles )
		{
            Transform parent = particle.transform.parent;
            if (parent != null)
            {
                m_EffectDict.Add(new EffectKVP(parent.gameObject.name, particle.gameObject));
            }
		}
	}

	public CharacterElement(Object obj)
	{
		m_Clone = (GameObject)GameObject.Instantiate(obj);

		var parentObj = m_Clone;

		var particles = parentObj.GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in particles) {
			Transform parent = particle.transform.parent;
			if (parent != null) {
				m_EffectDict.Add(new EffectKVP(parent.gameObject.name, particle.gameObject));
			}
		}
	}

    public CharacterElement(AssetBundle assetBundle)
    {
        // Same particle collection as the other constructors, using the bundle's mainAsset.
        m_Clone = GameObject.Instantiate(assetBundle.mainAsset) as GameObject;

        var parentObj = m_Clone;

        var particles = parentObj.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles) {
            Transform parent = particle.transform.parent;
            if (parent != null) {
                m_EffectDict.Add(new EffectKVP(parent.gameObject.name, particle.gameObject));
            }
        }
    }

    public List<EffectKVP> EffectDict
    {
        get { return m_EffectDict; }
    }

	/// <summary>
	/// SkinnedMeshRendererを返す
	/// </summary>
	/// <returns></returns>
	public SkinnedMeshRenderer GetSkinnedMeshRenderer()
	{
		// Returns the first SkinnedMeshRenderer in the clone's hierarchy, or null when there is
		// none.
		return m_Clone.GetComponentInChildren<SkinnedMeshRenderer>();
	}
	
	/// <summary>
	/// ボーン名の配列を返す
	/// </summary>
	/// <returns></returns>
	public string[] GetBoneNames()
	{
		var sr = GetSkinnedMeshRenderer();
		var bones = sr.bones;
		// Index i of the result names bones[i], so the order matches the renderer's bone array.
		var arr = new string[bones.Length];
		for (int i = 0; i < bones.Length; i++)
			arr[i] = bones[i].name;
		return arr;
	}

	public void DestroyObj()
	{
		// Effect entries still refer to children of the destroyed clone.
		Object.Destroy(m_Clone);
	}
}
