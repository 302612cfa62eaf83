/*
 * Shows a model of a piece of equipment. SetModelInfo caches a character plus optional replacement
 * weapon, head and body looks. StartLoad then works out each part's path, has ResourceManager load
 * the parts that have a path and, in its callback, either instantiates the weapon alone under this
 * object or hands all three parts to the UIPlayer. SetModelInfo must run before StartLoad, which
 * otherwise only logs and returns. Init clears the last display: it destroys any instantiated
 * weapon, hides the UIPlayer and drops the cached info. The shown root object reaches the caller
 * through onModelLoaded.
 */
using UnityEngine;

using Message;
using static WeaponParameter;
using System.Collections.Generic;

public class EquipmentDetailModel : MonoBehaviour {

	[SerializeField]
	private PrefabLocator _uiPlayerLocator;
	/// <summary>
	/// Resolved through the locator on every access; the same UIPlayer instance is used for
	/// character display, eye type and Init's hiding.
	/// </summary>
	public UIPlayer uiPlayer {
		get {
			return _uiPlayerLocator.GetInstance<UIPlayer>();
		}
	}

	private CharaModel cachedCharaModel	= null;
	private WeaponModel weaponModelToReplace	= null;
	private HeadModel headModelToReplace		= null;
	private BodyModel bodyModelToReplace		= null;

	/// <summary>
	/// Holds only the instantiated weapon from DisplayWeapon; character display reuses uiPlayer, so
	/// Init has nothing else to destroy.
	/// </summary>
	private GameObject	loadedDetailModel	= null;	
	private TYPE weaponMotionType;

	public void Init() {
		// Destroys the weapon shown last time so a new load does not stack a second copy under
		// this transform.
		if (loadedDetailModel != null) {

			Destroy( loadedDetailModel );
			loadedDetailModel = null;
		}

		uiPlayer.gameObject.SetActive( false );

		// Clearing the cached character makes StartLoad refuse to run until SetModelInfo is called
		// again.
		cachedCharaModel		= null;
		weaponModelToReplace	= null;
		headModelToReplace		= null;
		bodyModelToReplace		= null;
	}

	public void SetModelInfo(
		CharaModel charaModelToDisplay,
		WeaponModel weaponModelToReplace,
		HeadModel headModelToReplace,
		BodyModel bodyModelToReplace,
		TYPE weaponMotionType
	) {
		cachedCharaModel		= charaModelToDisplay;
		this.weaponModelToReplace	= weaponModelToReplace;
		this.headModelToReplace		= headModelToReplace;
		this.bodyModelToReplace		= bodyModelToReplace;
		this.weaponMotionType		= weaponMotionType;
	}

	public void StartLoad( EQUIPMENT_TYPE position, LayerMaskDef layer, System.Action<GameObject> onModelLoaded ) {

		// Without a character, the fallbacks below and the gender and face substitutions have no
		// source.
		if ( cachedCharaModel == null ) {
			Debug.Log( "[EquipmentDetailModel] plz call SetModelInfo() before. " );
			return;
		}
		// 装備の見た目を上書き、されていない場合キャラクターに設定されている見た目を用いる.
		WeaponModel weapon	= weaponModelToReplace	!= null ? weaponModelToReplace	: cachedCharaModel.weapon;
		HeadModel head		= headModelToReplace	!= null ? headModelToReplace	: cachedCharaModel.head;
		BodyModel body		= bodyModelToReplace	!= null ? bodyModelToReplace	: cachedCharaModel.body;
		// The face value replaces the "%s" in the head path before that path is used both as the
		// load key and as the key read back in the callback.
		head.model	= SetFaceType( cachedCharaModel, head.model );
		// The body's "%s" is the gender, as in CharaModel.GetBodyModelPath.
		body.model	= body.model.Replace( "%s", cachedCharaModel.IsMan() ? "m" : "f" );
		
		// Only parts with a non-empty path are requested, so the callback may get fewer entries
		// than three and checks each key first.
		var urls	= new List<LoadCommand>();
		if ( string.IsNullOrEmpty( weapon.model ) == false ) {
			urls.Add( new LoadCommand( weapon.model, weapon.modelVersion ) ); 
		}
		if ( string.IsNullOrEmpty( head.model ) == false ) {
			urls.Add( new LoadCommand( head.model, head.modelVersion ) ); 
		}
		if ( string.IsNullOrEmpty( body.model ) == false ) {
			urls.Add( new LoadCommand( body.model, body.modelVersion ) );
		}
		
		ResourceManager.I.Load( urls, ( resources ) => {
			Object head_res		= null;
			Object body_res		= null;
			Object weapon_res	= null;
			if( resources.ContainsKey(head.model) )		head_res	= resources[head.model].Resource;
			if( resources.ContainsKey(body.model) )		body_res	= resources[body.model].Resource;
			if( resources.ContainsKey(weapon.model) )	weapon_res	= resources[weapon.model].Resource;

			// ここから下を分ける、タップしてきた装備かキャラクターによって.
			// タップしてきたのが Weapon の場合 は 武器のみ表示.
			if ( position == EQUIPMENT_TYPE.WEAPON ) {
				// Weapon display reads the weapon entry straight from the result dictionary, not
				// the null-checked weapon_res.
				DisplayWeapon ( resources[weapon.model].Resource, layer, onModelLoaded );
			}
			// タップしてきたのが Weapon 以外の場合 は キャラクター全体.
			else {
				DisplayCharacterModel ( head_res, body_res, weapon_res, layer, weaponMotionType, cachedCharaModel.IsMan(), onModelLoaded );
			}
		}, null, null );
	}

