/*
 * Covers GUI screen changes with a foreground sprite: it fades to a solid color, swaps the
 * background texture and GUI panels while the screen is hidden, then fades back. Background
 * textures are looked up by name in BgList and loaded from Resources under "bg/". When that load
 * finds nothing, the texture is fetched through HTTPRequest2 instead. The Gacha name loads a scene
 * additively instead of a texture. The bgSet field keeps the last entry looked up, and later
 * texture assignment and orientation resizing read it. IsFading is set when each fade starts and
 * is cleared only when FadeIn finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUIBgManager : Singleton<GUIBgManager> {
	public List<GUIBgSet> BgList;
	[SerializeField] private exSprite m_Background = null;
	[SerializeField] private exSprite m_Foreground = null;
	/// <summary>
	/// Serves both as a bgName or ChangeBg name that picks the gacha path and as the scene name
	/// passed to LoadLevelAdditiveAsync.
	/// </summary>
	public static readonly string GachaScene = "Gacha";

	public exSprite Background{
		get{ return m_Background; }
		set{ m_Background = value; }
	}
	public exSprite Foreground{
		get{ return m_Foreground; }
		set{ m_Foreground = value; }
	}
	/// <summary>
	/// Whatever object is assigned here is destroyed once the screen is covered in TransitionImpl
	/// and ChangeBg, and at once in ChangeBGWithNoFade.
	/// </summary>
	public GameObject Instance;
	public bool IsFading ;
	GUIBgSet bgSet;
	private GameObject m_Mask = null;
	private exSpriteBorder m_MaskSprite = null;
	private Camera m_GUIBGCamera = null;

	/// <summary>
	/// If "GUI/Mask" is not found, m_Mask and m_MaskSprite stay null, and the later mask calls
	/// depend on them.
	/// </summary>
	protected override void Initialize(){
		m_Mask = GameObject.Find( "GUI/Mask" );
		if( m_Mask != null ) m_MaskSprite = m_Mask.GetComponent<exSpriteBorder>();

		// Both this field and the inherited camera property are used below for the same camera.
		m_GUIBGCamera = camera ;

		if( SceneManager.I.OnGUIBgManagerIntialized != null ){
			SceneManager.I.OnGUIBgManagerIntialized() ;
		}
	}
	
	public void ChangeBg(string name) {
		ChangeBg(name, null);
	}
	
	public void Transition(EX2D_GUIController from, EX2D_GUIController to, Action OnCompleteFadeOut = null, Action OnCompleteFadeIn = null,
		string bgName = null, bool zoom = false, bool req_my = true)
	{
		// Starts from the foreground's current alpha, so a screen that is already partly covered
		// keeps fading on instead of flashing back to clear.
		TransitionImpl(from, to, Foreground.color.a, 
					OnCompleteFadeOut, OnCompleteFadeIn, Color.black,
					bgName, zoom, req_my);
	}

	public void TransitionWhiteOut(EX2D_GUIController from, EX2D_GUIController to, Action OnCompleteFadeOut, Action OnCompleteFadeIn,
		string bgName = null, bool zoom = false, bool req_my = true)
	{
		TransitionImpl(from, to, Foreground.color.a, 
		               OnCompleteFadeOut, OnCompleteFadeIn, Color.white,
		               bgName, zoom, req_my);
	}
	
	/// <summary>
	/// Lets the caller pick the starting alpha. For example, 1 starts fully covered, so the
	/// fade-out step only waits its 0.5 seconds.
	/// </summary>
	public void Transition(EX2D_GUIController from, EX2D_GUIController to, float startBgAlpha, Action OnCompleteFadeOut, Action OnCompleteFadeIn,
		string bgName = null, bool zoom = false, bool req_my = true)
	{
		TransitionImpl(from, to, startBgAlpha, OnCompleteFadeOut, OnCompleteFadeIn, Color.black,
					bgName, zoom, req_my);
	}

	void TransitionImpl(EX2D_GUIController from, EX2D_GUIController to, float startBgAlpha, Action OnCompleteFadeOut, 
		Action OnCompleteFadeIn, Color fadeColor, string bgName = null, bool zoom = false, bool req_my = true)
	{
		// Only alpha differs between the endpoints. For example, black with startBgAlpha 0.3
		// tweens from (0,0,0,0.3) to (0,0,0,1).
		var fromColor = new Color( fadeColor.r, fadeColor.g, fadeColor.b, startBgAlpha );
		var zeroAlpha = new Color( fadeColor.r, fadeColor.g, fadeColor.b, 0 );

		// Both panels stop taking input while the screen changes.
		if( from != null ){
			from.ControllerEnabled = false ;
		}

		if( to != null ){
			to.ControllerEnabled = false ;
		}

		IsFading = true;
		m_Mask.SetActive( true ); 
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", fromColor,
			"to", fadeColor,
			"time", 0.5F,
			"onupdate", (Action<Color>)(color => {
				Foreground.color = color;
				Foreground.Commit();
				Foreground.gameObject.SetActive(true);
		}),

		"oncomplete", (Action<Color>)(color => {
			// The orthographic size is reset on every transition: 400 in portrait, 225 in
			// landscape.
			if( Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT ){
				m_GUIBGCamera.orthographicSize = 400; // portrait
			}else{
				m_GUIBGCamera.orthographicSize = 225; // landscape
			}

			if( zoom ){
				// Zoom shrinks the view to three quarters, so 400 becomes 300 and 225 becomes
				// 168.75. It also drops the background by 100 units.
				m_GUIBGCamera.orthographicSize = m_GUIBGCamera.orthographicSize / 4f * 3f;
				Background.transform.localPosition = new Vector3(Background.transform.localPosition.x, -100, Background.transform.localPosition.z );
			}else{
				Background.transform.localPosition = new Vector3(Background.transform.localPosition.x, 0, Background.transform.localPosition.z );
			}

			if(Instance != null){
				Destroy(Instance);
			}

			if( from != null ){
				from.ClosePanel("None");
			}

			if(OnCompleteFadeOut != null) OnCompleteFadeOut();
			// Runs after the old panel is closed and the fade-out callback has run, so assets that
			// only those referenced can be released.
			Resources.UnloadUnusedAssets ();

			if( from != null ){
				// Leaving either of these menus destroys the GachaRoot that LoadGachaScene added
				// and keeps the mask showing.
				if( from.GetType() == typeof(Menu_Gacha) ||
				    from.GetType() == typeof(Menu_GouseiMain) )
				{
					m_MaskSprite.color = m_MaskSprite.color ; m_MaskSprite.Commit();
					m_Mask.SetActive( true );

					Destroy( GetGachaRoot() );
				}
			}

			camera.isOrthoGraphic = true;
	
			if( bgName != null ){
				if( bgName == GachaScene ){
					// In the gacha path, the scene is loaded first, then `to` is opened. Its
					// CompleteOpen fades the mask and the foreground away, re-enables both
					// controllers and runs OnCompleteFadeIn.
					StartCoroutine( LoadGachaScene( ()=>{
						to.CompleteOpen = ()=>{
							// Hide Mask
							iTween.ValueTo(m_Mask.gameObject, iTween.Hash(
								"from", fadeColor,
								"to", zeroAlpha,
								"time", 0.5F,
								"onupdate", (Action<Color>)(colorOut => {
								m_MaskSprite.color = colorOut ;
								m_MaskSprite.Commit() ;
							}),
							"oncomplete", (Action<Color>)(colorOut => {
								m_Mask.SetActive( false );
							})
							));

							FadeIn( null );

							if( from != null ){
								from.ControllerEnabled = true ;
							}
						
							if( to != null ){
								to.ControllerEnabled = true ;
							}

							if(OnCompleteFadeIn != null) OnCompleteFadeIn();
						};
						to.OpenPanel("None", req_my);
					}));

					// Returning here keeps the common code below from opening `to` a second time
					// and from overwriting its CompleteOpen.
					return;
				}

				bgSet = BgList.Find( (GUIBgSet c) => {
					return c.name == bgName;
				} );

				if( bgSet != null ){
					m_GUIBGCamera.enabled = true;
					LoadBgToAssign( bgSet );
				}else{
					// An empty name turns off the background camera without logging an error. A
					// null bgName leaves the background and camera as they are.
					if( bgName != string.Empty ){
						Debug.LogError( "[GUIBgManager] specified BgName is not found. : " + bgName );
					}
					m_GUIBGCamera.enabled = false ;
				}
			}
			
			if( to != null ){
				// FadeIn starts only once the new panel reports that it has opened, so the panel
				// is never shown half-built.
				to.CompleteOpen = () => {
					FadeIn(OnCompleteFadeIn);
				};

				to.OpenPanel("None", req_my);
			} else {
				FadeIn(OnCompleteFadeIn);
			}
		})
		));
	}

	public void SetBgBlack() {
		Background.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Always fades from transparent black, whatever the foreground alpha is now. For the Gacha
	/// name, only the action runs: no texture is loaded and no FadeIn follows, so the screen stays
	/// covered and IsFading stays true until something else fades in.
	/// </summary>
	public void ChangeBg(string name, Action action) {
		if(!Background.active){
			Background.active = true;
		}

		IsFading = true;
		bgSet = BgList.Find( (GUIBgSet c) => {
			return c.name == name;
		} );

		Foreground.gameObject.SetActive(true);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", new Color(0.0f, 0.0f, 0.0f, 0.0f),
			"to", Color.black,
			"time", 0.5F,
			"onupdate", (Action<Color>)(color => {
				Foreground.color = color;
				Foreground.Commit();
				Foreground.gameObject.SetActive(true);
		}),

		"oncomplete", (Action<Color>)(color => {
			if(Instance != null){
				Destroy(Instance);
			}
			if(action != null) action();

			if( name == GachaScene ){
			}else{
				camera.isOrthoGraphic = true;
				if(bgSet != null) {
					LoadBgToAssign( bgSet );
				}

				FadeIn( null );
			}
		})
		));
	}

	/// <summary>
	/// Swaps the background with no fade. A name missing from BgList is handed to HTTPRequest2 as
	/// an image to download, and complete runs once it is assigned. A null or empty name just
	/// clears the texture, and complete never runs. Because bgSet is then null, AssignBgTexture
	/// keeps the sprite's current size.
	/// </summary>
	public void ChangeBGWithNoFade(string name, Action complete = null) {
		if(!Background.active){
			Background.active = true;
		}
		
		bgSet = BgList.Find( (GUIBgSet c) => {
						return c.name == name;
		} );

		if(Instance != null){
			Destroy(Instance);
		}

		camera.isOrthoGraphic = true;
		if(bgSet != null) {
			LoadBgToAssign(bgSet);
			if( complete != null ) complete();
		} else {
			UnloadBgTexture();
			Background.gameObject.SetActive(true);
			if(!string.IsNullOrEmpty(name))	
			{
				HTTPRequest2.I.LoadImage
					( name,
						(Texture2D image, string image_path) => {
									AssignBgTexture(image);
									if( complete != null ) complete(); },
					null, 0);
			}
		}
	}

	public void ChangeGachaBG(Action action) {
		ChangeBg(GachaScene, action);
	}

	/// <summary>
	/// In landscape, both sides scale by the GUI camera's aspect. For example, a 640×960 entry at
	/// aspect 1.5 becomes 960×1440. It uses the size of the last BgList entry looked up.
	/// </summary>
	public void OrientationChanged( OrientationManager.Orientation orientation )
	{
		float aspectMag = 1.0f ;
		if( orientation == OrientationManager.Orientation.LANDSCAPE ){
			aspectMag = GUIManager.I.GUICamera.aspect ;
		}

		Background.width = bgSet.size.x * aspectMag ;
		Background.height = bgSet.size.y * aspectMag ;

		Background.Commit() ;
	}

	/// <summary>
	/// Covers the screen at once with both mask and foreground, with no tween and without touching
	/// IsFading. FadeIn4Quest undoes it.
	/// </summary>
	public void FadeOut4Quest(){
		m_Mask.SetActive( true );
		m_MaskSprite.color = Color.black ; m_MaskSprite.Commit();
		Foreground.color = Color.black; 
		Foreground.gameObject.SetActive(true);
		Foreground.Commit() ;
	}

	/// <summary>
	/// Fades the mask and the foreground out together over 0.5 seconds.
	/// </summary>
	public void FadeIn4Quest(){
		// Hide Mask
		iTween.ValueTo(m_Mask.gameObject, iTween.Hash(
			"from", Color.black,
			"to", new Color(0.0f, 0.0f, 0.0f, 0),
			"time", 0.5F,
			"onupdate", (Action<Color>)(colorOut => {
			m_MaskSprite.color = colorOut ;
			m_MaskSprite.Commit() ;
		}),
		"oncomplete", (Action<Color>)(colorOut => {
			m_Mask.SetActive(false);
		})
		));
		
		FadeIn( null );
	}

	/// <summary>
	/// Always starts from full alpha, whatever the current alpha is. It keeps the current RGB, so a
	/// white-out fades back from white. The foreground is hidden only at the end.
	/// </summary>
	public void FadeIn(Action complete = null) {
		IsFading = true;
		Color baseColor = Foreground.color;
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", new Color(baseColor.r, baseColor.g, baseColor.b, 1.0f),
			"to", new Color(baseColor.r, baseColor.g, baseColor.b, 0),
			"time", 0.5F,
			"onupdate", (Action<Color>)(colorOut => {
				Foreground.color = colorOut;
				Foreground.Commit();
		}),
		"oncomplete", (Action<Color>)(colorOut => {
			Foreground.gameObject.SetActive(false);
			IsFading = false;
			if( complete != null ) complete();
		})
		));
	}
	
	/// <summary>
	/// Leaves the foreground active and opaque with IsFading still true, so a FadeIn call must
	/// follow to uncover the screen.
	/// </summary>
	public void FadeOut(Action complete = null) {
		IsFading = true;
		Foreground.gameObject.SetActive(true);
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", new Color(0.0f, 0.0f, 0.0f, 0.0f),
			"to", Color.black,
			"time", 0.5F,
			"onupdate", (Action<Color>)(colorOut => {
            Foreground.color = colorOut;
            Foreground.Commit();
		}),
		"oncomplete", (Action<Color>)(colorOut => {
			if( complete != null ) complete();
		})
		));
	}
	
	/// <summary>
	/// Unloads the texture in the current slot before clearing it, so a replaced background does
	/// not stay in memory.
	/// </summary>
	void UnloadBgTexture()
	{
		Resources.UnloadAsset(Background.renderer.material.GetTexture("_MainTex"));
		Background.renderer.material.SetTexture("_MainTex", null);
	}

	/// <summary>
	/// The sprite is resized from bgSet only when one is set. Otherwise it keeps its previous size.
	/// </summary>
	void AssignBgTexture( Texture2D texture )
	{
		Background.renderer.material.SetTexture("_MainTex", texture);
		
		if( bgSet != null ){
			Background.width = bgSet.size.x;
			Background.height = bgSet.size.y;
		}
		Background.Commit();
	}

	/// <summary>
	/// Clears the old texture and shows the sprite first, so during a download the background shows
	/// with no texture until the image arrives.
	/// </summary>
	void LoadBgToAssign( GUIBgSet bgSet )
	{
		UnloadBgTexture();

		Texture2D bgObject = Resources.Load("bg/" + bgSet.name) as Texture2D;
		Background.gameObject.SetActive(true);
		if(bgObject == null) {
			HTTPRequest2.I.LoadImage( bgSet.name, ( Texture2D image, string image_path ) => AssignBgTexture(image), null, 0);
		} else {
			AssignBgTexture(bgObject);
		}
	}

	/// <summary>
	/// Hides the 2D background, waits for the additive load to finish, then runs the action.
	/// </summary>
	IEnumerator LoadGachaScene(Action action)
	{
		Background.gameObject.SetActive(false);

		AsyncOperation async = Application.LoadLevelAdditiveAsync(GachaScene);
		yield return async;
		action();
	}

	public GameObject GetGachaRoot()
	{
		return GameObject.Find("GachaRoot");
	}

	public GachaController GetGachaController()
	{
		// Returns null when the gacha scene is not loaded or has no such child.
		GameObject obj = GameObject.Find("GachaRoot/GachaController");
		if(obj == null){
			return null;
		}
		return obj.GetComponent<GachaController>();
	}
}
