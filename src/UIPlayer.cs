/*
 * Builds and drives a character model for UI screens. Each Init variant has the CharacterGenerator
 * on this object assemble one object from body, head and weapon assets, then moves it to a layer
 * and applies rarity shaders and a UI motion. The CharaModel variants also set the eye type and
 * start blinking. InitWithDownLoadAsset does this inside a ResourceManager load callback, while
 * Init(CharaModel) expects the resources to be loaded already. SetShader and PlayMotion work on
 * the object stored by the last Init, so an Init must finish first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャラUI全般を管理するクラス.
/// </summary>
public class UIPlayer :MonoBehaviour {	
	private CharaModel  m_CharaModel = null;
	private Transform	m_CacheTrans = null;	
	/// <summary>
	/// The generated character object. Each successful Init replaces it, and SetShader, PlayMotion
	/// and ModifyRarefyShader's callers read it.
	/// </summary>
	private GameObject  m_CharaObj = null;
	private CharacterGenerator m_CacheGenerator = null;

	private void Awake()
	{		
		m_CacheTrans = GetComponent<Transform>();		
		m_CacheGenerator = GetComponent<CharacterGenerator>();
	}	

	/// <summary>
	/// キャラの初期化を行う。
	/// </summary>
	/// <param name="layer">Layer.</param>
	/// <param name="oncomplete">Oncomplete.</param>
	/// <param name="onfailed">Onfailed.</param>
	public void InitWithDownLoadAsset (CharaModel chara, LayerMaskDef layer = LayerMaskDef.GUIModel, Action oncomplete = null, Action onfailed = null)
	{
		// The clone decouples this view from later edits to the caller's model. The callback below
		// reads the field, not a local, so another Init before the load finishes changes which
		// model it uses.
		m_CharaModel = chara.Clone ();

		// Results are looked up by model path. An entry that is present but null sends control to
		// onfailed before anything is generated.
		Singleton<ResourceManager>.I.Load (m_CharaModel.GetLoadCommandList (), (Dictionary<string, ResourceHolder> resources) => {
			ResourceHolder body = resources [m_CharaModel.GetBodyModelPath ()];
			ResourceHolder head = resources [m_CharaModel.GetHeadModelPath ()];
			ResourceHolder weapon = resources [m_CharaModel.GetWeaponModelPath ()];
			
			if (body == null || head == null || weapon == null) {
				if (onfailed != null) {
					onfailed ();
				}
				return;
			}
			
			m_CharaObj = m_CacheGenerator.Generate (body.Resource, head.Resource, weapon.Resource, true);
			
			m_CharaObj.SetLayer ((int)layer);
			
			//UIモーションを設定
			RuntimeAnimatorController ui_motion = Singleton<GUIManager>.I.GetUIMotion (m_CharaModel.weapon.ToWeaponParameter ().GetWeaponType (), m_CharaModel.IsMan ());
			m_CacheGenerator.SetMotion (ui_motion);
			
			//設定
			SetEyeType (m_CharaModel.IsMan (), m_CharaModel.avatar.eye);
			
			//目パチを開始
			m_CacheGenerator.StartBlink ();						
			
			
			//レアリティごとの処理
			Renderer[] renderers = m_CharaObj.GetComponentsInChildren<Renderer> ();		
			string headName = m_CharaModel.GetHeadModelPath ();
			string bodyName = m_CharaModel.GetBodyModelPath ();
			// The rarity check here uses the weapon's model name, while the resource itself was
			// fetched through GetWeaponModelPath.
			string weaponName = m_CharaModel.weapon.model;
			ModifyRarefyShader (headName, bodyName, weaponName, renderers);
			
			if (oncomplete != null) {
				oncomplete ();
			}
		});		
	}

	/// <summary>
	/// キャラの初期化を行う。
	/// </summary>
	/// <param name="chara">Chara.</param>
	/// <param name="layer">Layer.</param>
	/// <param name="oncomplete">Oncomplete.</param>
	/// <param name="onfailed">Onfailed.</param>
	public void Init(CharaModel chara ,LayerMaskDef layer = LayerMaskDef.GUIModel,Action oncomplete = null,Action onfailed = null) {
		// The model is stored by reference, not cloned, so later edits to chara show through
		// CharaModel.
		m_CharaModel = chara;
		
		// This only reads resources that are already held; unlike InitWithDownLoadAsset nothing is
		// loaded, and the weapon is fetched by weapon.model.
		ResourceHolder body =Singleton<ResourceManager>.I.GetResource (chara.GetBodyModelPath ());
		ResourceHolder head = Singleton<ResourceManager>.I.GetResource (chara.GetHeadModelPath ());
		ResourceHolder weapon =Singleton<ResourceManager>.I.GetResource (chara.weapon.model);

		if (body == null || head == null || weapon == null) {
			if (onfailed != null) {
				onfailed ();
			}
			return;
		}

		m_CharaObj = m_CacheGenerator.Generate (body.Resource,head.Resource,weapon.Resource, true);
	

		m_CharaObj.SetLayer ((int)layer);
		
		//UIモーションを設定
		RuntimeAnimatorController ui_motion =Singleton<GUIManager>.I.GetUIMotion (chara.weapon.ToWeaponParameter().GetWeaponType (),chara.IsMan());
		m_CacheGenerator.SetMotion (ui_motion);

		//設定
		SetEyeType (chara.IsMan (), chara.avatar.eye);

		//目パチを開始
		m_CacheGenerator.StartBlink ();						


		//レアリティごとの処理
		Renderer[] renderers = m_CharaObj.GetComponentsInChildren<Renderer> ();		
		ModifyRarefyShader(chara.GetHeadModelPath (),chara.GetBodyModelPath (),chara.weapon.model, renderers);
	
		if(oncomplete != null){
			oncomplete();	
		}	
	}

	/// <summary>
	/// Init the specified body, head and weapon.
	/// </summary>
	/// <param name="body">Body.</param>
	/// <param name="head">Head.</param>
	/// <param name="weapon">Weapon.</param>
	public void Init (UnityEngine.Object body, UnityEngine.Object head, UnityEngine.Object weapon, WeaponParameter.TYPE weapon_type, LayerMaskDef layer = LayerMaskDef.GUIModel, bool isMan = true)
	{	
		m_CharaObj = m_CacheGenerator.Generate (body, head, weapon, true);
		m_CharaObj.SetLayer ((int)layer);

		// A missing asset becomes an empty name, and ModifyRarefyShader then skips that part.
		string head_name = head != null ? head.name : string.Empty;
		string body_name = body != null ? body.name : string.Empty;
		string weapon_name = weapon != null ? weapon.name : string.Empty;

		Renderer[] renderers = m_CharaObj.GetComponentsInChildren<Renderer> ();
		ModifyRarefyShader(head_name, body_name, weapon_name, renderers);

		//モーションセットされる..
		//GUIManagerが準備されていない時はスルー.
		if (Singleton<GUIManager>.I != null) {
			// When no GUIManager instance exists, no motion is applied at all.
			RuntimeAnimatorController controller;

			//武器がない場合は共通の待機モーションにする
			if(weapon_type == WeaponParameter.TYPE.NONE)
			{
				controller = Singleton<GUIManager>.I.GetUIMotion(UI_MOTION_TYPE.COMMON2, isMan);
			}
			else
			{
				controller = Singleton<GUIManager>.I.GetUIMotion(weapon_type, isMan);
			}

			m_CacheGenerator.SetMotion (controller);
		}
	}	

	/// <summary>
	/// 初期化を行う。
	/// </summary>
	/// <param name="body">Body.</param>
	/// <param name="head">Head.</param>
	/// <param name="weapon">Weapon.</param>
	/// <param name="weapon_type">Weapon type.</param>
	/// <param name="layer">Layer.</param>
	public void Init (AssetBundle body, AssetBundle head, AssetBundle weapon, WeaponParameter.TYPE weapon_type, LayerMaskDef layer = LayerMaskDef.GUIModel) {
		// Uses each bundle's mainAsset and always passes isMan true, so the isMan=true motion is
		// chosen.
		Init(body.mainAsset, head.mainAsset, weapon.mainAsset, weapon_type, layer, true);
	}	

	/// <summary>
	/// シェーダー切り替え
	/// </summary>
	/// <param name="shader_name">Shader_name.</param>
	/// <param name="use_instance">If set to <c>true</c> use_instance.</param>
	/// <param name="apply_eye">If set to <c>true</c> apply_eye.</param>
	public void SetShader(string shader_name, bool use_instance=false, bool apply_eye = false){
		//全レンダラーを検索、マテリアルとシェーダーを差し替える
		//ただし、目はそのままにする
		Renderer[] renderers = m_CharaObj.GetComponentsInChildren<Renderer>();
		if(renderers==null){
			return;
		}
	
		// The shader is looked up once for all renderers. Each material below is copied before its
		// shader changes, so the original material assets are not modified.
		Shader shader_2d = Shader.Find (shader_name);
		foreach(Renderer renderer in renderers){
			Material[] materials = new Material[renderer.sharedMaterials.Length];
			int mat_n = renderer.sharedMaterials.Length;
			for(int mat_i = 0; mat_i<mat_n; ++mat_i){
				materials[mat_i] = new Material(renderer.sharedMaterials[mat_i]);
				// Materials whose name contains "eye" keep their shader unless apply_eye is set,
				// but they are still copied. The check is case-sensitive, so "Eye" is not skipped.
				if (materials [mat_i].name.Contains ("eye") && !apply_eye) {
					continue;
				}
				materials [mat_i].shader = shader_2d;
			}
			
			// Both branches install the fresh copies; use_instance picks the materials setter
			// instead of sharedMaterials.
			if(use_instance){
				renderer.materials = materials;
			} else {
				renderer.sharedMaterials = materials;
			}

		}
	}

	/// <summary>
	/// Runs the rarity shader check once per part name against the whole renderer set. An empty
	/// sequence logs an error and does nothing; a null or empty name skips only that part.
	/// </summary>
	private void ModifyRarefyShader(string head, string body, string weapon, IEnumerable<Renderer> renderers) {
		if (!renderers.Any ()) {
			Debug.LogError ("Renderer not found");
			return;
		}

		if (!string.IsNullOrEmpty (head)) {
			CharacterModelUtil.CheckAndSetRarefyShader (head, renderers, true);
		}
		
		if (!string.IsNullOrEmpty (body)) {
			CharacterModelUtil.CheckAndSetRarefyShader (body, renderers, true);
		}
	
		if (!string.IsNullOrEmpty (weapon)) {
			CharacterModelUtil.CheckAndSetRarefyShader (weapon, renderers, true);
		}
	}	

	/// <summary>
	/// キャラモデルを取得する。
	/// </summary>
	/// <value>The chara model.</value>
	public CharaModel CharaModel{
		get{			
			return m_CharaModel;
		}

		set{
			m_CharaModel = value;
		}
	}


	/// <summary>
	/// Tran取得
	/// </summary>
	public Transform CacheTrans
	{
		get{ return m_CacheTrans; }
	}

	/// <summary>
	/// CharacterGenerator取得
	/// </summary>
	public CharacterGenerator CacheGenerator
	{
		get{ return m_CacheGenerator; }
	}

	/// <summary>
	/// モーションを再生する。
	/// </summary>
	/// <param name="controller">Controller.</param>
	public void SetMotion (RuntimeAnimatorController controller) {
		m_CacheGenerator.SetMotion (controller);		
	}

	/// <summary>
	/// 目のタイプを設定
	/// </summary>
	public void SetEyeType(bool isMan, int eye){
		m_CacheGenerator.SetEyeType (isMan, eye, true);
	}

	/// <summary>
	/// 目パチを開始
	/// </summary>
	public void StartBlink(CharaModel chara){
		SetEyeType (chara.IsMan(), chara.avatar.eye);
		
		//目パチを開始
		m_CacheGenerator.StartBlink ();
	}

	/// <summary>
	/// キャラのAnimatorを取得する。
	/// </summary>
	public Animator animator {
		// Resolved from the generator's SkeletonClone on every access, so it follows the current
		// generated skeleton.
		get { return m_CacheGenerator.SkeletonClone.GetComponent<Animator> (); }
	}

	/// <summary>
	/// idでモーションの差し替えを取得する。ない場合はnull.
	/// </summary>
	public DorrezoWide.CWReplace GetCWReplaceById (string id) {
		// Includes inactive children; when several share an id, the first one found wins.
		return GetComponentsInChildren<DorrezoWide.CWReplace> (true).FirstOrDefault (c => c.id == id);
	}

	/// <summary>
	/// モーションを再生する。layerがNONEでなければキャラをそのレイヤーに移す。
	/// onStartは再生開始時、onUpdateは再生中の毎フレーム、onEndは再生終了時に呼ばれる。
	/// </summary>
	public void PlayMotion (DorrezoWide.CharaMotionDefine.ActKeyName motion, LayerMaskDef layer, Action onStart, Action onUpdate, Action onEnd) {
		// NONE leaves the character on its current layer.
		if (layer != LayerMaskDef.NONE) {
			m_CharaObj.SetLayer ((int)layer);
		}
		animator.Play (motion.ToString ());
		// Each call starts another coroutine without stopping earlier ones, so overlapping calls
		// can fire several onEnd callbacks.
		StartCoroutine (WaitMotion (onStart, onUpdate, onEnd));
	}

	private IEnumerator WaitMotion (Action onStart, Action onUpdate, Action onEnd) {
		// StartCoroutine runs this body up to the first yield at once, so onStart fires inside
		// PlayMotion.
		if (onStart != null) {
			onStart ();
		}
		// The animator enters the new state on the next frame, so the state is read from then on.
		yield return null;
		// Reads layer 0 only. The loop ends once normalizedTime reaches 1, which is after one pass
		// even for a looping state; a 2 s state at 30 fps calls onUpdate about 60 times.
		while (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1f) {
			if (onUpdate != null) {
				onUpdate ();
			}
			yield return null;
		}
		if (onEnd != null) {
			onEnd ();
		}
	}
}
