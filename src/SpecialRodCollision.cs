/*
 * Holds a sphere hit volume in place for ExistTimer seconds after StartCollision, then deactivates
 * itself. Update steps through WAIT (idle), INIT (reset the timer, fetch the SphereCollider, apply
 * the radius), GATHER (count time) and FINAL (fire OnCollisionEnd once, clear
 * OnPlayerTriggerEnter, disable the object). Trigger enter and stay events from colliders whose
 * parent carries a CharacterBase go to the matching callbacks.
 */
using UnityEngine;

public class SpecialRodCollision : SpecialCollision 
{

	// - - - - - - - - - - - - - - - - - - - - - - - - - -
	// ステート.

	private enum SUB_STATE
	{
		WAIT	= 0,//!< 待機.
		INIT,	//!< 初期化.
		GATHER,	//!< 収縮.
		FINAL,	//!< 終了状態.

		MAX_NUM,
	}

	/// <summary>
	/// Starting in INIT means the volume arms itself on its first Update even without
	/// StartCollision.
	/// </summary>
	private SUB_STATE m_SubState = SUB_STATE.INIT;		//!< サブステート.

	// !ステート.
	// - - - - - - - - - - - - - - - - - - - - - - - - - -

	private float m_Radius = 0.8f;		//!< 半径.
	private float m_ExistTimer = 1.0f;		//!< 存在時間.
	private float m_Timer;				//!< 存在タイマー.

	private SphereCollider m_Collider;		//!< コライダー.

	// - - - - - - - - - - - - - - - - - - - - - - - - - -
	// ビヘイビア.

	//! アップデート.
	private void Update()
	{
		switch( m_SubState )
		{
		case SUB_STATE.WAIT:
			break;
		case SUB_STATE.INIT:
			Init();
			break;

		case SUB_STATE.GATHER:
			Gather();
			break;

		case SUB_STATE.FINAL:
			if( null != OnCollisionEnd )
			{
				OnCollisionEnd();
				OnCollisionEnd	= null;
			}
			OnPlayerTriggerEnter	= null;
			gameObject.SetActive( false );
			break;
		}
	}

	//! 初期化.
	private void Init()
	{
		m_Timer	= 0.0f;

		// コントローラー初期化.
		if( null == m_Collider )
		{
			m_Collider	= GetComponent<SphereCollider>();
		}

		// 各初期化.
		{
			// 当たり判定位置初期化.
			if( null == m_CacheTrans )
			{
				m_CacheTrans	= transform;
			}
			// 当たり判定範囲を指定.
			m_Collider.radius	= m_Radius;
			// Scale is reset to one so a leftover transform scale does not enlarge the collider
			// radius.
			m_CacheTrans.localScale	= Vector3.one;
		}

		m_SubState	= SUB_STATE.GATHER;
	}

	//! 収縮.
	private void Gather()
	{
		m_Timer	+= Time.deltaTime;

		// For example, with ExistTimer 1.0 and steady 0.25 s frames, the fourth GATHER frame
		// reaches 1.0 and moves to FINAL. An ExistTimer of 0 ends on the first frame.
		if( m_ExistTimer <= m_Timer )
		{
			m_SubState	= SUB_STATE.FINAL;
		}
	}

	//! トリガー開始時コール.
	private void	OnTriggerEnter( Collider info )
	{
		GameObject	go	= info.gameObject.transform.parent.gameObject;
		CharacterBase	parent	= go.GetComponent<CharacterBase>();
		if (parent != null )
		{
			if(	null != OnPlayerTriggerEnter )
			{
				OnPlayerTriggerEnter( info );
			}
		}
	}
	//! トリガー内継続ヒット時コール.
	private void	OnTriggerStay( Collider info )
	{
		// Stay fires on every physics step while overlapping, so this callback can run many times
		// per contact.
		GameObject	go	= info.gameObject.transform.parent.gameObject;
		CharacterBase	parent	= go.GetComponent<CharacterBase>();
		if (parent != null )
		{
			if(	null != OnPlayerTriggerStay )
			{
				OnPlayerTriggerStay( info );
			}
		}
	}

	//! コリジョン開始.
	public override void	StartCollision()
	{
		this.gameObject.SetActive( true );
		m_SubState	= SUB_STATE.INIT;
	}
	//! コリジョン終了.
	public override void	StopCollision()
	{
		// Disabling the object at once stops Update, so the FINAL branch and its OnCollisionEnd
		// call do not run from here.
		gameObject.SetActive( false );
		m_SubState	= SUB_STATE.FINAL;
	}

	//! 終了しているか.
	public override bool	IsEnd()
	{
		return ( m_SubState == SUB_STATE.FINAL );
	}

	//** プロパティ

	//! 半径を指定.
	public float	Radius
	{
		get
		{
			return	m_Radius;
		}
		set
		{
			m_Radius	= value;
		}
	}

	//! 存在時間を指定.
	public float	ExistTimer
	{
		get
		{
			return	m_ExistTimer;
		}
		set
		{
			m_ExistTimer	= value;
		}
	}
}
