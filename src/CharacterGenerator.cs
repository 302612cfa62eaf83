/*
 * Builds a character at runtime by cloning a skeleton prefab under this object, loading body and
 * head parts as CharacterElement entries, and merging their skinned meshes, materials and bones
 * into one SkinnedMeshRenderer on the clone. Intiialize must run before any build: each Generate
 * overload calls it, and Reset tears the clone down so the next call makes a fresh one. During a
 * build, particle effects from the parts are attached to named bones. Their start sizes are
 * recorded so Update can rescale them to the bones' world scale. Eye blinking is a coroutine that
 * shifts the eye material's texture offset, using a per-face table chosen by FaceId and the eye
 * type.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterGenerator : MonoBehaviour
{
	/// <summary>
	/// Indexes into m_Elements; MAX_NUM is the array length and the loop bound in Generate, so a
	/// new part has to be placed before it.
	/// </summary>
	public enum PARTS_INDEX
	{
		BODY = 0,
		HEAD,
		MAX_NUM,
	}
	public struct CharacterBounds
	{
		public Vector3 min;
		public Vector3 max;
	}
	#region Initialize
	/// <summary>
	/// Builds the skeleton clone as soon as the component wakes, so the weapon nulls and Head are
	/// found before any Generate call.
	/// </summary>
	void Awake()
	{
		Intiialize();
	}
	#endregion

	#region OldParameter

	/// <summary>
	/// Exact transform names searched in the cloned skeleton; a bone with a different name leaves
	/// the matching accessor null.
	/// </summary>
	private static readonly string WEAPON_R_NULL_NAME = "Wep_null_R";
	private static readonly string WEAPON_L_NULL_NAME = "Wep_null_L";
	private static readonly string HEAD_NAME = "Head";
	public static readonly string UIPlayerPrefabPath = "Prefabs/UI/UIPlayer";

	private Transform m_RightWeaponNull;
	private Transform m_LeftWeaponNull;
	private Transform m_Head;

	/// <summary>
	/// Guards Intiialize so the skeleton is cloned once; only Reset sets it back to false.
	/// </summary>
	private bool m_Initialize = false;
	private bool m_IsMan = true;
	/// <summary>
	/// One slot per PARTS_INDEX value; a null slot is skipped when meshes are combined.
	/// </summary>
	private CharacterElement[] m_Elements = new CharacterElement[(int)PARTS_INDEX.MAX_NUM];
	private SkinnedMeshRenderer m_MeshRenderer;
	private GameObject m_SkeletonClone;
	[SerializeField]
	public Shader m_MetalFadeShader;

	[SerializeField]
	private GameObject m_SkeletonPrefab;
	[SerializeField]
	private CharacterBoneInfo m_BoneInfo;
	#endregion


	/// <summary>
	/// Runs once until Reset. It fills the eye offset table and clones m_SkeletonPrefab under this
	/// object with a cleared local transform. It then adds the SkinnedMeshRenderer that Generate
	/// fills and finds the weapon nulls and head by name. If several transforms share one of those
	/// names, the last one visited wins. If Instantiate yields null, m_Initialize still becomes
	/// true and these fields stay unset.
	/// </summary>
	void Intiialize()
	{
		if( !m_Initialize ) {
			InitEyetextureOffset();
			m_Initialize = true;

			m_SkeletonClone = Instantiate( m_SkeletonPrefab ) as GameObject;
			if( m_SkeletonClone != null ) {
				m_SkeletonClone.transform.parent = gameObject.transform;
				m_SkeletonClone.transform.ClearLocal();
				m_MeshRenderer = m_SkeletonClone.AddComponent<SkinnedMeshRenderer>();

				Transform[] transform_array = m_SkeletonClone.GetComponentsInChildren<Transform>();
				foreach( var item in transform_array ) {
					if( item.name == WEAPON_R_NULL_NAME ) {
						m_RightWeaponNull = item;
						continue;
					} else if( item.name == WEAPON_L_NULL_NAME ) {
						m_LeftWeaponNull = item;
						continue;
					} else if( item.name == HEAD_NAME ) {
						m_Head = item;
						continue;
					}
				}
			}
		}
	}


	/// <summary>
	/// Tears down the current skeleton so the next Intiialize clones a new one; m_MeshRenderer
	/// keeps pointing at the destroyed clone's renderer until then.
	/// </summary>
	public void Reset()
	{
		m_Initialize = false;
		// Reset运动状态
		Animator animator = m_SkeletonClone != null ? m_SkeletonClone.GetComponent<Animator>() : null;
		if( animator != null ) {
			animator.runtimeAnimatorController = null;
		}
		// 摧毁老骨骼
		if( m_SkeletonClone != null ) {
			// Destroy takes effect at the end of the frame, so detaching first keeps the old
			// skeleton out of child searches made later in the same frame.
			m_SkeletonClone.transform.parent = null;
			Destroy( m_SkeletonClone );
			m_SkeletonClone = null;
		}
	}

	/// <summary>
	/// Path-based build: loads body and head by resource path and merges them, with no weapon, no
	/// FaceId update and no blinking.
	/// </summary>
	public GameObject Generate( string body_path, string head_path )
	{
		Intiialize();

		// Load基础骨骼和顶点信息
		m_Elements[(int)PARTS_INDEX.BODY] = new CharacterElement( body_path );
		m_Elements[(int)PARTS_INDEX.HEAD] = new CharacterElement( head_path );

		// 组合骨骼到SKinnedMeshRenderer
		GameObject obj = Generate();
		return( obj );
	}

	/// <summary>
	/// Starts blinking only when the object is active, an eye type is set (not -1), FaceId has a
	/// row in the offset table and the eye type indexes into that row. With three offsets per face,
	/// m_EyeType 0 to 2 pass. Each call starts another Blink coroutine; the object-based Generate
	/// stops earlier ones with StopAllCoroutines.
	/// </summary>
	public void StartBlink()
	{
		if( !gameObject.activeInHierarchy ) {
			return;
		}
		if( m_EyeType == -1 ) {
			return;
		}
		if( !m_EyeTextureOffset.ContainsKey( m_FaceId ) ) {
			return;
		}
		if( m_EyeTextureOffset[m_FaceId].Length <= m_EyeType ) {
			return;
		}

		if( GUIManager.I ) {
			// 如果是EditorScene的话没有GUIManager,所以不需要眨眼
			EnableEyeBlinking = true;
			StartCoroutine( Blink() );
		}
	}

	/// <summary>
	/// The running Blink coroutine keeps going but holds the eye at its base offset every frame;
	/// the offset table is rebuilt from its fixed values.
	/// </summary>
	public void PauseBlink()
	{
		EnableEyeBlinking = false;
		InitEyetextureOffset();
	}


	public void RestartBlink()
	{
		EnableEyeBlinking = true;
	}

	/// <summary>
	/// Returns the first material whose name contains "eye", or null. Reading Renderer.materials
	/// gives per-renderer instances, so offsets set on it affect only this character.
	/// </summary>
	Material GetEyeMaterialNo()
	{
		for( int i = 0; i < m_MeshRenderer.materials.Length; i++ ) {
			if( m_MeshRenderer.materials[i].name.Contains( "eye" ) ) {
				return m_MeshRenderer.materials[i];
			}
		}
		return null;
	}

	public bool EnableEyeBlinking
	{
		get;
		private set;
	}

	/// <summary>
	/// After a random 0 to 3 second delay, loops forever. While enabled, it lowers the eye offset
	/// by 0.125 in y for 0.1 seconds, restores it, then waits 3 seconds; while disabled, it
	/// reapplies the base offset every frame. For face m1 with eye type 1 the base is (0.375, 0)
	/// and the blink offset is (0.375, -0.125). The offset is looked up on each pass, so SetEyeType
	/// changes apply on the next cycle.
	/// </summary>
	public IEnumerator Blink()
	{
		Material eye_material = GetEyeMaterialNo();
		if( eye_material != null ) {
			float wait_time = UnityEngine.Random.Range( 0.0f, 3.0f );
			yield return new WaitForSeconds( wait_time );
			if( 0 <= m_EyeType ) {
				while( true ) {
					if( EnableEyeBlinking ) {
						var offset = m_EyeTextureOffset[m_FaceId][m_EyeType];
						offset.y -= 0.125f;
						eye_material.SetTextureOffset( "_MainTex", offset );
						yield return new WaitForSeconds( 0.1f );
						eye_material.SetTextureOffset( "_MainTex", m_EyeTextureOffset[m_FaceId][m_EyeType] );
						yield return new WaitForSeconds( 3.0f );
					} else {
						eye_material.SetTextureOffset( "_MainTex", m_EyeTextureOffset[m_FaceId][m_EyeType] );
						yield return null;
					}
				}
			}
		}
	}

	// 根据传入的Object生成,从资源ID指定的生成Primitive。
	public GameObject Generate( UnityEngine.Object body, UnityEngine.Object head, UnityEngine.Object weapon, bool enable_eye_animation = true )
	{
		// Stops any Blink coroutine from the previous build before the eye material is replaced.
		StopAllCoroutines();

		GameObject weapon_obj = weapon as GameObject;
		GameObject head_obj = head as GameObject;
		GameObject body_obj = body as GameObject;

		if( head_obj != null ) {
			// A head name containing _f1_, _f2_ or _f3_ marks the character as not a man; this
			// method only ever clears the flag.
			if( head_obj.name.Contains( "_f1_" ) || head_obj.name.Contains( "_f2_" ) || head_obj.name.Contains( "_f3_" ) ) {
				m_IsMan = false;
			}
		}

		// FaceId is the two characters at index 2 and 3 of the head name; a name with f2 there
		// selects the f2 row of the eye offset table. Names shorter than four characters make
		// Substring throw.
		m_FaceId = head_obj.name.Substring( 2, 2 );
		Intiialize();

		// 读取骨骼和Mesh
		m_Elements[(int)PARTS_INDEX.BODY] = new CharacterElement( body_obj );
		m_Elements[(int)PARTS_INDEX.HEAD] = new CharacterElement( head_obj );

		// 组合骨骼到SKinnedMeshRenderer
		GameObject obj = Generate();

		// 生成武器
		GenerateWeapon( obj, weapon_obj );

		if( enable_eye_animation ) {
			StartBlink();
		}

		return( obj );
	}

	public GameObject GenerateWithAsseBundle( AssetBundle bodyAsset, AssetBundle headAsset, AssetBundle weaponAsset, bool enable_eye_animation = true )
	{
		// Passes each bundle's mainAsset, so all three bundles must be non-null.
		return Generate( bodyAsset.mainAsset, headAsset.mainAsset, weaponAsset.mainAsset, enable_eye_animation );
	}

	/// <summary>
	/// Returns early without a weapon. The WeaponControl is taken from the generated character, or
	/// else from anywhere under this object's parent; with neither, no weapon is made. The weapon
	/// is attached to the right weapon null of the CharacterGenerator on generateCharacter.
	/// </summary>
	public void GenerateWeapon( GameObject generateCharacter, UnityEngine.Object weaponAsset )
	{
		if( weaponAsset == null ) {
			// 有没有武器的时候正常生成以便制作动作
			return;
		}
		var wc = generateCharacter.GetComponent<WeaponControl>();
		if( wc == null ) {
			if( transform.parent == null ) {
				return;
			}
			wc = transform.parent.GetComponentInChildren<WeaponControl>();
			if( wc == null ) {
				return;
			}
		}
		wc.CreateWeapon( weaponAsset, generateCharacter.GetComponent<CharacterGenerator>().RightWeaponNull );
	}

	public void GenerateWeapon( GameObject generateCharacter, AssetBundle weaponAsset )
	{
		GenerateWeapon( generateCharacter, weaponAsset.mainAsset );
	}

	/// <summary>
	/// Looks only on this object, not under the parent as GenerateWeapon does; returns null without
	/// a WeaponControl.
	/// </summary>
	public GameObject GetWeaponObject()
	{
		var wc = GetComponent<WeaponControl>();
		if( wc != null ) {
			return wc.Weapon;
		}

		return( null );
	}

	/// <summary>
	/// Merges every loaded part into m_MeshRenderer and returns this object. Particle systems left
	/// on the skeleton from a previous build are destroyed first. For each part, one
	/// CombineInstance is made per submesh. For each of these, the part's bone names are matched
	/// against all transforms under this object, inactive ones included, taking the first match and
	/// skipping names with no match. Effects keyed by bone name are then copied onto those bones,
	/// and the part's source object is destroyed.
	/// </summary>
	public GameObject Generate()
	{
		// Replaced on every build; ResizeEffect reads it each frame.
		effect_startsize = new Dictionary<int, float>();
		if( m_SkeletonClone != null ) {
			var clone = SkeletonClone.GetComponentsInChildren<ParticleSystem>();
			for( int i = 0; i < clone.Length; ++i ) {
				if( clone[i] != null ) {
					Destroy( clone[i].gameObject );
				}
			}
		}

		Intiialize();
		List<CombineInstance> combineInstances = new List<CombineInstance>();
		List<Material> materials = new List<Material>();
		List<Transform> bones = new List<Transform>();

		// Collected once before the loop, so transforms added during it, such as attached effects,
		// are not searched as bones.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>( true );
		Transform root = gameObject.transform;

		for( int i = 0; i < ( int )PARTS_INDEX.MAX_NUM; i++ ) {
			var element = m_Elements[i];
			if( element == null ) {
				continue;
			}

			SkinnedMeshRenderer smr = element.GetSkinnedMeshRenderer();
			materials.AddRange( smr.sharedMaterials );

			// サブメッシュの数だけCombine用の情報を作る
			for( int j = 0; j < smr.sharedMesh.subMeshCount; j++ ) {
				CombineInstance ci;
				ci = new CombineInstance();
				ci.mesh = smr.sharedMesh;
				ci.subMeshIndex = j;
				combineInstances.Add( ci );

				foreach( var name in element.GetBoneNames() ) {
					foreach( var find in transforms ) {
						if( find.name != name ) {
							continue;
						}
						bones.Add( find );
						break;
					}
				}
			}

			foreach( var kvp in element.EffectDict ) {
				// Searches only the bones gathered so far, so an effect keyed to a bone that no
				// part has named is skipped.
				var effect_bone = bones.Find( b => b.gameObject.name == kvp.key );
				if( effect_bone != null ) {
					GameObject attach_obj = Instantiate( kvp.value ) as GameObject;
					if( attach_obj != null ) {
						attach_obj.transform.parent = effect_bone;
						Transform tbl = attach_obj.transform;
						// The copy keeps the source's local position and rotation, now relative to
						// its new bone parent.
						Transform tgt = kvp.value.transform;
						if( tbl != null && tgt != null ) {
							tbl.localPosition = tgt.localPosition;
							tbl.localRotation = tgt.localRotation;
						}
					}
				}
			}

			element.DestroyObj();

			// Cleared and refilled for each part, so after the loop it holds the start size of
			// every particle system then under the skeleton, keyed by instance ID.
			effect_startsize.Clear();

			var effects = SkeletonClone.GetComponentsInChildren<ParticleSystem>();
			foreach( var effect in effects ) {
				if( effect != null ) {
					effect_startsize.Add( effect.GetInstanceID(), effect.startSize );
				}
			}
		}

		m_MeshRenderer.sharedMesh = new Mesh();
		// mergeSubMeshes false keeps one submesh per CombineInstance, in the same order as the
		// collected materials; useMatrices false ignores the CombineInstance transforms.
		m_MeshRenderer.sharedMesh.CombineMeshes( combineInstances.ToArray(), false, false );
		m_MeshRenderer.bones = bones.ToArray();
		m_MeshRenderer.sharedMaterials = materials.ToArray();
		m_MeshRenderer.gameObject.SetLayer( Define.LAYER_CHARACTER );

		foreach( var m in m_MeshRenderer.sharedMaterials ) {
			// Reassigns each material's shader to the one Shader.Find returns for the same name.
			m.shader = Shader.Find( m.shader.name );
		}

		return gameObject;
	}

	/// <summary>
	/// Resets each effect's local scale to one, then sets its start size to the recorded size times
	/// the mean of its world x and y scale. For a recorded size of 2 and a world scale of (0.5,
	/// 0.5, 1), the new start size is 1. Effects not recorded at build time keep their size, and
	/// the write is skipped when the value is unchanged.
	/// </summary>
	public void ResizeEffect()
	{
		var effects = SkeletonClone.GetComponentsInChildren<ParticleSystem>();
		var arm_transform = SkeletonClone.transform;
		foreach( var effect in effects ) {
			if( effect == null ) {
				continue;
			}

			effect.transform.localScale = Vector3.one;
			int id = effect.GetInstanceID();

			if( !effect_startsize.ContainsKey( id ) ) {
				continue;
			}
			var scale = effect.transform.lossyScale;
			float newSize = effect_startsize[id] * ( scale.x + scale.y ) / 2.0f;
			if( Mathf.Abs( effect.startSize - newSize ) > float.Epsilon ) {
				effect.startSize = newSize;
			}
		}
	}

	void Update()
	{
		// ResizeEffect runs only while a skeleton clone exists, which is between Intiialize and
		// Reset.
		if( SkeletonClone != null ) {
			ResizeEffect();
		}
	}

	// weapon_typeに対応した運動を設定
	public void SetMotion( WeaponParameter.TYPE weapon_type )
	{
		// Needs a skeleton clone; the weapon type's integer value indexes CharacterManager's
		// controller array.
		Animator animator = m_SkeletonClone.GetComponent<Animator>();
		if( animator != null ) {
			animator.runtimeAnimatorController = CharacterManager.I.WeaponAnimationController[(int)weapon_type];
		}
	}

	// 引数の運動を設定
	public void SetMotion( RuntimeAnimatorController controller )
	{
		Animator animator = m_SkeletonClone.GetComponent<Animator>();
		if( animator != null ) {
			animator.runtimeAnimatorController = controller;
		}
	}

	/// <summary>
	/// Only fills the slot; the mesh is merged on the next Generate call.
	/// </summary>
	public void LoadModel( string path, PARTS_INDEX index )
	{
		m_Elements[(int)index] = new CharacterElement( path );
	}

	#region Accessor
	public Transform RightWeaponNull { get { return m_RightWeaponNull; } }
	public Transform LeftWeaponNull { get { return m_LeftWeaponNull; } }
	public Transform Head { get { return m_Head; } }
	public bool IsMan { get { return m_IsMan; } }
	public CharacterElement[] Elements { get { return m_Elements; } }
	/// <summary>
	/// Setting this changes where Generate writes the combined mesh, bones and materials.
	/// </summary>
	public SkinnedMeshRenderer MeshRenderer { get { return m_MeshRenderer; } set { m_MeshRenderer = value; } }
	public GameObject SkeletonClone { get { return m_SkeletonClone; } }
	#endregion

	#region FaceOperation
	/// <summary>
	/// Clears before adding because Dictionary.Add throws on an existing key, and PauseBlink calls
	/// this again. Each face maps to three base offsets indexed by eye type.
	/// </summary>
	void InitEyetextureOffset()
	{
		m_EyeTextureOffset.Clear();
		m_EyeTextureOffset.Add( "m1", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( 0.750f, 0.0f )
	} );
		m_EyeTextureOffset.Add( "m2", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( 0.750f, 0.0f )
	} );
		m_EyeTextureOffset.Add( "m3", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( -0.250f,-0.5f ) // 拡大0.75倍されたのでここだけ特殊(微妙に縦にずれてるのでそれのための対処)
	} );
		m_EyeTextureOffset.Add( "f1", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( 0.750f, 0.0f )
	} );
		m_EyeTextureOffset.Add( "f2", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( 0.750f, 0.0f )
	} );
		m_EyeTextureOffset.Add( "f3", new Vector2[] { 
		new Vector2( 0.000f, 0.0f ),
		new Vector2( 0.375f, 0.0f ),
		new Vector2( -0.250f,-0.5f ) // 拡大0.75倍されたのでここだけ特殊(微妙に縦にずれてるのでそれのための対処)
	} );
	}

	public string FaceId { get { return m_FaceId; } }

	/// <summary>
	/// eye is one-based: 1 gives eye type 0, and 0 gives -1, which StartBlink treats as no
	/// blinking. With refresh, the base offset is applied at once, which needs FaceId set and an
	/// in-range eye type.
	/// </summary>
	public void SetEyeType( bool isMan, int eye, bool refresh = false )
	{
		m_EyeType = eye - 1;
		if( refresh ) {
			Material material = GetEyeMaterialNo();
			if( material ) {
				Vector2 offset = m_EyeTextureOffset[m_FaceId][m_EyeType];
				material.SetTextureOffset( "_MainTex", offset );
			}
		}
	}
	#endregion
	/// <summary>
	/// Adds up the world-space min and max corners of every renderer under this object; with no
	/// renderers both stay zero.
	/// </summary>
	public CharacterBounds GetMeshBounds()
	{
		var bounds = new CharacterBounds();
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach( var renderer in renderers ) {
			bounds.min += renderer.bounds.min;
			bounds.max += renderer.bounds.max;
		}
		return bounds;

	}
	#region OldParameter

	string m_FaceId = null;

	[SerializeField]
	int m_EyeType = 0;

	Vector3 old_scale = Vector3.one;
	Dictionary<string, Vector2[]> m_EyeTextureOffset = new Dictionary<string, Vector2[]>();
	#endregion

	private Dictionary<int, float> effect_startsize = new Dictionary<int, float>();
}
