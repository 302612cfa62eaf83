/*
 * Runs a footer bar with back and home buttons and a scrolling tips line. Awake maps each button
 * name to a ButtonInfo; callers attach handlers with AddButtonEvent, choose visibility with
 * SetButtonShow and must call SetOwner before presses arrive, because OnButtonPressed checks the
 * owner's state first. Open loads the tips list from the local cache and then enables the
 * controller. After that, each update in which no tip is scrolling picks a random tip for TipsKey,
 * and ShowTips starts a coroutine that scrolls it left past the end locator; once it is hidden,
 * the next update picks another tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Menu_Footer
/// </summary>
public class Menu_Footer : EX2D_GUIController
{
	/// <summary>
	/// buttonの配列インデックス
	/// </summary>
	public enum BUTTON
	{
		BACK,
		HOME,

		/// <summary>
		/// MAX_NUM counts the buttons and has to match the length of DEFAULT_BUTTON_NAME, which is
		/// indexed by these values.
		/// </summary>
		MAX_NUM,
	}

	/// <summary>
	/// button名リスト
	/// </summary>
	public static readonly string[] DEFAULT_BUTTON_NAME =
	{
		"ButtonBack",
		"ButtonHome",
	};


	/// <summary>
	/// ボタンイベント情報
	/// </summary>
	private class ButtonInfo
	{
		public Action<EX2D_Button> action;				//!< 実行アクション

		public GameObject gameobject;					//!< ボタンオブジェクト

		private bool show_flag;							//!< ボタンを表示するか

		/// <summary>
		/// ボタンを表示するか
		/// </summary>
		public bool isShow
		{
			get
			{
				return show_flag;
			}
			// Setting isShow shows or hides the object immediately, and Open applies the stored
			// flag again.
			set
			{
				gameobject.SetActive( value );
				show_flag = value;
			}
		}
	}

	private Dictionary<string, ButtonInfo> m_ButtonEvents = new Dictionary<string, ButtonInfo>();     //!< ボタンの動作
	private TipsListModel m_TipsListModel;
	private EX2D_GUIController m_Owner;

	private TextMesh m_TextMesh;
	private Transform m_TextMeshTrans;
	private Transform m_TipsLocatorStart;
	private Transform m_TipsLocatorEnd;
	[SerializeField]
	private bool m_IsShowingTips;
	private string m_TipsKey;


	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		var root = this.transform;
		foreach( var dbn in Menu_Footer.DEFAULT_BUTTON_NAME )
		{
			var info = new Menu_Footer.ButtonInfo();
			var obj = root.FindChild( dbn );
			if( obj != null )
			{
				info.gameobject	= obj.gameObject;
			}
			// Every name gets an entry even when its child is not found, and in that case
			// gameobject stays null.
			m_ButtonEvents.Add( dbn, info );
		}

		m_TextMesh = this.GetComponentInChildren<TextMesh>();
		m_TextMeshTrans = m_TextMesh.transform;
		m_TipsLocatorStart = root.FindChild( "FooterBackground/LocatorStart" );
		m_TipsLocatorEnd = root.FindChild( "FooterBackground/LocatorEnd" );
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		this.Open( "None" );

		for( int i=0; i < (int)Menu_Footer.BUTTON.MAX_NUM; i++ )
		{
			var button = this.m_ButtonEvents[DEFAULT_BUTTON_NAME[i]];
			button.gameobject.SetActive( button.isShow );
		}

		// Clearing the flag here also ends a scroll still running from an earlier open, because
		// the coroutine breaks when it sees false.
		m_IsShowingTips = false;
		Singleton<LocalCacheManager>.I.Tips.get( (tips) => {
			m_TipsListModel = tips;
			// The controller is enabled only in the callback, after m_TipsListModel has been set.
			this.ControllerEnabled = true;
		}, null );
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void OnUpdateSub()
	{
		if( m_IsShowingTips )
		{
			return;
		}
		var key = TipsKey;
		if( key == null )
		{		//isn't keyed
			// With no key, the "Random" menu is used; if nothing matches, lowercase "random" is
			// tried, and an empty result blanks the text and leaves the next update to try again.
			key = "Random";
		}
		if( m_TipsListModel != null && m_TipsListModel.list != null )
		{
			var elements = from c in m_TipsListModel.list where c.menu == key select c;
			var result = elements.ToArray();
			if( result.Length == 0 )
			{	//key doesn't work
				elements = from c in m_TipsListModel.list where c.menu == "random" select c;
				result = elements.ToArray();
				if( result.Length == 0 )
				{
					m_TextMesh.text = string.Empty;
					return;
				}
			}
			// Range with integer bounds excludes the upper bound, so index is always a valid
			// position in result.
			int index = UnityEngine.Random.Range( 0, result.Length );
			ShowTips( elements.ToArray()[index].text );
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Clearing the key makes the next open fall back to random tips unless a new key is set.
		TipsKey = null;
		this.Close( "None" );
	}


	private bool ShowTips( string tips )
	{
		if( m_IsShowingTips )
		{
			return false;
		}
		m_TextMesh.gameObject.SetActive( true );
		m_TextMesh.text = tips;
		StartCoroutine( ShowTipsImplement() );
		return true;
	}

	private IEnumerator ShowTipsImplement()
	{
		m_IsShowingTips = true;
		var x_offset = 0.0f;
		const float SCROLL_SPEED = 60.0f;
		m_TextMeshTrans.SetX( m_TipsLocatorStart.position.x+x_offset );
		// The loop's first bounds check happens one frame after the text is placed at the start
		// locator.
		yield return null;
		// Scrolls left at 60 units per second while the text's right edge is still right of the
		// end locator; at 30 fps, each frame moves it 2 units.
		while( m_TipsLocatorEnd.position.x < m_TextMesh.renderer.bounds.max.x )
		{
			x_offset -= SCROLL_SPEED*Time.deltaTime;
			m_TextMeshTrans.SetX( m_TipsLocatorStart.position.x+x_offset );
			if( ! m_IsShowingTips )
			{
				break;
			}
			yield return null;
		}
		// Hiding the text and clearing the flag lets the next OnUpdateSub choose a new tip.
		m_TextMesh.gameObject.SetActive( false );
		m_IsShowingTips = false;
	}


	/// <summary>
	/// ボタンの処理
	/// </summary>
	/// <param name="iButton">I button.</param>
	public override void OnButtonPressed( EX2D_Button iButton )
	{
		// Presses are dropped while the owner is moving or disabled, for names with no entry or no
		// action, and while a tutorial targets the owner menu.
		if( m_Owner.IsMoving() || !m_Owner.ControllerEnabled )
		{
			return;
		}

		if( !m_ButtonEvents.ContainsKey( iButton.name ) )
		{
			return;
		}

		var buttonEvent = m_ButtonEvents[iButton.name];
		if( buttonEvent.action == null )
		{
			return;
		}

		// チュートリアル 目指しを優先させたい
		if( Singleton<UITutorialManager>.I.IsMatchMenu( m_Owner.GetType() ) )
		{
			return;
		}

		// チュートリアル
		if( Singleton<UITutorialManager>.I.IsMatchMenu( this.GetType() ) )
		{
			// 案内対象のボタンかチェックする
			if( !Singleton<UITutorialManager>.I.IsMatchButton( iButton.name ) )
			{
				return;
			}
			Singleton<UITutorialManager>.I.Next();
		}

		Singleton<Sounds>.I.PlayUISE(
			Singleton<Sounds>.I.UISEParameter.Cancel	// キャンセルボタンは効果音かえる
		);
		buttonEvent.action(iButton);

		// Buttons are locked after each handled press.
		IsButtonLocked = true;
	}


	/// <summary>
	/// Sets the owner.
	/// </summary>
	/// <param name="owner">Owner.</param>
	public void SetOwner( EX2D_GUIController owner )
	{
		m_Owner = owner;
	}

	/// <summary>
	/// Adds the button event.
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="action">Action.</param>
	public void AddButtonEvent( Menu_Footer.BUTTON button, Action<EX2D_Button> action )
	{
		var name = Menu_Footer.DEFAULT_BUTTON_NAME[(int)button];
		var info = this.m_ButtonEvents[name];
		if( info == null )
		{
			return;
		}
		// Replaces any earlier handler; passing null makes presses of this button do nothing.
		info.action = null;
		info.action = action;
	}

	/// <summary>
	/// ボタンの表示非表示を設定する
	/// </summary>
	public void SetButtonShow(Menu_Footer.BUTTON button, bool show)
	{
		var name = Menu_Footer.DEFAULT_BUTTON_NAME[(int)button];
		var info = this.m_ButtonEvents[name];
		if( info == null )
		{
			return;
		}
		info.isShow = show;
	}

	public string TipsKey
	{
		get
		{
			return this.m_TipsKey;
		}
		set
		{
			m_TipsKey = value;
		}
	}
}
