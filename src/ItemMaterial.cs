/*
 * Builds an item's 3D model from its material type and rarity. Lookup tables map each pair to
 * model, collider and shader names, and Commit uses them to clear the locator's children, load and
 * attach the model and collider prefabs, apply a shader, set the layer and activate the object.
 * Awake fills the tables, so Commit only works after Awake. Start calls Commit once, and callers
 * can change MaterialType, Rarity, grayScale or the layer and call Commit again to rebuild. While
 * active, the object hides itself once it falls below y -1000, and it reports collisions through
 * the delegate set by SetOnCollidedDelegate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <exclude/>
public class ItemMaterial : MonoBehaviour {

	/// <summary>
	/// Together with m_Rarity, this selects every resource name Commit loads; a change takes effect
	/// only at the next Commit.
	/// </summary>
	[SerializeField]
	private MATERIAL_TYPE 	m_MaterialType;

	[SerializeField]
	private RARITY_TYPE		m_Rarity;

	/// <summary>
	/// When true, Commit loads the grayscale shader from Resources instead of looking up the normal
	/// shader with Shader.Find.
	/// </summary>
	public bool grayScale;

	/// <summary>
	/// Parent of the spawned model and collider. If none is assigned, Init takes the first child
	/// transform, and every Commit destroys its children.
	/// </summary>
	[SerializeField]
	private Transform 		m_Locator;

	/// <summary>
	/// Assigned to every collider found under the spawned collider object.
	/// </summary>
	[SerializeField]
	private PhysicMaterial physicMaterial;

	/// <summary>
	/// Current spawned model and collider; Init sets both back to null before new ones are created.
	/// </summary>
	GameObject 				m_ModelInstance = null;

	GameObject 				m_ColliderObj = null;

	/// <summary>
	/// Material type to rarity to the prefab name under Resources "Model/Item/". Commit rejects any
	/// type or rarity missing here, so this table decides which combinations can be built.
	/// </summary>
	Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>	m_ModelNames;

	/// <summary>
	/// Collider names for types that use one collider for every rarity; Commit checks this table
	/// first.
	/// </summary>
	Dictionary<MATERIAL_TYPE, string>	m_ColliderNames;

	/// <summary>
	/// Per-rarity collider names, used only when m_ColliderNames lacks the type.
	/// </summary>
	Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>	m_EachRarityColliderNames;

	/// <summary>
	/// Used when grayScale is off and m_EachRarityNormalShaderNames has no entry for the material
	/// type.
	/// </summary>
	Dictionary<RARITY_TYPE, string>		m_NormalShaderNames;

	/// <summary>
	/// Names of shader assets loaded from Resources "Shaders/" when grayScale is on.
	/// </summary>
	Dictionary<RARITY_TYPE, string>		m_GrayScaleShaderNames;

	/// <summary>
	/// Per-material override of m_NormalShaderNames; Commit checks it first.
	/// </summary>
	Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>	m_EachRarityNormalShaderNames;

	/// <summary>
	/// Layer applied during Commit; it must be set through RegistLayer before Commit to take
	/// effect.
	/// </summary>
	LayerMaskDef 						m_Mask;

	private Action<GameObject> onCollided;

	/// <summary>
	/// 素マテリアルモデル取得情報を初期化
	/// </summary>
	void	Awake()
	{
		// 素マテリアルごとのリソース取得用辞書
		m_ModelNames = new Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>();
		// Each material lists the same six rarities, C to LE, so the rarity check in Commit passes
		// for any of them.
		m_ModelNames.Add( MATERIAL_TYPE.WOOD,
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "wood_00" },
                                                                  { RARITY_TYPE.B, "wood_01" },
                                                                  { RARITY_TYPE.A, "wood_02" },
                                                                  { RARITY_TYPE.S, "wood_03" },
                                                                  { RARITY_TYPE.SS, "wood_04" },
                                                                  { RARITY_TYPE.LE, "wood_05" },
                        } );
		m_ModelNames.Add (MATERIAL_TYPE.CRYSTAL, 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "crystal_00" },
                                                                  { RARITY_TYPE.B, "crystal_01" },
                                                                  { RARITY_TYPE.A, "crystal_02" },
                                                                  { RARITY_TYPE.S, "crystal_03" },
                                                                  { RARITY_TYPE.SS, "crystal_04" },
                                                                  { RARITY_TYPE.LE, "crystal_05" },
                        } );
		m_ModelNames.Add (MATERIAL_TYPE.BONE , 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "bone_00" },
                                                                  { RARITY_TYPE.B, "bone_01" },
                                                                  { RARITY_TYPE.A, "bone_02" },
                                                                  { RARITY_TYPE.S, "bone_03" },
                                                                  { RARITY_TYPE.SS, "bone_04" },
                                                                  { RARITY_TYPE.LE, "bone_05" },
                        } );
		m_ModelNames.Add (MATERIAL_TYPE.IRON , 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "aion_00" },
                                                                  { RARITY_TYPE.B, "aion_01" },
                                                                  { RARITY_TYPE.A, "aion_02" },
                                                                  { RARITY_TYPE.S, "aion_03" },
                                                                  { RARITY_TYPE.SS, "aion_04" },
                                                                  { RARITY_TYPE.LE, "aion_05" },
                        } );
		m_ModelNames.Add (MATERIAL_TYPE.DARKSTONE, 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "darklight_00" },
                                                                  { RARITY_TYPE.B, "darklight_01" },
                                                                  { RARITY_TYPE.A, "darklight_02" },
                                                                  { RARITY_TYPE.S, "darklight_03" },
                                                                  { RARITY_TYPE.SS, "darklight_04" },
                                                                  { RARITY_TYPE.LE, "darklight_05" },
                        } );
		// ORB and INGOT have only three prefabs: S, SS and LE reuse the C, B and A models.
		m_ModelNames.Add (MATERIAL_TYPE.ORB, 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "orb_01" },
                                                                  { RARITY_TYPE.B, "orb_02" },
                                                                  { RARITY_TYPE.A, "orb_03" },
                                                                  { RARITY_TYPE.S, "orb_01" },
                                                                  { RARITY_TYPE.SS, "orb_02" },
                                                                  { RARITY_TYPE.LE, "orb_03" },
                        } );
		m_ModelNames.Add (MATERIAL_TYPE.INGOT, 
                          new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "ingot_00" },
                                                                  { RARITY_TYPE.B, "ingot_01" },
                                                                  { RARITY_TYPE.A, "ingot_02" },
                                                                  { RARITY_TYPE.S, "ingot_00" },
                                                                  { RARITY_TYPE.SS, "ingot_01" },
                                                                  { RARITY_TYPE.LE, "ingot_02" },
                        } );

		// 素マテリアルごとのコライダー取得リソース名辞書
		m_ColliderNames = new Dictionary<MATERIAL_TYPE, string>() { { MATERIAL_TYPE.WOOD, "item_collider_wood" },
                                                                     { MATERIAL_TYPE.CRYSTAL, "item_collider_crystal" },
                                                                     { MATERIAL_TYPE.BONE, "item_collider_bone" },
                                                                     { MATERIAL_TYPE.IRON, "item_collider_iron" },
                                                                     { MATERIAL_TYPE.DARKSTONE, "item_collider_darkstone" },
                                                                     { MATERIAL_TYPE.ORB, "item_collider_orb" },
		};

		// 素マテリアルごとのコライダー取得リソース名辞書
		m_EachRarityColliderNames = new Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>();
		// Only INGOT is listed here, and it is absent from m_ColliderNames, so its collider comes
		// from this table; S, SS and LE reuse the C, B and A colliders.
		m_EachRarityColliderNames.Add( MATERIAL_TYPE.INGOT,
                                       new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "item_collider_ingot_00" },
                                                                               { RARITY_TYPE.B, "item_collider_ingot_01" },
                                                                               { RARITY_TYPE.A, "item_collider_ingot_02" },
                                                                               { RARITY_TYPE.S, "item_collider_ingot_00" },
                                                                               { RARITY_TYPE.SS, "item_collider_ingot_01" },
                                                                               { RARITY_TYPE.LE, "item_collider_ingot_02" },
                        } );

		// レアリティごとのシェーダー名辞書
		m_NormalShaderNames = new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "Unlit/Texture" },
                                                                      { RARITY_TYPE.B, "Unlit/Texture" },
                                                                      { RARITY_TYPE.A, "Reflective/Diffuse" },
                                                                      { RARITY_TYPE.S, "Reflective/Diffuse" },
                                                                      { RARITY_TYPE.SS, "Reflective/Diffuse" },
                                                                      { RARITY_TYPE.LE, "Reflective/Diffuse" },
		};

		// レアリティごとのグレースケールシェーダー名辞書
		m_GrayScaleShaderNames = new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "Mobile-DiffuseGrayScaled" },
                                                                          { RARITY_TYPE.B, "Mobile-DiffuseGrayScaled" },
                                                                          { RARITY_TYPE.A, "Mobile-DiffuseGrayScaled" },
                                                                          { RARITY_TYPE.S, "Mobile-DiffuseGrayScaled" },
                                                                          { RARITY_TYPE.SS, "Mobile-DiffuseGrayScaled" },
                                                                          { RARITY_TYPE.LE, "Mobile-DiffuseGrayScaled" },
		};

		// レアリティごとのシェーダー名辞書
		m_EachRarityNormalShaderNames = new Dictionary<MATERIAL_TYPE, Dictionary<RARITY_TYPE, string>>();
		// ORB uses Reflective/Diffuse at every rarity, while other materials use Unlit/Texture at
		// C and B.
		m_EachRarityNormalShaderNames.Add ( MATERIAL_TYPE.ORB,
                                             new Dictionary<RARITY_TYPE, string>() { { RARITY_TYPE.C, "Reflective/Diffuse" },
                                                                                     { RARITY_TYPE.B, "Reflective/Diffuse" },
                                                                                     { RARITY_TYPE.A, "Reflective/Diffuse" },
                                                                                     { RARITY_TYPE.S, "Reflective/Diffuse" },
                                                                                     { RARITY_TYPE.SS, "Reflective/Diffuse" },
                                                                                     { RARITY_TYPE.LE, "Reflective/Diffuse" },
		} );

    }

	void	Start()
	{
		// Running here guarantees that Awake has already filled the lookup tables.
		Commit ();
	}

	void Update()
	{
		//アイテムの花吹雪から一定値下までオブジェクトが落ちたら非表示にする。
		//とりあえず-1000に設定。
		if(transform.position.y < -1000.0f)
		{
			// Once inactive, Update stops running, so the check ends until something reactivates
			// the object; Commit does this.
			this.gameObject.SetActive(false);
		}
	}

	public	void	Init()
	{
		// With no serialized locator, the first direct child becomes the locator.
		if ( m_Locator == null )
		{
			foreach ( Transform child in transform )
			{
				if ( child.Equals( transform ) )
				{
					continue;
				}

				m_Locator = child;
				break;
			}
		}

		// Iterating backward keeps the remaining indices valid as children are removed.
		// DestroyImmediate removes them at once, so the old instances are gone before Commit adds
		// new ones and applies layers.
		for ( int i = m_Locator.childCount - 1; i >= 0; i-- )
		{
			DestroyImmediate( m_Locator.GetChild( i ).gameObject );
		}

		m_ModelInstance = null;
		m_ColliderObj = null;
	}

	public	void	Commit()
	{
		// Validation runs before Init, so an unknown type or rarity logs an error and leaves the
		// existing model untouched.
		if ( !m_ModelNames.ContainsKey( MaterialType ) )
		{
			Debug.LogError( "Don't know MaterialType : " + MaterialType );
			return;
		}

		if ( !m_ModelNames[ MaterialType ].ContainsKey( Rarity ) )
		{
			Debug.LogError( "Don't know Rarity : " + Rarity );
			return;
		}

		Init();

		string		colliderName = string.Empty;

		// The shared collider table wins. Any type in m_ModelNames must also appear in one of the
		// two collider tables, because the per-rarity indexer throws for a missing key.
		if ( m_ColliderNames.ContainsKey( MaterialType ) )
		{
			colliderName = m_ColliderNames[ MaterialType ];
		}
		else
		{
			colliderName = m_EachRarityColliderNames[ MaterialType ][ Rarity ];
		}

		if ( string.IsNullOrEmpty( colliderName ) )
		{
			Debug.LogError( "Don't know ColliderType : " + MaterialType );
			return;
		}

		// Example: WOOD at rarity A loads "Model/Item/wood_02" and
		// "Model/Item/collider/item_collider_wood". A resource that fails to load gives null, and
		// that part is skipped below.
		GameObject 		modelPrefab = Resources.Load( "Model/Item/" + m_ModelNames[ MaterialType ][ Rarity ] ) as GameObject;
		GameObject		colliderPrefab = Resources.Load( "Model/Item/collider/" + colliderName ) as GameObject;
		Shader			shader;
		// Example: ORB at C without grayscale gets Reflective/Diffuse from the override, while
		// WOOD at C gets Unlit/Texture.
		if ( !grayScale )
		{
			if ( m_EachRarityNormalShaderNames.ContainsKey( MaterialType ) )
			{
				shader = Shader.Find( m_EachRarityNormalShaderNames[ MaterialType ][ Rarity ] );
			}
			else
			{
				shader = Shader.Find( m_NormalShaderNames[ Rarity ] );
			}
		}
		else
		{
			shader = Resources.Load( "Shaders/" + m_GrayScaleShaderNames[ Rarity ] ) as Shader;
		}

		if ( modelPrefab != null )
		{
			m_ModelInstance = Instantiate( modelPrefab ) as GameObject;

			if ( m_ModelInstance != null )
			{
				if ( m_Locator != null )
				{
					m_ModelInstance.transform.parent = m_Locator;
				}
				else
				{
					m_ModelInstance.transform.parent = this.transform;
				}

				// Resetting the local transform makes placement depend only on the parent and
				// overrides the prefab root's own position, scale and rotation.
				m_ModelInstance.transform.localPosition = UnityEngine.Vector3.zero;
				m_ModelInstance.transform.localScale = UnityEngine.Vector3.one;
				m_ModelInstance.transform.localRotation = Quaternion.identity;

				// Setting the shader on material gives this instance its own copy, so other
				// objects using the same material are not changed.
				m_ModelInstance.renderer.material.shader = shader;
			}
		}

		if ( colliderPrefab != null )
		{
			m_ColliderObj = Instantiate( colliderPrefab ) as GameObject;

			if ( m_ColliderObj != null )
			{
				if ( m_Locator != null )
				{
					m_ColliderObj.transform.parent = m_Locator;
				}
				else
				{
					m_ColliderObj.transform.parent = this.transform;
				}

				m_ColliderObj.transform.localPosition = UnityEngine.Vector3.zero;
				m_ColliderObj.transform.localScale = UnityEngine.Vector3.one;
				m_ColliderObj.transform.localRotation = Quaternion.identity;

				// GetComponentsInChildren includes colliders on the collider object itself as well
				// as on its descendants.
				foreach( Collider itemCollider in m_ColliderObj.GetComponentsInChildren<Collider>())
				{
					itemCollider.material = physicMaterial;
				}
			}
		}

		// Runs after the new instances are attached, so it covers the rebuilt hierarchy; only
		// direct children of this object are passed to SetLayer.
		foreach ( Transform child in transform )
		{
			child.gameObject.SetLayer ( m_Mask );
		}

		// Reactivates the object, which undoes the hiding done by Update after a fall.
		gameObject.SetActive ( true );
	}

	/// <summary>
	/// レイヤーの指定
	/// </summary>
	/// <param name="mask">Mask.</param>
	public void RegistLayer(LayerMaskDef mask)
	{
		// Stored only; it is applied at the next Commit.
		m_Mask = mask;
	}

	public void SetOnCollidedDelegate(Action<GameObject> onCollided)
	{
		this.onCollided = onCollided;
	}

	void OnCollisionEnter(Collision info)
	{
		if (onCollided != null)
		{
			// Passes this item's own GameObject, not the object it hit.
			onCollided(this.gameObject);
		}
	}

	/// <summary>
	/// Both setters only store the value; nothing is rebuilt until Commit runs.
	/// </summary>
	public MATERIAL_TYPE MaterialType{
		get {
			return m_MaterialType;
		}
		set {
			m_MaterialType = value;
		}
	}
	public RARITY_TYPE Rarity{
		get {
			return m_Rarity;
		}
		set {
			m_Rarity = value;
		}
	}
}
