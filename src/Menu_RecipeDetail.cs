/*
 * Shows one recipe's detail panel in one of two modes: a browse mode with the collected pieces on
 * a static model and a tappable hint, and a piece-acquired mode that plays an animated reveal.
 * init or initPieceGet stores the recipe, picks the mode and opens the panel. LoadAPIData then
 * builds the models, texts and advice window for that mode. While the panel is opened, OnUpdateSub
 * sends each frame to the browse handler or to the effect handler. In acquired mode, m_EffectStep
 * is a step machine shared by the frame handler and two coroutines, moving START, MOVE,
 * FINISH_CHECK, EFFECT_UP_NUMBER, then TUTORIAL_MSG or straight to NONE. OnEscape destroys the
 * instantiated objects and closes the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Message;

public class Menu_RecipeDetail :EX2D_GUIController
{
	public const string GLOW_HEADER = "g_";
	/// <summary>
	/// Children whose names start with this prefix are treated as piece meshes by initGetPiece,
	/// LoadImage and the completion step in effectCheck.
	/// </summary>
	public const string PIECE_HEADER = "p_";
	public bool showDecsriptionWindow = true;
	public Vector3 PressedScale = new Vector3(1.1f,1.1f,1.1f);
	/// <summary>
	/// Sound effect path chosen when the reveal starts; kept so the frame handler can check whether
	/// that clip has finished before it starts the result BGM.
	/// </summary>
	private string playSePath = string.Empty;

	private enum RECIPE_EFFECT_TYPE
	{
		NONE,
		GET,
	}

	private enum EFFECT_STEP
	{
		NONE,
		START,
		MOVE,
		EFFECT_GET_PIECE_END_CHECK,
		EFFECT_UP_NUMBER,
		FINISH_CHECK,
		TUTORIAL_MSG,
	}
	
	/// <summary>
	/// Acted on only when m_EffectType is GET; each step is handed on either by UpdateSubTypeEffect
	/// or by the coroutine that polls for it.
	/// </summary>
	private EFFECT_STEP  m_EffectStep;
	
	private Transform m_EffectPiece;
	
	[SerializeField]
	private GameObject bgMask;
	
	private TextMesh m_TextTitle;
	private TextMesh m_TextInfo;
	private TextMesh m_UpTextInfo;
	private GameObject m_ImgComplete;
	
	private TextMesh m_TextEquip;
	
	private GameObject m_BackButton;
	private GameObject m_BackGround;
	private GameObject m_TitleLocator;
	

	
	[SerializeField]
	private GameObject m_rootTypeNormal, m_rootTypeEffect;

	[SerializeField]
	private GameObject m_CompDialog;

	/// <summary>
	/// Input state that TouchEvent reads and writes across frames to work out the touch phase and
	/// the tap timing.
	/// </summary>
	protected Vector3 mSubBeginInputPosition;
	protected Vector3 mSubPrevInputPosition;
	protected string mSubBeginInputButton;
	private bool mSubOnControllerStartingFrame;
	public TouchPhase mSubInputPhase;
	private float mSubTapTime;
	private GameObject mTouchObject;

	/// <summary>
	/// Requests both piece textures for a recipe ahead of time; does nothing for a null recipe.
	/// </summary>
	public void loadTextureInit(RecipeModel recipeModel )
	{
		if(recipeModel == null)
		{
			return;
		}
		
		ReqTexture( recipeModel.pieceSideTexture );
		ReqTexture( recipeModel.pieceTexture );
	}

	/// <summary>
	/// Returns at once if the image is already cached; otherwise starts the load with no success
	/// handler and only logs a failure.
	/// </summary>
	void ReqTexture( string textureName )
	{
		if( Singleton<HTTPRequest2>.I.isImageCache( textureName ) ) return;

		Singleton<HTTPRequest2>.I.LoadImage( textureName, null, delegate(WWW www){
			Debug.Log("LoadImage() encountered error : " + www.error);
		});
	}
	
	[SerializeField]
	private PrefabLocator _uIAdviceCharacterWindowLocator;
	/// <summary>
	/// Resolved through the prefab locator on every access rather than being stored.
	/// </summary>
	private UIAdviceCharacterWindow uIAdviceCharacterWindow
	{
		get { return _uIAdviceCharacterWindowLocator.GetInstance<UIAdviceCharacterWindow>(); }
	}


	/// <summary>
	/// Set to NONE by init and GET by initPieceGet; it selects the root hierarchy, the model
	/// layers, the model locator and which per-frame handler runs.
	/// </summary>
	private RECIPE_EFFECT_TYPE m_EffectType = RECIPE_EFFECT_TYPE.NONE;
	
	private bool m_ShowHint = false;

	/// <summary>
	/// Nothing runs until the panel state is Opened, so taps and effect steps wait until the open
	/// transition has finished.
	/// </summary>
	protected override void OnUpdateSub()
	{
		if(GetState() != EX2D_GUIController.State.Opened)
		{
			return;
		}

		if( m_EffectType == RECIPE_EFFECT_TYPE.NONE)
		{
			UpdateSub();
		}
		else
		{
			UpdateSubTypeEffect();
		}
	}

	/// <summary>
	/// setChildObject has to run first, because every text, button and background reference used
	/// below is looked up under the root of the current mode.
	/// </summary>
	protected override void LoadAPIData()
	{
		setChildObject();

		Transform rootModelLocator;
		if(m_EffectType == RECIPE_EFFECT_TYPE.GET)
		{
			m_rootTypeNormal.SetActive(false);
			m_rootTypeEffect.SetActive(true);

			rootModelLocator = m_RecipeAnmLocator;
			m_BackGround.SetActive( true );
		}
		else
		{
			m_rootTypeNormal.SetActive(true);
			m_rootTypeEffect.SetActive(false);

			rootModelLocator = m_RecipeLocator;
			m_BackGround.SetActive( true );

			// With no acquired piece, -1 matches no child index, so setPieceRenderer shows every
			// piece the player holds.
			m_getPieceNo = -1;
		}

		// Base and piece prefabs are loaded by name from Resources; ClearLocal after parenting
		// places each one at its locator's origin.
		m_BaseModel = Instantiate(Resources.Load("Prefabs/UI/Recipe/" + m_Recipe.baseModel)) as GameObject;
		m_BaseModel.transform.parent = rootModelLocator;
		m_BaseModel.transform.ClearLocal();

		m_PiecesModel = Instantiate(Resources.Load("Prefabs/UI/Recipe/" + m_Recipe.pieceModel)) as GameObject;
		m_PiecesModel.transform.parent = rootModelLocator;
		m_PiecesModel.transform.ClearLocal();

		if(m_EffectType == RECIPE_EFFECT_TYPE.GET)
		{
			m_BaseModel.SetLayer( LayerMaskDef.GUIModel );
			m_PiecesModel.SetLayer( LayerMaskDef.GUIModel );
			// デバイス向きに合わせて、ダイアログの位置を修正する必要がある
			//ローカルスケールを(1.0f,1.0f,1.0f) - > (2.0f, 2.0f, 1.0f) に修正 
			_uIAdviceCharacterWindowLocator.gameObject.GetComponent<ScaleOrientationHandler>().landscapeLocalScale = new Vector3(2.0f, 2.0f, 1.0f);
		}
		else
		{
			m_BaseModel.SetLayer( LayerMaskDef.GUIOverClip );
			m_PiecesModel.SetLayer( LayerMaskDef.GUIOverClip );
			_uIAdviceCharacterWindowLocator.gameObject.GetComponent<ScaleOrientationHandler>().landscapeLocalScale
				= new Vector3(1.0f, 1.0f, 1.0f); // 復帰
		}

		// In acquired mode the new piece's index is passed, so it stays hidden on the static model
		// while initGetPiece adds a separate animated copy in its place.
		setPieceRenderer(m_Recipe,m_PiecesModel,m_getPieceNo);
		
		for(int i=0;i<m_PiecesModel.transform.childCount;i++)
		{
			// Each piece child gets a tiny box collider.
			BoxCollider bcollider = ((BoxCollider)m_PiecesModel.transform.GetChild(i).gameObject.AddComponent("BoxCollider") );
			bcollider.size = new Vector3(0.01f,0.01f,0.0f);
		}

		if(m_Recipe.isCompleted)
		{
			m_TextTitle.text = m_Recipe.equipment.name;
		}
		else
		{
			// Until the recipe is complete, the equipment name is hidden behind a placeholder
			// title.
			m_TextTitle.text = " ？？？";
		}

		m_TextEquip.text = string.IsNullOrEmpty(m_Recipe.equipment.desc) 
			? string.Empty
			: m_Recipe.equipment.desc.Replace("<BR>", "\n");

		// The hint is rewritten on the model itself, with <BR> turned into newlines, and
		// HintDialog later shows it as is.
		m_Recipe.hint = string.IsNullOrEmpty(m_Recipe.hint) 
			? string.Empty
			: m_Recipe.hint.Replace("<BR>", "\n");

		m_CompDialog.SetActive(false);

		if(m_EffectType == RECIPE_EFFECT_TYPE.NONE)
		{
			// For example, 3 held pieces out of 8 shows "3/8"; a completed recipe shows the
			// complete image instead.
			m_TextInfo.text = m_Recipe.PieceCompCount.ToString() + "/" + m_Recipe.pieces.Count.ToString();
			
			if(m_Recipe.isCompleted)
			{
				m_TextInfo.gameObject.SetActive(false);
				m_ImgComplete.SetActive(true);
			}
			else
			{
				m_TextInfo.gameObject.SetActive(true);
				m_ImgComplete.SetActive(false);
			}

			uIAdviceCharacterWindow.gameObject.SetActive(true);
			uIAdviceCharacterWindow.gameObject.SetLayer(LayerMaskDef.GUIOverClip);
			uIAdviceCharacterWindow.gameObject.transform.parent.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		}
		else
		{
			
			// The counter is split in two. For example, with 8 pieces and PieceCompCount 3 after
			// this drop, the total text shows "/8" and the upper text shows 2, which
			// effectUpNumber later raises to 3.
			m_TextInfo.text = "/" + m_Recipe.pieces.Count.ToString();
			int tmpPieceComCount = m_Recipe.PieceCompCount - 1;
			m_UpTextInfo.gameObject.SetActive(true);
			m_UpTextInfo.text = tmpPieceComCount.ToString();
			m_TextInfo.gameObject.SetActive(true);
			m_ImgComplete.SetActive(false);
			
			// The frame handler picks up START on the next opened frame and starts the reveal.
			m_EffectStep = EFFECT_STEP.START;
			m_BackButton.SetActive(false);
			m_TextEquip.gameObject.SetActive(false);
			
			// The background is shrunk to 0.1 and hidden; effectCheck shows it again and tweens it
			// back to full scale.
			m_BackGround.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
			m_BackGround.SetActive(false);
			
			m_TextTitle.gameObject.SetActive(false);
			m_TitleLocator.SetActive(false);
			
			// Gloves get the opposite z tilt from other equipment, which are all posed the same
			// way.
			if(WeaponParameter.GetWeaponTypeByName(m_Recipe.equipment.model) == WeaponParameter.TYPE.GLOVE)
			{
				m_EquipModelLocator.gameObject.transform.localRotation = Quaternion.Euler(-45f,90f,-65f);
			}
			else
			{
				m_EquipModelLocator.gameObject.transform.localRotation = Quaternion.Euler(-45f,90f,65f);
			}

			initGetPiece();

			// The equipment model loads asynchronously and is created inactive; effectCheck waits
			// until m_EquipModel is set before swapping it in.
			List<LoadCommand> LoadCommands = new List<LoadCommand>();
			LoadCommands.Add( new LoadCommand(m_Recipe.equipment.model, m_Recipe.equipment.modelVersion ) );
			Singleton<ResourceManager>.I.Load
 				( LoadCommands, (Dictionary<string,ResourceHolder> resources)=>{
				m_EquipModel = Instantiate(resources[m_Recipe.equipment.model].Resource) as GameObject;
				m_EquipModel.transform.parent = m_EquipModelLocator;
				m_EquipModel.transform.ClearLocal();
				m_EquipModel.SetLayer(LayerMaskDef.GUIModel);
				m_EquipModel.SetActive(false);

			}, null, null
			);

			// The tutorial runs only for recipe id 1 when this is its first piece; tutorialFlag
			// makes effectUpNumber go to TUTORIAL_MSG, and the window sits at z 50 on the recipe
			// layer.
			if(m_Recipe.id == 1 && m_Recipe.PieceCompCount == 1)
			{
				tutorialFlag = true;
				uIAdviceCharacterWindow.gameObject.SetActive(true);
				uIAdviceCharacterWindow.gameObject.SetLayer(LayerMaskDef.GUIRecipe);
				uIAdviceCharacterWindow.gameObject.transform.parent.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, 50.0f);
			}
		}
		
		
		uIAdviceCharacterWindow.Init();
		// Starts with the hint hidden; for a completed recipe HintDialog returns at once, so the
		// window keeps the state set above.
		HintDialog(false);
	}

	/// <summary>
	/// Loads the single-piece prefab named after the piece model, an underscore and a two-digit
	/// index; for example "parts_08" and index 3 give "parts_08_03". It copies the material of the
	/// last p_ child, sets an unlit shader if the recipe is complete or a grayscale shader if not,
	/// and shares that copy across every p_ child. effectCheck waits for this object's animation to
	/// finish.
	/// </summary>
	private void initGetPiece()
	{
		m_GetPiece = Instantiate(Resources.Load("Prefabs/UI/Recipe/" + m_Recipe.pieceModel + "_" + string.Format("{0:00}", m_getPieceNo))) as GameObject;
		m_GetPiece.transform.parent = m_PiecesModel.transform;
		m_GetPiece.transform.localPosition = Vector3.zero;
		m_GetPiece.transform.localScale = Vector3.one;
		m_GetPiece.SetLayer(LayerMaskDef.GUIModel);

		Shader unlitShader = Shader.Find("Unlit/Texture");
		Shader grayShader = Resources.Load("Shaders/Mobile-UnlitGrayScaled") as Shader;
		Material pieceMaterial = null;

		for(int i=0;i<m_GetPiece.transform.childCount;i++)
		{
			if(m_GetPiece.transform.GetChild(i).gameObject.name.StartsWith(PIECE_HEADER))
			{
				pieceMaterial = new Material(m_GetPiece.transform.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>().sharedMaterial);
			}
		}

		if(m_Recipe.isCompleted)
		{
			pieceMaterial.shader = unlitShader;
		}
		else
		{
			pieceMaterial.shader = grayShader;
		}

		for(int i=0;i<m_GetPiece.transform.childCount;i++)
		{
			if(m_GetPiece.transform.GetChild(i).gameObject.name.StartsWith(PIECE_HEADER))
			{
				m_GetPiece.transform.GetChild(i).gameObject.renderer.sharedMaterial = pieceMaterial;
			}
		}

		// The piece texture goes onto the material whose name starts with "parts00_u", after the
		// shared copy has been assigned.
		LoadImage(m_Recipe.pieceTexture, m_GetPiece, "parts00_u");
	}

	/// <summary>
	/// Looks up each part by fixed child name. The effect root nests separate TotalText and UpText
	/// meshes under CompleteInfo/text, while the normal root has one text mesh there, so
	/// m_UpTextInfo is null in browse mode.
	/// </summary>
	private void setChildObject()
	{
		GameObject root;
		if(m_EffectType == RECIPE_EFFECT_TYPE.NONE)
		{
			root = m_rootTypeNormal;
		}
		else
		{
			root = m_rootTypeEffect;
		}

		m_BackGround = root.transform.FindChild("Background").gameObject;
		m_BackButton = root.transform.FindChild("ButtonClose").gameObject;

		if(m_EffectType == RECIPE_EFFECT_TYPE.NONE)
		{
			m_TextInfo = root.transform.FindChild("CompleteInfo").gameObject.transform.FindChild("text").GetComponent<TextMesh>();
			m_UpTextInfo = null;
		}
		else
		{
			m_TextInfo = root.transform.FindChild("CompleteInfo").gameObject.transform.FindChild("text").gameObject.transform.FindChild("TotalText").GetComponent<TextMesh>();
			m_UpTextInfo = root.transform.FindChild("CompleteInfo").gameObject.transform.FindChild("text").gameObject.transform.FindChild("UpText").GetComponent<TextMesh>();
		}

		m_TextTitle = root.transform.FindChild("Background").gameObject.transform.FindChild("TitleLocator").gameObject.transform.FindChild("TextTitle").GetComponent<TextMesh>();
		m_ImgComplete = root.transform.FindChild("CompleteInfo").gameObject.transform.FindChild("Img").gameObject;
		m_TextEquip = root.transform.FindChild("Background").gameObject.transform.FindChild("TitleLocator").gameObject.transform.FindChild("TextEquip").GetComponent<TextMesh>();
		m_TitleLocator = root.transform.FindChild("Background").gameObject.transform.FindChild("TitleLocator").gameObject;
	}

	/// <summary>
	/// Copies the first child's MeshRenderer material once, picks the shader (unlit when complete,
	/// grayscale otherwise) and shares it among the visible pieces. Child i is matched to
	/// pieces[i]. For example, with pieces 0 to 2 held and index 2, children 0 and 1 are shown,
	/// child 2 is hidden for the animated copy, and the rest stay hidden.
	/// </summary>
	private void setPieceRenderer(RecipeModel recipeModel, GameObject pieceModel, int effectPieceIndex)
	{
		LoadImage(recipeModel.pieceTexture, pieceModel, "parts00_u");
		LoadImage(recipeModel.pieceSideTexture, pieceModel, "parts01_u");

		Shader unlitShader = Shader.Find("Unlit/Texture");
		Shader grayShader = Resources.Load("Shaders/Mobile-UnlitGrayScaled") as Shader;
		Material pieceMaterial = new Material(pieceModel.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().sharedMaterial);

		if(recipeModel.isCompleted)
		{
			pieceMaterial.shader = unlitShader;
		}
		else
		{
			pieceMaterial.shader = grayShader;
		}

		for(int i=0;i<pieceModel.transform.childCount;i++)
		{
			if(recipeModel.pieces[i].isHaving)
			{
				if(i == effectPieceIndex)
				{
					pieceModel.transform.GetChild(i).gameObject.renderer.enabled = false;
				}
				else
				{
					pieceModel.transform.GetChild(i).gameObject.renderer.enabled = true;
					pieceModel.transform.GetChild(i).gameObject.renderer.sharedMaterial = pieceMaterial;
				}
			}
			else
			{
				pieceModel.transform.GetChild(i).gameObject.renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Set when a touch begins on the target object and cleared on release; TouchEvent reports a
	/// tap only on that release.
	/// </summary>
	private bool m_showDetail = false; 
	/// <summary>
	/// Holds the particle set that FINISH_CHECK polls: set00 for a normal drop, or set01 spawned
	/// later when the recipe completes.
	/// </summary>
	private GameObject m_Effect1 = null;
	private GameObject m_Effect2 = null;
	private GameObject m_GetPiece = null;

	/// <summary>
	/// True from the start of the reveal until both the sound effect and the BGM player are silent;
	/// the result BGM is then started once.
	/// </summary>
	private bool effectStart = false;

	void Awake()
	{
		// Turns on the sub-update so OnUpdateSub is called each frame.
		EnableUpdateSub = true;
	}
	private int tutorialMsgNum = 0;
	private bool tutorialFlag = false;
	/// <summary>
	/// Subs the update.
	/// </summary>
	private void UpdateSub()
	{
		// Each completed tap on the advice window toggles the hint.
		if(TouchEvent("UIAdviceWindowLocator"))
		{
			if(!m_ShowHint)
			{
				HintDialog(true);
			}
			else
			{
				HintDialog(false);
			}
		}
	}
	
	private void UpdateSubTypeEffect()
	{
		if(m_EffectStep == EFFECT_STEP.START)
		{
			// A piece index at or past the piece count stops the sequence at once, and the back
			// button stays hidden from LoadAPIData.
			if(m_Recipe.pieces.Count <= m_getPieceNo)
			{
				m_EffectStep = EFFECT_STEP.NONE;
				return;
			}
			
			
			// MOVE is set before the coroutine starts; effectCheck waits for exactly this step
			// before doing anything.
			m_EffectStep = EFFECT_STEP.MOVE;
			StartCoroutine( effectCheck() );
			
			if(m_Recipe.isCompleted)
			{
				playSePath = Singleton<Sounds>.I.UISEParameter.Recipe_Comp;
			}
			else
			{
				playSePath = Singleton<Sounds>.I.UISEParameter.Recipe_Get;
			}
			Singleton<Sounds>.I.PlayUISE(playSePath);
			effectStart = true;
		}
		else if(m_EffectStep == EFFECT_STEP.FINISH_CHECK)
		{
			// Children without a ParticleSystem are skipped. The step moves on only when every
			// particle child of m_Effect1 reports stopped; until then it is checked again next
			// frame.
			bool isEnd = true;
			
			for(int i=0;i<m_Effect1.transform.childCount;i++)
			{
				
				ParticleSystem pSys = m_Effect1.transform.GetChild(i).gameObject.GetComponent<ParticleSystem> ();
				
				if (!pSys) {
					continue;
				}
				
				if(!pSys.isStopped)
				{
					isEnd = false;
					break;
				}
			}
			
			if(isEnd)
			{
				Destroy(m_Effect1);
				m_TextInfo.gameObject.SetActive(true);

				m_EffectStep = EFFECT_STEP.EFFECT_UP_NUMBER;
				StartCoroutine( effectUpNumber() );
			}
		}else if(m_EffectStep == EFFECT_STEP.TUTORIAL_MSG)
		{
			// The tutorial advances one page per tap: MSG2, then MSG3, then the third tap hides
			// the window, ends the sequence and shows the back button.
			if(TouchEvent("UIAdviceWindowLocator"))
			{
				tutorialMsgNum++;
				if(tutorialMsgNum == 1)
				{
					uIAdviceCharacterWindow.SetText( GameString.GetString(Common_msg.TUTORIAL_RECIPE_MSG2) );
				}
				else if(tutorialMsgNum == 2)
				{
					uIAdviceCharacterWindow.SetText( GameString.GetString(Common_msg.TUTORIAL_RECIPE_MSG3) );
				}
				else
				{
					uIAdviceCharacterWindow.gameObject.SetActive(false);
					uIAdviceCharacterWindow.Hide();
					m_EffectStep = EFFECT_STEP.NONE;
					m_BackButton.SetActive(true);
				}
			}
		}
		
		// Checked every frame whatever the step, so the result BGM follows the sound effect even
		// after the sequence has ended.
		if(effectStart)
		{
			AudioClip clip = UISEParameter.GetClip(playSePath);
			if (!Singleton<Sounds>.I.isPlaying(clip) && !Singleton<Sounds>.I.m_BGMPlayer.isPlaying)
			{
				Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Result_DL);
				effectStart = false;
			}
		}
	}

	/// <summary>
	/// After 0.45 s it shows the title and grows the background, waits for the acquired piece's
	/// animation to end, then spawns set02 for a completed recipe or set00 otherwise. For a
	/// completed recipe it also adds set01, waits for the equipment model, swaps it in for the base
	/// and pieces, and spins it.
	/// </summary>
	IEnumerator effectCheck()
	{
		while(m_EffectStep != EFFECT_STEP.MOVE)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds(0.45f);
		
		m_TitleLocator.SetActive(true);
		m_BackGround.SetActive(true);
		
		m_TextTitle.gameObject.SetActive(true);
		
		iTween.ScaleTo(m_BackGround, iTween.Hash( "scale",Vector3.one, "time", 0.2f ));
		
		while (m_GetPiece.animation.isPlaying)
		{
			yield return null;
		}

		if(m_Recipe.isCompleted)
		{

			m_Effect2 = Instantiate(Resources.Load("Prefabs/UI/Recipe/Effect/re_effect_set02")) as GameObject;
			m_Effect2.transform.parent = m_PiecesModel.transform;
			m_Effect2.transform.localPosition = Vector3.zero;
			m_Effect2.transform.localScale = Vector3.one;
			m_Effect2.SetLayer(LayerMaskDef.GUIModel);
		}
		else
		{

			m_Effect1 = Instantiate(Resources.Load("Prefabs/UI/Recipe/Effect/re_effect_set00")) as GameObject;
			m_Effect1.transform.parent = m_PiecesModel.transform;
			m_Effect1.transform.localPosition = Vector3.zero;
			m_Effect1.transform.localScale = Vector3.one;
			m_Effect1.SetLayer(LayerMaskDef.GUIModel);
		}
		
		if(m_Recipe.isCompleted)
		{
			yield return new WaitForSeconds(0.8f);
			
			m_Effect1 = Instantiate(Resources.Load("Prefabs/UI/Recipe/Effect/re_effect_set01")) as GameObject;
			m_Effect1.transform.parent = m_PiecesModel.transform;
			m_Effect1.transform.localPosition = Vector3.zero;
			m_Effect1.transform.localScale = Vector3.one;
			
			m_Effect1.SetLayer(LayerMaskDef.GUIModel);
			
			yield return new WaitForSeconds(1.0f);
			
			// Waits for the asynchronous equipment load started in LoadAPIData.
			while (m_EquipModel == null)
			{
				yield return null;
			}
			
			m_BaseModel.SetActive(false);
			m_EquipModel.SetActive(true);
			
			m_GetPiece.SetActive(false);
			
			for(int i=0;i<m_PiecesModel.transform.childCount;i++)
			{
				if(m_PiecesModel.transform.GetChild(i).gameObject.name.StartsWith(PIECE_HEADER) )
				{
					m_PiecesModel.transform.GetChild(i).gameObject.GetComponent<MeshRenderer>().enabled = false;
					
				}
			}
			
			
			// The start rotation is captured once; each tween update applies a turn of val degrees
			// about world up to it, so the model makes one full turn in 1 s and ends at its start
			// pose.
			var originRot = m_EquipModelLocator.rotation;
			
			iTween.ValueTo(m_EquipModelLocator.gameObject, iTween.Hash( "from",0.0f, "to", -360f, "time", 1f, "onupdate", 
			(System.Action<float>)((float val) => {
				var axis = Quaternion.AngleAxis( val, Vector3.up );
				m_EquipModelLocator.rotation = axis * originRot; 
			})
			));

		}
		
		// In the completed case this is reached as soon as the spin tween starts, not when it
		// ends.
		m_EffectStep = EFFECT_STEP.FINISH_CHECK;
	}

	/// <summary>
	/// Grows the counter to 1.5 over 0.5 s, swaps in the new count at the peak, then shrinks it
	/// back over 0.4 s.
	/// </summary>
	IEnumerator effectUpNumber()
	{
		while(m_EffectStep != EFFECT_STEP.EFFECT_UP_NUMBER)
		{
			yield return null;
		}
		
		Vector3 upScale = new Vector3(1.5f,1.5f,1.5f);
		iTween.ScaleTo(m_UpTextInfo.gameObject, iTween.Hash( "scale",upScale, "time", 0.5f ));
		
		yield return new WaitForSeconds(0.5f);
		
		m_UpTextInfo.text = m_Recipe.PieceCompCount.ToString();
		
		iTween.ScaleTo(m_UpTextInfo.gameObject, iTween.Hash( "scale",Vector3.one, "time", 0.4f ));
		
		// For a completed recipe, after 0.8 s the counter is replaced by the complete image and
		// the completion dialog opens with the equipment name formatted into its message.
		if(m_Recipe.isCompleted)
		{	
			yield return new WaitForSeconds(0.8f);
			
			m_UpTextInfo.gameObject.SetActive(false);
			m_TextInfo.gameObject.SetActive(false);
			m_ImgComplete.SetActive(true);
			
			var dialog = m_CompDialog.gameObject.GetComponent<RecipeCompDialog>();
			dialog.OnOpenWithAction( ()=>{}, null, 
				string.Format(GameString.GetString(Common_msg.RECIPE_COMP_MSG),m_Recipe.equipment.name), string.Empty);
		}
		
		if(tutorialFlag)
		{
			uIAdviceCharacterWindow.gameObject.SetActive(true);
			uIAdviceCharacterWindow.SetText( GameString.GetString(Common_msg.TUTORIAL_RECIPE_MSG1) );
			uIAdviceCharacterWindow.Show();
			m_EffectStep = EFFECT_STEP.TUTORIAL_MSG;
			tutorialMsgNum = 0;
		}
		else
		{
			m_BackButton.SetActive(true);
			m_EffectStep = EFFECT_STEP.NONE;
		}
	}

	/// <summary>
	/// Touchs the event.
	/// </summary>
	/// <returns>bool.</returns>
	/// <param name="touchObjectName">Touch object name.</param>
	private bool TouchEvent(string touchObjectName)
	{
		// The phase defaults to Canceled on every call. Touch input uses only the first touch;
		// with no touch, the mouse stands in: button down gives Began, dragging gives Moved,
		// release gives Ended.
		mSubInputPhase = TouchPhase.Canceled;
		
		Vector3 fingerPos ;
		
		if( Input.touchCount > 0 )
		{
			fingerPos = Input.GetTouch( 0 ).position;
			
			if( !mSubOnControllerStartingFrame )
			{
				mSubInputPhase = Input.GetTouch( 0 ).phase;
			}
			else
			{
				mSubInputPhase = TouchPhase.Began;
				mSubPrevInputPosition = fingerPos;
			}
			
			mSubOnControllerStartingFrame = false;
		}
		else
		{
			// マウス対応
			if( Input.GetMouseButtonDown( 0 ))
			{
				mSubInputPhase = TouchPhase.Began;
				mSubPrevInputPosition = Input.mousePosition;
			}
			
			// Counts as Moved only when the mouse has moved from the stored position while the
			// button is held.
			if(mSubPrevInputPosition != Input.mousePosition && Input.GetMouseButton( 0 ) )
			{
				if( !mSubOnControllerStartingFrame )
				{
					mSubInputPhase = TouchPhase.Moved;
				}
				else
				{
					mSubInputPhase = TouchPhase.Began;
					mSubPrevInputPosition = Input.mousePosition;
					mSubOnControllerStartingFrame = false;
				}
			}

			if( Input.GetMouseButtonUp(0) )
			{
				mSubInputPhase = TouchPhase.Ended;
			}
			
			fingerPos = Input.mousePosition;
		}


		// A new Began is ignored while a press is already being tracked.
		if( mSubInputPhase == TouchPhase.Began && !m_showDetail)
		{
			// Presses closer together than 0.2 s are dropped without a raycast; for example, a
			// press at 1.10 s after one at 1.00 s is ignored, and mSubTapTime stays 1.00.
			if(Time.time - mSubTapTime < 0.2f) return false;

			
			mSubBeginInputPosition = fingerPos;
			mSubBeginInputButton = string.Empty;
			mSubTapTime = Time.time;
			Ray cRay = GUICamera.ScreenPointToRay( fingerPos );
			
			RaycastHit cRayRit;
			if( Physics.Raycast( cRay, out cRayRit ) )
			{
				mTouchObject = cRayRit.collider.gameObject;
				// Only a collider whose object has exactly the given name arms the tap; a hit on
				// any other object does not.
				if( mTouchObject != null && mTouchObject.name == touchObjectName )
				{
					m_showDetail = true;

				}
			}
		}
		else if( mSubInputPhase == TouchPhase.Ended && m_showDetail)
		{
			m_showDetail = false;
			mTouchObject = null;
			
			// A release after an armed press returns true even if the pointer has left the object.
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Hints the dialog.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	private void HintDialog(bool show)
	{
		// Completed recipes never show or hide the hint window here.
		if(m_Recipe.isCompleted )
		{
			return;
		}
		
		if( show )
		{
			uIAdviceCharacterWindow.gameObject.SetActive(true);
			uIAdviceCharacterWindow.SetText( m_Recipe.hint );
			uIAdviceCharacterWindow.Show();
			m_ShowHint = true;
		}
		else
		{
			uIAdviceCharacterWindow.gameObject.SetActive(false);
			uIAdviceCharacterWindow.Hide();
			m_ShowHint = false;
		}
	}

	private GameObject m_BaseModel;
	private GameObject m_PiecesModel;
	private GameObject m_EquipModel;
	
	[SerializeField]
	private Transform m_RecipeLocator;
	[SerializeField]
	private Transform m_RecipeAnmLocator;
	[SerializeField]
	private Transform m_EquipModelLocator;

	private RecipeModel m_Recipe;

	public RecipeModel Recipe
	{
		get { return m_Recipe; }
	}
	
	/// <summary>
	/// Browse-mode entry: stores the recipe, sets the backdrop mask, opens with the "UpIn"
	/// transition and calls oncomplete, if given, when the panel closes.
	/// </summary>
	public void init(RecipeModel recipeModel, System.Action oncomplete ,bool bgMaskEnable = false )
	{
		m_Recipe = recipeModel;
		
		m_EffectType = RECIPE_EFFECT_TYPE.NONE;

		bgMask.SetActive( bgMaskEnable );


		OpenPanel("UpIn",true);

		OnCloseCallback = () =>
		{
			if(oncomplete != null) oncomplete();
		};
	}

	private int m_getPieceNo;

	/// <summary>
	/// Fades out any playing BGM so the reveal sound stands alone (the result BGM follows later),
	/// then stores the recipe and the new piece's index and opens with the "None" transition.
	/// </summary>
	public void initPieceGet(RecipeModel recipeModel, int getPieceNo, System.Action oncomplete)
	{

		if(Singleton<Sounds>.I.m_BGMPlayer.isPlaying)
		{
			Singleton<Sounds>.I.FadeOutBGM(1,null,true);
		}

		m_Recipe = recipeModel;

		m_EffectType = RECIPE_EFFECT_TYPE.GET;
		
		m_getPieceNo = getPieceNo;
		
		OpenPanel("None",true);
		
		OnCloseCallback = () =>
		{
			if(oncomplete != null) oncomplete();
		};

	}

	/// <summary>
	/// On success, for each p_ child, sets the texture on the first shared material whose name
	/// starts with targetMaterial. Because the material is shared, every renderer using it changes.
	/// If the target object was destroyed before the image arrived, Unity's null check makes the
	/// callback do nothing.
	/// </summary>
	public void LoadImage(string textureName, GameObject pieceModel, string targetMaterial)
	{
		Singleton<HTTPRequest2>.I.LoadImage(textureName, new ImageSuccess((UnityEngine.Texture2D image, string image_path) => {
			
			if(pieceModel == null)
			{
				return;
			}
			
			for(int i=0;i<pieceModel.transform.childCount;i++)
			{
				
				if(pieceModel.transform.GetChild(i).gameObject.name.StartsWith(PIECE_HEADER))
				{
				
					int materialsNum = pieceModel.transform.GetChild(i).gameObject.renderer.sharedMaterials.Length;
					
					for(int j=0;j<materialsNum;j++)
					{
						if(pieceModel.transform.GetChild(i).gameObject.renderer.sharedMaterials[j].name.StartsWith(targetMaterial))
						{
							pieceModel.transform.GetChild(i).gameObject.renderer.sharedMaterials[j].mainTexture = image;
							break;
						}
					}
				}
			}
		}), new ImageFail((WWW www) => {
			Debug.Log("LoadImage() encountered error : " + www.error);
		}));
	}
	
	
	// Override the PlayOpenAnimation().
    protected override void PlayOpenAnimation( string animationName )
    {
        base.PlayOpenAnimation( animationName );
        // Plays the named transition ("UpIn" or "None" from the init methods) on top of the base
        // open behaviour.
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    // Override the PlayCloseAnimation().
    protected override void PlayCloseAnimation( string animationName )
    {
		Debug.Log("PlayClose =" + animationName);
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }


	/// <summary>
	/// Raises the button pressed event.
	/// </summary>
	/// <param name="iButton">I button.</param>
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		base.OnButtonTouched( iButton );

		// Only the close button is handled; it runs the same teardown as escape.
		switch (iButton.name) 
		{
		    case "ButtonClose":
		    OnEscape();
		    break;

		default:
			break;
		}

	}

	/// <summary>
	/// レシピ画面の終了処理 ボタン検出用
	/// </summary>
	public override void OnEscape()
    {
		// Destroys everything this panel instantiated before closing, so that reopening builds
		// fresh models.
		if (m_BaseModel != null)
		{
			Destroy(m_BaseModel);
			m_BaseModel = null;
		}
		
		if (m_EquipModel != null)
		{
			Destroy(m_EquipModel);
			m_EquipModel = null;
		}
		
		if (m_PiecesModel != null)
		{
			for(int i=0;i<m_PiecesModel.transform.childCount;i++)
			{
				Destroy(m_PiecesModel.transform.GetChild(i).gameObject);
			}
			Destroy(m_PiecesModel);
			m_PiecesModel = null;
		}
		
		if (m_GetPiece != null)
		{
			Destroy(m_GetPiece);
		}
		
		if (m_Effect1 != null)
		{
			Destroy(m_Effect1);
		}

		_ClosePanel ();
    }

	/// <summary>
	/// Debugs the set recipe model.
	/// </summary>
	/// <param name="dropPieceNo">Drop piece no.</param>
	/// <param name="pieceNum">Piece number.</param>
	/// <param name="setRecipeModel">Set recipe model.</param>
	/// <param name="setDropPieceNo">Set drop piece no.</param>
	public static void DebugSetRecipeModel( int dropPieceNo,int pieceNum,ref RecipeModel setRecipeModel, ref int setDropPieceNo)
	{
		// Builds a sample recipe for testing the reveal. pieceNum must be 4, 6 or 8, and
		// dropPieceNo must be below it; otherwise the error is logged and the refs are left
		// unchanged. For example, dropPieceNo 2 and pieceNum 6 give "parts_06" with pieces 0 to 2
		// held, and dropPieceNo 5 also marks the recipe completed.
		int[] okNum = new int[]{4,6,8};
		if(dropPieceNo >= pieceNum)
		{
			Debug.LogError("pieceNum(" + pieceNum + ")=< dropPieceNo(" + dropPieceNo + ")");
			return;
		}
			
		if(Array.IndexOf(okNum, pieceNum) == -1)
		{
			Debug.LogError("pieceNum=" + pieceNum + ",setDropPieceNo=" + setDropPieceNo);
			return;
		}
		

		setRecipeModel = new RecipeModel();
		setRecipeModel.baseModel = "base_box";
		setRecipeModel.pieceModel = "parts_0" + pieceNum;
		setRecipeModel.pieceTexture = "re_w_r_1040_01";
		setRecipeModel.pieces = new List<RecipePieceModel>();
		for(int i=0;i<pieceNum;i++)
		{
			RecipePieceModel repm = new RecipePieceModel();
			repm.id = i + 1;
			repm.no =  i;
			
			if(i <= dropPieceNo)
			{
				repm.isHaving = true;
			}
			else
			{
				repm.isHaving = false;
			}
			
			setRecipeModel.pieces.Add( repm );
		}
		
		if(dropPieceNo == pieceNum - 1)
		{
			setRecipeModel.isCompleted = true;
		}
		
		
		setRecipeModel.equipment = new EquipmentModel();
		setRecipeModel.equipment.name = "Sample Reward";
		setRecipeModel.name = "Sample";
		setRecipeModel.equipment.model = "w_r_1040_01";
		setRecipeModel.equipment.modelVersion = 1;
	}
}
