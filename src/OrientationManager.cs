/*
 * Switches every registered camera and GUI between portrait and landscape sizing whenever the GUI
 * camera's width-to-height ratio crosses 1. Update polls the aspect ratio; each switch resizes the
 * GUI and sub cameras, then OrientationChange stores the mode statically, raises the event and
 * notifies menus and, in battle, the battle camera. Static helpers map viewport points and sizes
 * into GUI units from the same camera sizes.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrientationManager : Singleton<OrientationManager>
{
	private event OrientationChangeHandler m_OnChangedOrientation;
	public event OrientationChangeHandler OnChangedOrientation{
		// Subscribing calls the new handler at once with the current mode, so late subscribers
		// start in sync.
		add { m_OnChangedOrientation += value; value(m_CurrentMode); }
		remove { m_OnChangedOrientation -= value; }
	}

    public const float PORTRAIT_FOVSIZE = 55f; 
    public const float LANDSCAPE_FOVSIZE = 45f;
 
    /// <summary>
    /// Orthographic size is half the visible height, so 400 shows 800 units and 225 shows 450,
    /// matching SCREENHEIGHT and SCREENWIDTH.
    /// </summary>
    public const float PORTRAITCAMERASIZE = 400f;
    public const float LANDSCAPECAMERASIZE = 225f;
 
    public const float SCREENWIDTH = 450f;
    public const float SCREENHEIGHT = 800f;
 
    public enum Orientation{
		UNKNOWN = -1,
        PORTRAIT,
        LANDSCAPE,
        MAX
    }
   
    public Camera m_GUICamera;
    public Camera[] m_SubCameras;
 
    static Orientation m_CurrentMode;
    public Orientation CurrentMode{
        get{ return m_CurrentMode; }
    }

    public delegate void OrientationChangeHandler( Orientation o );

    /// <summary>
    /// Starts at 0, so the first Update with a nonzero camera aspect applies an orientation.
    /// </summary>
    private float m_AspectRate;
    
	protected override void Initialize() {
	}

    void Start()
    {
		m_GUICamera = GameObject.Find("GUI").camera;
    }
    
    void Update()
    {
		if( m_GUICamera == null ) {
			m_GUICamera = GameObject.Find("GUI").camera;
		}
        
		// An aspect above 1 means landscape: 1920x1080 (1.78) goes landscape, while 1080x1920
		// (0.56) or a square 1.0 goes portrait.
		if( m_AspectRate != m_GUICamera.aspect ){
			m_AspectRate = m_GUICamera.aspect;
			Debug.LogWarning( "Changed Orientation" );
       
			if( m_AspectRate > 1.0f ){
				SetOrientationLandscape();
            }else{
                SetOrientationPortlait();
            }
        }
    }
    
    public void EnableScreenAutoRotation( bool enable  )
    {
        if( enable == true ){
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        else {
            ScreenOrientation screenOrientation = Screen.orientation; 
            Screen.orientation = screenOrientation;
        }
    }
   
    public void SetOrientationLandscape()
    {
		if( m_GUICamera != null ) {
       		m_GUICamera.orthographicSize = LANDSCAPECAMERASIZE;
		}
        // Needs m_SubCameras assigned. Orthographic cameras at either standard size take 225; any
        // other size becomes 168.75, three quarters of 225; perspective cameras get the landscape
        // field of view.
        foreach( Camera cam in m_SubCameras ){
			if( cam.isOrthoGraphic ){
				if( 
					cam.orthographicSize != LANDSCAPECAMERASIZE && 
					cam.orthographicSize != PORTRAITCAMERASIZE )
				{
					cam.orthographicSize = 168.75f;
				}
				else
				{
					cam.orthographicSize = OrientationManager.LANDSCAPECAMERASIZE;
				}
			}
            else
            {
                cam.fieldOfView = OrientationManager.LANDSCAPE_FOVSIZE;
            }
        }
	
		OrientationChange( Orientation.LANDSCAPE );
 	}
    
    public void SetOrientationPortlait()
    {
		if( m_GUICamera != null ) {
        	m_GUICamera.orthographicSize = OrientationManager.PORTRAITCAMERASIZE;
		}

        // Non-standard orthographic sizes become 300, three quarters of 400, so such a camera
        // toggles between 168.75 and 300.
        foreach( Camera cam in m_SubCameras ){
			if( cam.isOrthoGraphic ){
				if( 
					cam.orthographicSize != LANDSCAPECAMERASIZE && 
					cam.orthographicSize != PORTRAITCAMERASIZE )
				{
					cam.orthographicSize = 300f;
				}
				else
				{
					cam.orthographicSize = OrientationManager.PORTRAITCAMERASIZE;
				}
			}
            else
            {
                cam.fieldOfView = OrientationManager.PORTRAIT_FOVSIZE;
            }
        }
		
		OrientationChange( Orientation.PORTRAIT );
    }
    
   
	public static void OrientationChange( OrientationManager.Orientation orientation )
    {
		m_CurrentMode = orientation;
		
		if( I.m_OnChangedOrientation != null ){
			I.m_OnChangedOrientation( orientation );
		}
		
		// プレイ中でかつGUIManagerがあるならメニューもここで回転させます
		if( Application.isPlaying && GUIManager.I != null )
		{
			Dictionary<string, EX2D_GUIController> menuDict = GUIManager.GetInstance().MenuDict;
			// Keys are copied first so a menu that changes MenuDict in its handler cannot break
			// the enumeration, and TryGetValue skips entries removed meanwhile.
			List<string> keyList = new List<string> (menuDict.Keys);
			
			foreach (var key in keyList)
			{
				EX2D_GUIController menu = null;
				
				if (menuDict.TryGetValue(key, out menu))
				{
					menu.OnOrientationChanged(orientation);
				}
			}
		}
		else
		{
			// Outside play mode or without a GUIManager, all loaded controllers are found by type
			// and only the active ones are notified.
			foreach(EX2D_GUIController gui in FindObjectsOfType(typeof(EX2D_GUIController)))
			{
				if( gui != null && gui.gameObject.activeSelf )
				{
					gui.OnOrientationChanged(orientation);
				}
			}
		}
		
		if( SceneManager.I.m_CurrentScene == SceneManager.Scene.Battle )
		{
			if( BattleManager.I == null )
			{
				return;
			}
			
			NewBattleCamera battleCamera = BattleManager.I.BattleCamera;
			
			if( battleCamera != null )
			{
				battleCamera.OnOrientationChanged( orientation );
			}
		}
    }
   
    /// <summary>
    /// A ResolutionScaleOrientationHandler on viewRoot takes over entirely. Otherwise the 0-to-1
    /// viewport point is centred and scaled to GUI units: with size 400 on a 1080x1920 screen,
    /// (1,1) gives x 225 and y 400, before viewRoot's transform and the given z are applied.
    /// </summary>
    public static Vector3 CalcPosition( Transform viewRoot, Vector3 viewportPoint, float zPosition ){
		if (viewRoot)
		{
			ResolutionScaleOrientationHandler resolutionScaleOrientationHandler = viewRoot.GetComponent<ResolutionScaleOrientationHandler> ();
			
			if (resolutionScaleOrientationHandler)
			{
				return resolutionScaleOrientationHandler.CalcPosition(viewRoot, viewportPoint, zPosition);
			}
		}
		
		float cameraSize = OrientationManager.PORTRAITCAMERASIZE;
   
		if( GUIManager.I != null && GUIManager.I.GUICamera != null )
		{
			cameraSize = GUIManager.I.GUICamera.orthographicSize;
		}
		 
		Vector3 localPoint = new Vector3( 
				( viewportPoint.x - 0.5f ) * 2f * cameraSize * Screen.width / Screen.height,
				( viewportPoint.y - 0.5f ) * 2f * cameraSize,
				0 );
		
		if (viewRoot)
		{
			localPoint = viewRoot.TransformPoint(localPoint);
		}
		
		return new Vector3( localPoint.x, localPoint.y, zPosition );
    }
    
    /// <summary>
    /// Size (1,1) on a 1920x1080 screen gives (800, 450); the portrait version on 1080x1920 gives
    /// (450, 800).
    /// </summary>
    public static Vector2 CalcSizeForLandscape( Vector2 size ){
        return new Vector2( 
                            size.x * OrientationManager.SCREENWIDTH * Screen.width / Screen.height,
                            size.y * OrientationManager.SCREENWIDTH 
                            );

	}

    public static Vector2 CalcSizeForPortrait( Vector2 size ){
        return new Vector2( 
                            size.x * OrientationManager.SCREENHEIGHT * Screen.width / Screen.height,
                            size.y * OrientationManager.SCREENHEIGHT 
                            );
	}
}
