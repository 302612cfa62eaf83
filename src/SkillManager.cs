/*
 * Instantiates battle collision and hit-circle prefabs from Resources on the first request and
 * returns the same instance afterwards.
 */
using UnityEngine;

/// <summary>
/// Skillに関するオブジェクトを管理する
/// </summary>
public class SkillManager : Singleton<SkillManager> {
	private SkillCollision m_SkillCollision;
	/// <summary>
	/// Indexed by the integer value of WeaponParameter.TYPE, matching the five paths below; slots 0
	/// and 4 load the same prefab but get separate instances.
	/// </summary>
	private SpecialCollision[] m_SpecialCollision = new SpecialCollision[5];
	private SkillHitCircle m_HitCircle;
	
	private string[] m_SpecialCollisionPath = {
		"Prefabs/Battle/Collision/SkillCollision"		, //Sword
		"Prefabs/Battle/Collision/SpecialHammerCollision"	, //Hammmer
		"Prefabs/Battle/Collision/SpecialLanceCollision"	, //Lance
		"Prefabs/Battle/Collision/SpecialRodCollision"	, //Rod
		"Prefabs/Battle/Collision/SkillCollision"		, //Hermit
	};
	
	protected override void Initialize() {
	}
	
	int StringToHash(string skillName)
	{
		return skillName.GetHashCode();
	}
	
	public SkillCollision GetCacheCollision(){
		if(m_SkillCollision == null){
			GameObject prefab_collision = Instantiate (Resources.Load ("Prefabs/Battle/Collision/SkillCollision")) as GameObject;
			m_SkillCollision = prefab_collision.GetComponent<SkillCollision> ();
		}
		return m_SkillCollision;
	}
	
	public T GetSpecialCollision<T>(WeaponParameter.TYPE type) where T:Component{
		// A type value outside 0 to 4 throws IndexOutOfRangeException here.
		if (m_SpecialCollision[(int)type] == null)
		{
			GameObject prefab_collision = Instantiate(Resources.Load(m_SpecialCollisionPath[(int)type])) as GameObject;
			// The component is looked up as T, stored as SpecialCollision, and cast back to T on
			// return.
			m_SpecialCollision[(int)type] = prefab_collision.GetComponent<T>() as SpecialCollision;
		}
		Debug.Log((int)type);
		return m_SpecialCollision[(int)type] as T;
	}
	
	public SkillHitCircle GetHitCircle(){
		if (m_HitCircle == null){
			GameObject prefab_collision = Instantiate (Resources.Load ("Prefabs/UI/SkillHitCircle")) as GameObject;
			m_HitCircle = prefab_collision.GetComponent<SkillHitCircle>();
			// The circle starts hidden until a caller activates it.
			m_HitCircle.setActive(false);
		}
		return m_HitCircle;
	}
	
	
}
