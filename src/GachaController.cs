/*
 * Runs the gacha reveal: a timed "notice" sequence of randomly picked slime, treasure-box and gate
 * prefabs, followed by a result scene that shows the won equipment on a mannequin or a weapon
 * stand. PlayEvent loads the models, then switches the state to NOTICE. Update then advances a
 * timer, fires one-shot sound effects, and calls Skip when time runs out, enough taps arrive or
 * SkipNotice is called. Skip fades to black, calls DispResult to swap the notice objects for the
 * result model and rarity effects, and fades back. Reset tears the result down and returns the
 * camera to its default state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GachaController : MonoBehaviour {

	public class CameraParameter {
		/// <summary>
		/// SetCameraValue copies this into the camera's horizontal pos_offset in both orientations,
		/// which is why the portrait entries set it to 0.
		/// </summary>
		public float pos_offset_x_for_landscape;
		public float fov;
		public float y_offset;
		public float distance;
	}

	/// <summary>
	/// HEAD and BODY are the indexes 0 and 1 into the two-entry camera parameter arrays, and
	/// MAX_NUM (2) is used as the "no entry" value.
	/// </summary>
	private enum CAMERA_PARAM_POSITION {
		HEAD,
		BODY,
		MAX_NUM,
	}
	
	private Transform root;
	private Transform stand_locator;
	private GameObject background_root;
	private MeshRenderer fade_renderer;
	private EquipmentModel equip_model;
	private CharaModel mannequin_model;
	private UnityEngine.Object character_prefab;
	private GameObject gacha_cameracontroller;
	private Action onComplete;

	private readonly string SLIME_PATH = "Gacha/prefab/slime/gacha_slime_{0}";
	[SerializeField]
	private Transform result_effect_locator_head;
	[SerializeField]
	private Transform result_effect_locator_body;
	[SerializeField]
	private Transform rare_disp_portrait;
	[SerializeField]
	private Transform rare_disp_landscape;

	/// <summary>
	/// Weights per rarity for choosing a slime prefab; each row sums to 100. The chosen position
	/// becomes the two-digit prefab suffix. A rarity missing from the table makes the dictionary
	/// indexer throw.
	/// </summary>
	private Dictionary<RARITY_TYPE, double[]> slime_select_percent = new Dictionary<RARITY_TYPE, double[]>() {
		{ RARITY_TYPE.LE, new double[] { 00, 00, 40, 60} },
		{ RARITY_TYPE.SS, new double[] { 00, 00, 70, 30} },
		{ RARITY_TYPE.S,  new double[] { 00, 00, 90, 10} },
		{ RARITY_TYPE.A,  new double[] { 00, 00, 100, 0} },
		{ RARITY_TYPE.B,  new double[] { 00, 100, 0, 00} },
		{ RARITY_TYPE.C,  new double[] { 100, 00, 0, 00} },
	};
	private readonly string TRESUREBOX_PATH = "Gacha/prefab/tresurebox/gacha_tresurebox_{0}";
	/// <summary>
	/// Three-entry weight rows (each summing to 100) for the treasure box that is attached to the
	/// slime.
	/// </summary>
	private Dictionary<RARITY_TYPE, double[]> tresurebox_select_percent = new Dictionary<RARITY_TYPE, double[]>() {
		{ RARITY_TYPE.LE, new double[] { 00, 20, 80} },
		{ RARITY_TYPE.SS, new double[] { 05, 45, 50} },
		{ RARITY_TYPE.S,  new double[] { 10, 55, 35} },
		{ RARITY_TYPE.A,  new double[] { 45, 55, 00} },
		{ RARITY_TYPE.B,  new double[] { 40, 60, 00} },
		{ RARITY_TYPE.C,  new double[] { 100, 00, 00} },
	};
	private readonly string GATE_PATH = "Gacha/prefab/gate/gacha_gate_{0}";
	/// <summary>
	/// Four-entry weight rows (each summing to 100) for the gate prefab, which is parented under
	/// the gacha root.
	/// </summary>
	private Dictionary<RARITY_TYPE, double[]> gate_select_percent = new Dictionary<RARITY_TYPE, double[]>() {
		{ RARITY_TYPE.LE, new double[] { 00, 10, 20, 70} },
		{ RARITY_TYPE.SS, new double[] { 00, 30, 70, 00} },
		{ RARITY_TYPE.S,  new double[] { 10, 50, 40, 00} },
		{ RARITY_TYPE.A,  new double[] { 25, 75, 00, 00} },
		{ RARITY_TYPE.B,  new double[] { 40, 60, 00, 00} },
		{ RARITY_TYPE.C,  new double[] { 100, 00, 00, 00} },
	};
	private readonly string CUTIN_EFFECT_PATH = "Gacha/prefab/background/gacha_blackboard";

	/// <summary>
	/// Applied by Reset so that the camera leaves the result view with these settings.
	/// </summary>
	private CameraParameter default_param = new CameraParameter() {
		fov = 54.0f,
		pos_offset_x_for_landscape = -1.0f,
		y_offset = 0.85f,
		distance = 2.3f,
	};

	/// <summary>
	/// Indexed by CAMERA_PARAM_POSITION: entry 0 is used for head equipment and entry 1 for body
	/// equipment. Update reapplies the entry every frame while the state is RESULT.
	/// </summary>
	private CameraParameter[] landscape_camera_param = new CameraParameter[] {
		new CameraParameter() {
			fov = 16,
			pos_offset_x_for_landscape = -0.3f,
			y_offset = 1.4f,
			distance = 2.3f,
		},
		new CameraParameter() {
			fov = 16,
			pos_offset_x_for_landscape = -1.0f,
			y_offset = 0.3f,
			distance = 7.6f,
		},
	};

	private CameraParameter[] portrait_camera_param = new CameraParameter[] {
		new CameraParameter() {
			fov = 16,
			pos_offset_x_for_landscape = 0f,
			y_offset = 1.3f,
			distance = 4f,
		},
		new CameraParameter() {
			fov = 16,
			pos_offset_x_for_landscape = 0f,
			y_offset = 0.1f,
			distance = 9.0f,
		},
	};

	/// <summary>
	/// Lookups below are cached on first use. The Unity null test also repeats the search after the
	/// cached object has been destroyed. GameObject.Find only sees active objects, so the named
	/// object must exist and be active on first call.
	/// </summary>
	private Transform GetRootTransform() {
		if (!root)
		{
			root = GameObject.Find("GachaRoot").transform;
		}
		return root;
	}
	public Transform GetStandLocator() {
		if (!stand_locator)
		{
			stand_locator = GameObject.Find("gacha_background/loc_root/stand_loc").transform;
		}
		return stand_locator;
	}

	/// <summary>
	/// Holds the notice backdrop: PlayEvent shows it and DispResult hides it.
	/// </summary>
	private GameObject BackgroundRoot {
		get {
			if (background_root == null)
			{
				background_root = GameObject.Find("GachaRoot/gacha_background/model_root");
			}
			return background_root;
		}
	}

	/// <summary>
	/// The quad whose material "_Alpha" is tweened by FadeOut and FadeIn.
	/// </summary>
	private MeshRenderer GetFadeRenderer() {
		if (!fade_renderer)
		{
			fade_renderer = transform.FindChild("Fade").gameObject.GetComponent<MeshRenderer>();	
		}
		return fade_renderer;
	}

	private UnityEngine.Object GetCharacterPrefab() {
		if (!character_prefab)
		{
			character_prefab = Resources.Load(CharacterGenerator.UIPlayerPrefabPath);
		}
		return character_prefab;
	}
	
	public GameObject GetCachaCameraController() {
		if (!gacha_cameracontroller)
		{
			gacha_cameracontroller = GameObject.Find("CameraController");
		}
		return gacha_cameracontroller;
	}

	/// <summary>
	/// Head and body results use their serialized locators, and every other type uses the stand
	/// locator.
	/// </summary>
	private Transform GachaResultLocator(EQUIPMENT_TYPE type) {
		OrientationManager.Orientation orientation = Singleton<OrientationManager>.I.CurrentMode;
		Transform loc = GetStandLocator();

		switch (type) {
			case EQUIPMENT_TYPE.HEAD:
				return result_effect_locator_head;
			case EQUIPMENT_TYPE.BODY:
				return result_effect_locator_body;
		}
		return loc;
	}

	/// <summary>
	/// Landscape mode uses the landscape locator, and every other orientation uses the portrait
	/// one.
	/// </summary>
	private Transform GetRareDispEffectLocator() {
		OrientationManager.Orientation orientation = Singleton<OrientationManager>.I.CurrentMode;

		switch (orientation) {
			case OrientationManager.Orientation.LANDSCAPE:
				return rare_disp_landscape;
			default:
				return rare_disp_portrait;
		}
	}

	/// <summary>
	/// The player prefab's root object must carry a UIPlayer component.
	/// </summary>
	public UIPlayer CreateUIPlayer() {
		return (UnityEngine.Object.Instantiate(GetCharacterPrefab()) as GameObject).GetComponent<UIPlayer>();
	}

	[SerializeField]
	private EVENT_STATE state;

	[SerializeField]
	private float notice_event_limit_time = 3.6f;
	[SerializeField]
	private float notice_event_allow_skip_time = 1.0f;
	private bool isSkipNotice = false;
	/// <summary>
	/// Sets a flag that Update reads only while in NOTICE, and only on a frame where neither the
	/// time limit nor the tap branch applies.
	/// </summary>
	public void SkipNotice() {
		this.isSkipNotice = true;
	}

	[SerializeField]
	private float notice_event_timer = 0.0f;
	[SerializeField]
	private int skip_notice_event_tap_count = 2;
	/// <summary>
	/// Counts frames with input after the allow-skip time. Input.touchCount &gt; 0 holds on every
	/// frame a finger stays down, so a held touch adds one per frame.
	/// </summary>
	private int skip_tap_count = 0;

	private enum EVENT_STATE {
		WAIT,
		NOTICE,
		RESULT,
	}
	private EVENT_STATE State {
		get { return this.state; }
		set { this.state = value; }
	}
	[Serializable]
	public class GachaSeCaller {
		[SerializeField]
		private float call_time;
		private String path;
		private bool is_called = false;
		
		public String Path {
			set { path = value; }
		}
		
		public void CheckAndCallSE(float time) {
			if (is_called) {
				return;
			}
			if (time < call_time) {
				return;
			}
			is_called = true;
			Singleton<Sounds>.I.PlayUISE(path, 1.0f, 1.0f);
		}
		
		public void Reset() {
			is_called = false;
		}
	}
	
	[SerializeField]
	private GachaSeCaller slime_Se = new GachaSeCaller();
	[SerializeField]
	private GachaSeCaller slime_runstart = new GachaSeCaller();
	[SerializeField]
	private GachaSeCaller door_close_Se = new GachaSeCaller();
	[SerializeField]
	private GachaSeCaller door_open_Se = new GachaSeCaller();
	[SerializeField]
	private GachaSeCaller whiteout_Se = new GachaSeCaller();
	
	private List<GachaSeCaller> gacha_se_Callers = new List<GachaSeCaller>();
	
	/// <summary>
	/// The non-empty list check makes this run once, so the five callers are added and their paths
	/// set only on the first PlayEvent.
	/// </summary>
	private void InitSE() {
		if (gacha_se_Callers.Count != 0) {
			return;
		}
		slime_Se.Path = Singleton<Sounds>.I.UISEParameter.Gacha_Slime;
		slime_runstart.Path = Singleton<Sounds>.I.UISEParameter.Gacha_Slime_runstart;
		door_close_Se.Path = Singleton<Sounds>.I.UISEParameter.Gacha_Door_Close;
		door_open_Se.Path = Singleton<Sounds>.I.UISEParameter.Gacha_Door_Open;
		
		whiteout_Se.Path = Singleton<Sounds>.I.UISEParameter.Gacha_WhiteOut;
		gacha_se_Callers.Add(slime_Se);
		gacha_se_Callers.Add(slime_runstart);
		gacha_se_Callers.Add(door_close_Se);
		gacha_se_Callers.Add(door_open_Se);
		
		gacha_se_Callers.Add(whiteout_Se);
	}
	
	/// <summary>
	/// In RESULT it keeps the camera framed for the shown equipment. In NOTICE it drives the timed
	/// intro and decides when to skip to the result.
	/// </summary>
	void Update() {
		switch (this.State) {
			case EVENT_STATE.RESULT: {
				if (equip_model == null) {
					return;
				}
			// Stays MAX_NUM for weapons or any other position, so no camera parameters are applied
			// for them.
			int param_type = (int)CAMERA_PARAM_POSITION.MAX_NUM;
			EQUIPMENT_TYPE equip_type = (EQUIPMENT_TYPE)equip_model.position;
			switch (equip_type) {
			case EQUIPMENT_TYPE.BODY:
				param_type = (int)CAMERA_PARAM_POSITION.BODY;
				break;
			case EQUIPMENT_TYPE.HEAD:
				param_type = (int)CAMERA_PARAM_POSITION.HEAD;
				break;
			}
			// Orientations other than LANDSCAPE and PORTRAIT leave the camera untouched.
			if (Singleton<OrientationManager>.I && param_type != (int)CAMERA_PARAM_POSITION.MAX_NUM) {
				OrientationManager.Orientation orientation = Singleton<OrientationManager>.I.CurrentMode;
				switch (orientation) {
					case OrientationManager.Orientation.LANDSCAPE: {
						SetCameraValue(landscape_camera_param[param_type]);
						break;
					}	
					case OrientationManager.Orientation.PORTRAIT: {
						SetCameraValue(portrait_camera_param[param_type]);
						break;
					}
				}
			}
			break;
		}
		case EVENT_STATE.NOTICE: {
			// Sound effects compare against the same accumulated timer. For example, a caller with
			// call_time 1.5 fires on the first frame where the timer reaches 1.5.
			notice_event_timer += Time.deltaTime;
			foreach (GachaSeCaller caller in gacha_se_Callers) {
				caller.CheckAndCallSE(notice_event_timer);
			}

			// Branch order matters: the limit wins first (3.6 s by default), then taps after the
			// allow time (1.0 s), then the external skip flag.
			if (notice_event_timer >= notice_event_limit_time) {
				Skip(true);
				break;
			} else if (notice_event_timer >= notice_event_allow_skip_time && (Input.touchCount > 0 || Input.GetMouseButtonDown(0))) {
				skip_tap_count++;
				if (skip_tap_count >= skip_notice_event_tap_count) {
					Skip(true);
				}
			} else if (isSkipNotice) {
				Skip(true);
				isSkipNotice = false;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Does nothing when the controller has no GachaCamera child. The x offset goes to pos_offset,
	/// and y_offset goes to the target offset.
	/// </summary>
	private void SetCameraValue(CameraParameter param) {
		GachaCamera camera = GetCachaCameraController().GetComponentInChildren<GachaCamera>();
		if (camera == null) {
			return;
		}

		camera.pos_offset = new Vector3(param.pos_offset_x_for_landscape, 0.0f, 0.0f);
		camera.camera.fov = param.fov;
		camera.targetOffset = new Vector3(0, param.y_offset, 0);
		camera.distance = param.distance;
	}
	
	/// <summary>
	/// Needs equip_model and mannequin_model to be set already. For example, a model "x_%s" with
	/// face "f" becomes "x_f".
	/// </summary>
	private string GetGachaModelPath() {
		return equip_model.model.Replace("%s", mannequin_model.avatar.face);
	}

	Dictionary<string, ResourceHolder> resereved_resource = new Dictionary<string, ResourceHolder>();

	/// <summary>
	/// Resets the timer and sound callers, freezes camera control, and stores the models, which the
	/// load callback and Skip use later. The state stays unchanged until the load finishes.
	/// </summary>
	public void PlayEvent(CharaModel result_model, EquipmentModel equip, Action oncomplete) {
		InitSE();
		Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Gacha_DL);
		this.BackgroundRoot.SetActive(true);
		this.onComplete = oncomplete;
		this.notice_event_timer = 0.0f;
		foreach (GachaSeCaller caller in gacha_se_Callers) {
			caller.Reset();
		}
		GachaCamera camera = GetCachaCameraController().GetComponentInChildren<GachaCamera>();
		// Disabled so the "Take 001" controller animation, and not the script, moves the camera
		// during the notice.
		camera.enabled = false;
		camera.IsEnableControl = false;
		camera.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
		this.equip_model = equip;
		this.mannequin_model = result_model;

		GENDER equipModelGender = (GENDER)equip.gender;
		if ((equipModelGender == GENDER.UNKNOWN) || (equipModelGender == GENDER.ERROR)) {
			equipModelGender = (result_model.IsMan() ? GENDER.MAN : GENDER.FEMALE);
		}
		// Loads the mannequin head and body and the equipment model. The equipment path is built
		// with the face substitution, so the two fields must be assigned first.
		var command_list = new List<LoadCommand>();
		command_list.Add(new LoadCommand(result_model.GetHeadModelPath(), result_model.head.modelVersion));
		command_list.Add(new LoadCommand(result_model.GetBodyModelPath(), result_model.body.modelVersion));
		command_list.Add(new LoadCommand(this.GetGachaModelPath(), equip.modelVersion));

		// Runs after loading finishes: it builds the notice props, starts the camera animation,
		// clears any earlier skip request and enters NOTICE.
		Singleton<ResourceManager>.I.Load(command_list, (holders) =>
		{
			this.CreateNoticeObject((RARITY_TYPE)equip.rarity);
			this.GetCachaCameraController().animation.Play("Take 001");
			this.isSkipNotice = false;
			this.State = EVENT_STATE.NOTICE;
			return;
		});
		
		return;
	}

	private GameObject notice_slime;
	private GameObject notice_tresurebox;
	private GameObject notice_gate;
	private GameObject notice_cutin;
	
	/// <summary>
	/// Draws three independent lottery picks for the given rarity and instantiates the matching
	/// prefabs.
	/// </summary>
	private void CreateNoticeObject(RARITY_TYPE rare) {
		UnityRandomLottery lottery = new UnityRandomLottery();
		int slime_index = lottery.ChooseIndex(slime_select_percent[rare]);
		// "D2" pads the index, so index 2 yields "Gacha/prefab/slime/gacha_slime_02".
		string slimePath = string.Format(SLIME_PATH, slime_index.ToString("D2"));
		notice_slime = UnityEngine.Object.Instantiate(Resources.Load(slimePath)) as GameObject;

		int tresurebox_index = lottery.ChooseIndex(tresurebox_select_percent[rare]);
		string tresureboxPath = string.Format(TRESUREBOX_PATH, tresurebox_index.ToString("D2"));
		
		notice_tresurebox = UnityEngine.Object.Instantiate(Resources.Load(tresureboxPath)) as GameObject;
		Transform tresure_box_transform = notice_tresurebox.transform;
		// The box rides on the slime through this child path, with its local transform zeroed. The
		// slime prefab must contain that path.
		tresure_box_transform.parent = notice_slime.transform.FindChild("chr_null/Waist/slime_loc");
		tresure_box_transform.localPosition = Vector3.zero;
		tresure_box_transform.localRotation = Quaternion.identity;
		
		int gate_index = lottery.ChooseIndex(gate_select_percent[rare]);
		string gatePath = string.Format(GATE_PATH, gate_index.ToString("D2"));
		
		notice_gate = UnityEngine.Object.Instantiate(Resources.Load(gatePath)) as GameObject;
		notice_gate.transform.parent = GetRootTransform();
		notice_cutin = UnityEngine.Object.Instantiate(Resources.Load(CUTIN_EFFECT_PATH)) as GameObject;
		notice_cutin.transform.parent = GetRootTransform();
	}

	/// <summary>
	/// The RESULT check makes later calls no-ops, so a timeout and a tap on the same event trigger
	/// only one transition.
	/// </summary>
	private void Skip(bool disp_rare_event = false) {
		if (State == EVENT_STATE.RESULT) {
			return;
		}
		
		StartCoroutine(PlayResultSE());
		this.State = EVENT_STATE.RESULT;
		
		// The result is built only once the screen is fully faded to black, and then the fade is
		// reversed. onComplete becomes DispResult's load callback.
		this.FadeOut(() => {
			this.DispResult(mannequin_model, equip_model, onComplete, null, disp_rare_event);
			this.FadeIn(()=>{});
		});	
	}
	
	/// <summary>
	/// Ducks the BGM for 0.2 s, plays the result sound, waits 4 s and then fades the gacha BGM back
	/// in over 0.5 s.
	/// </summary>
	private IEnumerator PlayResultSE() {
		//xx秒間BGMフェードアウト
		Singleton<Sounds>.I.FadeOutBGM(0.2f, null, true);
		yield return new WaitForSeconds(0.2f);
		//id00057 排出SE
		Singleton<Sounds>.I.PlayUISE(Singleton<Sounds>.I.UISEParameter.Gacha02);
		
		//wait xx秒(gaitFadeOut終了まで)
		yield return new WaitForSeconds(4.0f);
		//xx秒間BGMフェードイン
		Singleton<Sounds>.I.FadeInBGM(BGMClips.BGM_Gacha_DL, 0.5f);
		yield break;
	}
	/// <summary>
	/// Tweens the fade alpha from 0 to 1 over 0.3 s and then invokes onComplete. FadeIn uses the
	/// same "fade" tween id.
	/// </summary>
	public void FadeOut(Action onComplete) {
		iTween.ValueTo(GetFadeRenderer().gameObject, iTween.Hash(
			"id", "fade",
			"from", 0.0f,
			"to", 1.0f,
			"time", 0.3f,
			"onupdate", (Action<float>)((float val) =>
			{
				GetFadeRenderer().material.SetFloat("_Alpha", val);
			}),
			"oncomplete", onComplete
			));
	}

	public void FadeIn(Action onComplete) {
		iTween.ValueTo(GetFadeRenderer().gameObject, iTween.Hash(
			"id", "fade",
			"from", 1.0f,
			"to", 0.0f,
			"time", 0.3f,
			"onupdate", (Action<float>)((float val) =>
			{
				GetFadeRenderer().material.SetFloat("_Alpha", val);
			}),
			"oncomplete", onComplete
			));
	}

	private GameObject rare_icon;
	private GameObject rare_result_effect;
	private GameObject rare_disp_effect_landscape;
	private GameObject rare_disp_effect_portrait;
	/// <summary>
	/// Plays a fanfare only for rare values 30, 40, 50 and 60, then spawns four result prefabs
	/// whose names end in the two-digit rare value.
	/// </summary>
	private void CreateRareEffect(int rare, EQUIPMENT_TYPE position) {
		string se_id = string.Empty;
		//A,SS,レジェンドのファンファーレ
		if (rare == 30 || rare == 40) {
			se_id = Singleton<Sounds>.I.UISEParameter.Gacha_GetA;
		}
		else if (rare == 50) {
			se_id = Singleton<Sounds>.I.UISEParameter.Gacha_GetSS;
		}
		else if (rare == 60) {
			se_id = Singleton<Sounds>.I.UISEParameter.Gacha_GetLegend;
		}
		if (!string.IsNullOrEmpty(se_id)) {
			Singleton<Sounds>.I.PlayUISE(se_id);
		}
		
		// For example, rare 50 loads "Gacha/prefab/Result/gacha_result_50".
		string gatePath = string.Format("Gacha/prefab/Result/gacha_result_{0}", rare.ToString("D2"));
		rare_icon = UnityEngine.Object.Instantiate(Resources.Load(gatePath)) as GameObject;
		rare_icon.transform.parent = GachaResultLocator(position);
		rare_icon.transform.ClearLocal();

		gatePath = string.Format("Gacha/prefab/Result/resultAura_{0}", rare.ToString("D2"));
		rare_result_effect = UnityEngine.Object.Instantiate(Resources.Load(gatePath)) as GameObject;
		rare_result_effect.transform.parent = GetStandLocator();
		rare_result_effect.transform.ClearLocal();
		
		gatePath = string.Format("Gacha/prefab/Result/result_Rare_{0}", rare.ToString("D2"));
		rare_disp_effect_portrait = UnityEngine.Object.Instantiate(Resources.Load(gatePath)) as GameObject;
		rare_disp_effect_portrait.transform.parent = rare_disp_portrait;
		rare_disp_effect_portrait.transform.ClearLocal();
		
		gatePath = string.Format("Gacha/prefab/Result/result_RareHorizontal_{0}", rare.ToString("D2"));
		rare_disp_effect_landscape = UnityEngine.Object.Instantiate(Resources.Load(gatePath)) as GameObject;
		rare_disp_effect_landscape.transform.parent = rare_disp_landscape;
		rare_disp_effect_landscape.transform.ClearLocal();

		// Both orientation variants exist at once, and the coroutine below decides which one
		// renders.
		StartCoroutine(CheckRareEfefctOrientation());
	}

	/// <summary>
	/// Every frame it puts the variant that matches the current orientation on the GUI layer and
	/// the other on GUIModel. It stops once either object is destroyed, as Reset does.
	/// </summary>
	private IEnumerator CheckRareEfefctOrientation()
	{
		while (rare_disp_effect_portrait && rare_disp_effect_landscape)
		{
			bool is_portrait = Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT;
			rare_disp_effect_portrait.SetLayer(is_portrait ? LayerMaskDef.GUI : LayerMaskDef.GUIModel);
			rare_disp_effect_landscape.SetLayer(is_portrait ? LayerMaskDef.GUIModel : LayerMaskDef.GUI);
			yield return null;
		}
	}
	
	/// <summary>
	/// Removes the notice props, enables the camera and spins it a full turn from -180 to 180
	/// degrees over 1 s before giving control back. It then builds either a weapon on its stand or
	/// a mannequin wearing the item. The model resources must already be loaded in ResourceManager.
	/// </summary>
	public void DispResult(CharaModel chara, EquipmentModel equip, Action onLoadComplete, Action onCameraAnimationComplete, bool disp_Rare_event = false) {
		BackgroundRoot.SetActive(false);
		
		if (disp_Rare_event) {
			CreateRareEffect(equip.rarity, (EQUIPMENT_TYPE)equip.position);//UI表示
		}
		
		this.State = EVENT_STATE.RESULT;
		if (notice_slime != null) {
			UnityEngine.Object.Destroy(notice_slime);
		}
		if (notice_tresurebox != null) {
			UnityEngine.Object.Destroy(notice_tresurebox);
		}
		if (notice_gate != null) {
			UnityEngine.Object.Destroy(notice_gate);
		}
		if (notice_cutin != null) {
			UnityEngine.Object.Destroy(notice_cutin);
		}
		GetCachaCameraController().animation.Stop();
		GachaCamera gacha_camera = GetCachaCameraController().GetComponentInChildren<GachaCamera>();
		gacha_camera.enabled = true;
		// Called once by hand so the camera snaps to its target before the spin tween starts.
		gacha_camera.Update();
		iTween.ValueTo(gacha_camera.gameObject, iTween.Hash(
			"from", -180.0f,
			"to", 180.0f,
			"time", 1.0f,
			"id", "gachacam",
			"onupdate", (Action<float>)((float val) =>
			{
				gacha_camera.eulerAngle = new Vector3(0, val, 0);
			}),
			"oncomplete", (Action)(() =>
			{
				gacha_camera.Update();
				gacha_camera.IsEnableControl = true;
				if (onCameraAnimationComplete != null) {
					onCameraAnimationComplete();
				}
			})));

		// The weapon path instantiates equip.model directly, so that exact key must be loaded.
		if (equip.position == (int)EQUIPMENT_TYPE.WEAPON) {
			result_obj = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.GetResource(equip.model).Resource) as GameObject;

			Transform loc;
			WeaponParameter.TYPE weaponType = equip.ToWeaponModel().ToWeaponParameter().GetWeaponType();
			// HammerHoldとSmall --- Idle再生時にHammerChange0が採用されて、持ち方が不正になる
			if (weaponType == WeaponParameter.TYPE.HAMMER || weaponType == WeaponParameter.TYPE.GLOVE ||
			    result_obj.transform.FindChild("small") != null)
			{
				loc = GetStandLocator().FindChild("gacha_smallweapon_anim");
				result_obj.transform.parent = loc;
			}
			else
			{
				loc = GetStandLocator().FindChild("gacha_weapon_anim");
			}
			result_obj.transform.parent = loc;
			result_obj.transform.ClearLocal();
			// The chosen locator must have an animation with an "idle" clip.
			loc.gameObject.animation.Play("idle");

		} else {
			UIPlayer player = this.CreateUIPlayer();

			// Only the slot matching the equipment is replaced. A head model gets "%s" swapped for
			// the avatar face, while a body model is used as is.
			string head_model = chara.head.model;
			string body_model = chara.body.model;
			switch (equip.position) {
				case (int)EQUIPMENT_TYPE.HEAD: {
					head_model = equip.model;
					head_model = head_model.Replace("%s", chara.avatar.face);
					break;
				}
				case (int)EQUIPMENT_TYPE.BODY: {
					body_model = equip.model;
					break;
				}
			}

			player.Init(
				Singleton<ResourceManager>.I.GetResource(body_model).Resource, Singleton<ResourceManager>.I.GetResource(head_model).Resource,
				null, WeaponParameter.TYPE.BLADE, LayerMaskDef.GUIModel, true
			);
			player.CacheTrans.parent = GetStandLocator();
			player.CacheTrans.ClearLocal();
			RuntimeAnimatorController controller;
			// Skipped notices load one motion controller and result-only displays load the other.
			if (disp_Rare_event) {
				controller = Resources.Load("Gacha/Controller/Gacha_motionController") as RuntimeAnimatorController;
			}
			else {
				controller = Resources.Load("Gacha/Controller/enforce_motionController") as RuntimeAnimatorController;
			}
			player.SetMotion(controller);
			result_obj = player.gameObject;
			
		}
		// Runs right after the model is built, without waiting for the 1 s camera spin.
		if (onLoadComplete != null) {
			onLoadComplete();
		}
	}
	
	GameObject result_obj;
	
	/// <summary>
	/// Destroys the result model and rarity effects, reapplies the default camera parameters and
	/// resets the camera to its frozen, 180-degree-yawed pose, ready for the next PlayEvent.
	/// </summary>
	public void Reset() {
		this.State = EVENT_STATE.WAIT;
		if (result_obj != null) {
			UnityEngine.Object.Destroy(result_obj);
		}
		if (notice_gate != null) {
			UnityEngine.Object.Destroy(notice_gate);
		}
		if (notice_cutin != null) {
			UnityEngine.Object.Destroy(notice_cutin);
		}
		if (rare_icon != null) {
			UnityEngine.Object.Destroy(rare_icon);
		}
		if (rare_result_effect != null) {
			UnityEngine.Object.Destroy(rare_result_effect);
		}
		if (rare_disp_effect_landscape != null) {
			UnityEngine.Object.Destroy(rare_disp_effect_landscape);
		}
		if (rare_disp_effect_portrait != null) {
			UnityEngine.Object.Destroy(rare_disp_effect_portrait);
		}
		SetCameraValue(default_param);
		GameObject camera_controller = GetCachaCameraController();
		camera_controller.animation.Stop();
		GachaCamera camera = camera_controller.GetComponentInChildren<GachaCamera>();
		if (camera != null) {
			camera.enabled = false;
			camera.IsEnableControl = false;
			camera.transform.ClearLocal();
			camera.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
		}
	}
	
	/// <summary>
	/// Parents the camera under the controller with a zeroed local transform, facing the same
	/// 180-degree yaw used elsewhere.
	/// </summary>
	public void SetCameraChild(GameObject cameraObj) {
		cameraObj.transform.parent = GetCachaCameraController().transform;
		cameraObj.transform.ClearLocal();
		cameraObj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
	}
	
	/// <summary>
	/// Logs an error and returns null when the controller has no "Main Camera" child.
	/// </summary>
	public GameObject GetChildCamera() {
		Transform cam = GetCachaCameraController().transform.FindChild("Main Camera");
		if (cam == null) {
			Debug.LogError("[GachaController] Can't find gacha Main Camera");
			return null;
		}
		return cam.gameObject;
	}

	/// <summary>
	/// 装備品ごとに、それを身に着けたキャラを台座に生成する。装備品と同じ順に返す。
	/// </summary>
	public GameObject[] SpawnGacha(Dictionary<string, ResourceHolder> holders, CharaModel chara, params EquipmentModel[] equips) {
		// Each iteration starts from the character's own paths, so swapping a part for one
		// equipment never carries over to the next.
		GameObject[] spawn = new GameObject[equips.Length];
		for (int i = 0; i < equips.Length; i++) {
			string head_model = chara.GetHeadModelPath();
			string body_model = chara.GetBodyModelPath();
			string weapon_model = chara.weapon.model;
			// The equipment's model takes the place of the part at its position, with "%s" as the
			// avatar face, the path it was loaded under.
			string equip_model = equips[i].model.Replace("%s", chara.avatar.face);
			switch ((EQUIPMENT_TYPE)equips[i].position) {
				case EQUIPMENT_TYPE.HEAD: head_model = equip_model; break;
				case EQUIPMENT_TYPE.BODY: body_model = equip_model; break;
				case EQUIPMENT_TYPE.WEAPON: weapon_model = equip_model; break;
			}
			UIPlayer player = this.CreateUIPlayer();
			// Every resolved path must be a key in holders, or the dictionary lookup throws. The
			// weapon type is read from the weapon path name.
			player.Init(holders[body_model].Resource, holders[head_model].Resource, holders[weapon_model].Resource,
				WeaponParameter.GetWeaponTypeByName(weapon_model), LayerMaskDef.GUIModel, chara.IsMan());
			player.CacheTrans.parent = GetStandLocator();
			player.CacheTrans.ClearLocal();
			spawn[i] = player.gameObject;
		}
		return spawn;
	}

	/// <summary>
	/// Replaces the stored dictionary with the given one.
	/// </summary>
	public void ReserveResource(Dictionary<string, ResourceHolder> res) {
		resereved_resource = res;
	}
}