	public void SetEyeType(bool isMan, int typeIndex)
	{
		uiPlayer.SetEyeType(isMan, typeIndex);
	}

	private void DisplayCharacterModel(
		Object head, 
		Object body,
		Object weapon,
		LayerMaskDef layer,
		TYPE weaponType,
		bool isMan,
		System.Action<GameObject> onModelLoaded
	) {
		// When a MaskedObject is present, it is restored before uiPlayer.Init and enabled again
		// after it, bracketing the rebuild of the model.
		MaskedObject maskedObject = uiPlayer.GetComponent<MaskedObject>();
		if (maskedObject)
		{
			maskedObject.RestoreAll ();
		}
		
		uiPlayer.gameObject.SetActive( true );

		// Init receives the loaded objects as they are, so a part whose path was empty arrives as
		// null.
		uiPlayer.Init( body, head, weapon, weaponType, layer, isMan);
		uiPlayer.StartBlink( cachedCharaModel );
		
		if (maskedObject)
		{
			maskedObject.Enable();
		}
		if (onModelLoaded != null) {
			onModelLoaded( uiPlayer.gameObject );
		}
	}

	private void DisplayWeapon( Object weapon_res, LayerMaskDef layer, System.Action<GameObject> onModelLoaded ) {
		// The instance becomes a child of this object and has its local transform reset via
		// ClearLocal before layer and centring are applied.
		loadedDetailModel	= Instantiate( weapon_res ) as GameObject;
		loadedDetailModel.transform.parent	= transform;
		loadedDetailModel.transform.ClearLocal();

		loadedDetailModel.SetLayer( layer );

		MeshRenderer[] renders	= loadedDetailModel.GetComponentsInChildren<MeshRenderer>();
		// The default Bounds has zero extents, so the renderer with the largest vertical extent
		// wins, later ones winning ties; with no renderers the bounds stay at the origin.
		Bounds bounds	= new Bounds();
		foreach ( MeshRenderer render in renders ) {
			if ( bounds.extents.y <= render.bounds.extents.y ) {
				bounds	= render.bounds;
			}
		}

		// weapon に付与されている ParticleEffect をスケール変更.
		UnityUtils.ResizeParticleSize( loadedDetailModel );

		// Adding position minus bounds centre puts the bounds centre where the pivot was: pivot
		// (0,0,0) with centre (0,1,0) gives diff (0,-1,0), and the centre moves to (0,0,0).
		Vector3 diff	= (loadedDetailModel.transform.position - bounds.center);
		loadedDetailModel.transform.position = loadedDetailModel.transform.position + diff;

		if (onModelLoaded != null) {
			onModelLoaded( loadedDetailModel );
		}
	}

	private string SetFaceType(CharaModel chara, string model)
	{
		// Each "%s" in the path becomes the character's face value; a path without "%s" is
		// returned unchanged.
		return model.Replace("%s", chara.avatar.face);
	}

	private void AddAssetBundle( 
			Dictionary<EQUIPMENT_TYPE, AssetBundle> resultBundles, 
			Dictionary<EQUIPMENT_TYPE, string> urlDictionary, 
			Dictionary<string, AssetBundle> asset_bundles,
			EQUIPMENT_TYPE type 
	) {

		string url = string.Empty;
		AssetBundle bundle		= null;
		
		// The type is added only when both lookups succeed; Dictionary.Add throws if resultBundles
		// already holds that type.
		if (urlDictionary.TryGetValue(type, out url)) {
			if (asset_bundles.TryGetValue(url, out bundle)) {
				resultBundles.Add( type, bundle );
			}
		}
	}
}
