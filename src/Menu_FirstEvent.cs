/*
 * Plays an opening text sequence line by line while the battle scene loads in the background, then
 * hands over to that scene. OnOpened splits one message into lines and builds two parallel sets of
 * text objects, one laid out for portrait and one for landscape, then darkens the background. When
 * that fade ends, InitializeTexts hides every line and SetTweenForAllTexts fades the lines in one
 * after another. OnUpdateSub waits for the lines to finish or for a touch, which restarts the
 * remaining fades on a faster schedule, and after a short timer activates the loaded scene;
 * OnOrientationChanged chooses which of the two sets sits on the GUI layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu_FirstEvent.
/// </summary>
public class Menu_FirstEvent : EX2D_GUIController
{
	private const float initialDelay = 1.0f;			//!< 初期状態での待機時間.
	private const float duration = 0.75f;				//!< 1行あたりの文字表示時間.
	private const float interval = 0.5f;				//!< 1行あたりの表示間隔.
	private const float skipDuration = 0.75f;			//!< スキップした場合の1行あたりの文字表示時間.
	/// <summary>
	/// Negative so that, together with skipDuration, each later line starts only 0.05 s after the
	/// previous one begins, making the skipped fades overlap.
	/// </summary>
	private const float skipInterval = -0.7f;			//!< スキップした場合の1行あたりの表示間隔.
	private const int MAX_LINE_NUM = 15;				//!< 最大表示行数.

	private bool started;								//!< 起動済みフラグ.
	private bool skipped;								//!< スキップした場合のフラグ.
	private float m_Timer;								//!< タイマー.
	private AsyncOperation async_operation;				//!< ロードオブジェクト.
	[SerializeField]
	private GameObject m_Fade;							//!< フェード用オブジェクト.
	[SerializeField]
	private Transform m_PortraitTextStartLocator;		//!< ポートレイト表示テキスト開始地点.
	[SerializeField]
	private Transform m_LandscapeTextStartLocator;		//!< ランドスケープ表示テキスト開始地点.

	/// <summary>
	/// Portrait and landscape lists are built from the same message and are indexed in parallel, so
	/// OnUpdateSub and SetTweenForAllTexts read index i from both sets.
	/// </summary>
	private List<string> m_PortraitTexts = new List<string>();					//!< ポートレイト表示文章ファイルリスト
	private List<TextMesh> m_PortraitTextMesh = new List<TextMesh>();			//!< ポートレイト表示文字
	private List<Openingtext> m_PortraitOpeningText = new List<Openingtext>();	//!< ポートレイト表示管理クラス
	private List<string> m_LandscapeTexts = new List<string>();					//!< ランドスケープ表示文章ファイルリスト
	private List<TextMesh> m_LandscapeTextMesh = new List<TextMesh>();			//!< ランドスケープ表示文字
	private List<Openingtext> m_LandscapeOpeningText = new List<Openingtext>();	//!< ランドスケープ表示管理クラス

	private Camera m_BgCamera;
	[SerializeField]
	private GameObject m_TextPrefab;
	private float m_LineMargin = 30.0f;

	/// <summary>
	/// 表示された時の処理.
	/// </summary>
	public override void OnOpened()
	{
		Singleton<Sounds>.I.FadeOutBGM( 0.9f );
		m_BgCamera = GameObject.Find("GUI/GUIBGManager").camera;

		string txt = GameString.GetString( Message.Common_msg.FIRST_EVENT_MESSAGE );
		// Newlines are turned into backticks so that one Split call yields one entry per line; a
		// backtick already in the message also splits it.
		txt = txt.Replace( "\n", "`" );
		m_PortraitTexts.AddRange( txt.Split( '`' ) );

		string txt2 = GameString.GetString( Message.Common_msg.FIRST_EVENT_MESSAGE );
		txt2 = txt2.Replace( "\n", "`" );
		m_LandscapeTexts.AddRange( txt2.Split( '`' ) );

		for( int i=0; i < m_PortraitTexts.Count; i++ )
		{
			var obj = Instantiate( m_TextPrefab ) as GameObject;
			if( obj != null )
			{
				var text = obj.GetComponent<TextMesh>();
				if( text != null )
				{
					text.transform.position = m_PortraitTextStartLocator.position - Vector3.up*m_LineMargin*i;
					m_PortraitTextMesh.Add( text );
					m_PortraitOpeningText.Add( text.GetComponent<Openingtext>() );
				}
			}
		}
		for( int i=0; i < m_LandscapeTexts.Count; i++ )
		{
			var obj = Instantiate( m_TextPrefab ) as GameObject;
			if( obj != null )
			{
				var text = obj.GetComponent<TextMesh>();
				if( text != null )
				{
					text.transform.position = m_LandscapeTextStartLocator.position - Vector3.up*m_LineMargin/4*3*i;
					text.characterSize = text.characterSize/4*3;
					m_LandscapeTextMesh.Add( text );
					m_LandscapeOpeningText.Add( text.GetComponent<Openingtext>() );
				}
			}
		}

		// 背景を暗くする.
		if( m_Fade != null )
		{
			iTween.ValueTo(
				m_Fade.gameObject,
				iTween.Hash(
					"from"			, new Color( 0.0f, 0.0f, 0.0f, 0.0f ),
					"to"			, new Color( 0.0f, 0.0f, 0.0f, 0.6f ),
					"time"			, 0.1f,
					"onupdate"		, (Action<Color>)( c => {
						m_Fade.renderer.material.color = c;
					} ),
					"oncomplete"	, (Action)(() => {
						// started gates OnUpdateSub, so input and the timer are ignored until the
						// background has finished darkening.
						this.started = true;
						this.InitializeTexts();
						this.SetTweenForAllTexts( duration, interval, initialDelay, false );
					} )
				)
		    );
		}

		base.OnOpened();

		// Loading starts now, but activation is held back until the fade-out in OnUpdateSub sets
		// allowSceneActivation.
		async_operation = Application.LoadLevelAsync( "Battle" );
		async_operation.allowSceneActivation = false;
	}


	/// <summary>
	/// Raises the update sub event.
	/// </summary>
	protected override void OnUpdateSub()
	{
		if( !started )
		{
			return;
		}
		if( m_PortraitOpeningText.Count == 0 )
		{
			return;
		}

		// Without touch or mouse input, the method returns while any line has neither its portrait
		// nor its landscape copy complete, so the timer only advances once every line has finished
		// in at least one orientation.
		if( Input.touchCount == 0 && !Input.GetMouseButton(0) )
		{
			for( int i=0; i < m_PortraitOpeningText.Count; i++ )
			{
				if( !m_PortraitOpeningText[i].IsComplete && !m_LandscapeOpeningText[i].IsComplete )
				{
					return;
				}
			}
		}
		else
		{
			// The skip restart is issued only once; holding the input on later frames just lets
			// the timer run.
			if( !skipped )
			{
				this.SetTweenForAllTexts( skipDuration, skipInterval, 0.0f, true );
			}
			skipped = true;
		}

		m_Timer += Time.deltaTime;
		// With 15 lines the threshold is (0.75-0.7)*15+1.0 = 1.75 s of counted frames;
		// IsFirstBattle is set inside, so the scene change starts only once.
		if( m_Timer >= ( skipDuration+skipInterval )*m_PortraitTexts.Count+initialDelay && !Singleton<DataTransferManager>.I.IsFirstBattle )
		{
			Singleton<Sounds>.I.FadeOutBGM( 0.5f );
			Singleton<DataTransferManager>.I.IsFirstBattle = true;
			Singleton<GUIBgManager>.I.FadeOut( () => {
				async_operation.allowSceneActivation = true;
			} );
		}
	}

	public override void OnOrientationChanged( OrientationManager.Orientation orientation )
	{
		base.OnOrientationChanged( orientation );

		// The set matching the orientation goes on the GUI layer and the other set goes on
		// Default, and the background camera size changes with it.
		if( orientation == OrientationManager.Orientation.LANDSCAPE )
		{
			for( int i=0; i < m_PortraitTextMesh.Count; i++ )
			{
				m_PortraitTextMesh[i].gameObject.SetLayer( LayerMaskDef.Default );
			}
			for( int i=0; i < m_LandscapeTextMesh.Count; i++ )
			{
				m_LandscapeTextMesh[i].gameObject.SetLayer( LayerMaskDef.GUI );
			}
			m_BgCamera.orthographicSize = 250.0f;
		}
		else
		{
			for( int i=0; i < m_PortraitTextMesh.Count; i++ )
			{
				m_PortraitTextMesh[i].gameObject.SetLayer( LayerMaskDef.GUI );
			}
			for( int i=0; i < m_LandscapeTextMesh.Count; i++ )
			{
				m_LandscapeTextMesh[i].gameObject.SetLayer( LayerMaskDef.Default );
			}

			m_BgCamera.orthographicSize = 400.0f;
		}
	}

	private void InitializeTexts()
	{
		for( int i=0; i < m_PortraitTexts.Count; i++ )
		{
			m_PortraitTextMesh[i].color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}
		for( int i=0; i < m_LandscapeTextMesh.Count; i++ )
		{
			m_LandscapeTextMesh[i].color = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		}
		// Applying the current orientation here puts the matching set on the GUI layer before any
		// fade begins.
		this.OnOrientationChanged( Singleton<OrientationManager>.I.CurrentMode );
	}

	private void SetTweenForAllTexts( float duration, float interval, float delay, bool stopBefore )
	{
		// When skipping, running fades on unfinished lines are stopped before new ones are added;
		// finished lines keep their full colour.
		if( stopBefore )
		{
			for( int i=0; i < m_PortraitTexts.Count; i++ )
			{
				if( m_PortraitOpeningText[i].IsComplete )
				{
					continue;
				}
				iTween.Stop( m_PortraitTextMesh[i].gameObject );
			}
			for( int i=0; i < m_LandscapeTextMesh.Count; i++ )
			{
				if( m_LandscapeOpeningText[i].IsComplete )
				{
					continue;
				}
				iTween.Stop( m_LandscapeTextMesh[i].gameObject );
			}
		}

		int cutoutCount = 0;
		for( int i=0; i < m_PortraitTexts.Count; i++ )
		{
			if( m_PortraitOpeningText[i].IsComplete )
			{
				cutoutCount = i;
				continue;
			}
			m_PortraitTextMesh[i].text = m_PortraitTexts[i];
			var color = m_PortraitTextMesh[i].color;
			iTween.ValueTo(
				m_PortraitTextMesh[i].gameObject,
				iTween.Hash(
					"from"				, color,
					"to"				, new Color( 1.0f, 1.0f, 1.0f, 1.0f ),
					"delay"				, delay+(duration+interval)*( i-cutoutCount ),
					"time"				, duration,
					"onupdate"			, "ChangeColor",
					"oncomplete"		, "CompleteChangeColor",
					"oncompletetarget"	, m_PortraitTextMesh[i].gameObject
				)
			);
		}

		// The landscape set repeats the same schedule with its own count and cutout index.
		cutoutCount = 0;
		for( int i=0; i < m_LandscapeTextMesh.Count; i++ )
		{
			if( m_LandscapeOpeningText[i].IsComplete )
			{
				cutoutCount = i;
				continue;
			}
			m_LandscapeTextMesh[i].text = m_LandscapeTexts[i];
			var color = m_LandscapeTextMesh[i].color;
			iTween.ValueTo(
				m_LandscapeTextMesh[i].gameObject,
				iTween.Hash(
					"from"				, color,
					"to"				, new Color( 1.0f, 1.0f, 1.0f, 1.0f ),
					"delay"				, delay+(duration+interval)*( i-cutoutCount ),
					"time"				, duration,
					"onupdate"			, "ChangeColor",
					"oncomplete"		, "CompleteChangeColor",
					"oncompletetarget"	, m_LandscapeTextMesh[i].gameObject
				)
			);
		}
	}
}
