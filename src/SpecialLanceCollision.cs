/*
 * Moves a hit volume in a straight line from StartPosition to EndPosition at Speed units per
 * second, then deactivates itself. StartCollision re-arms it. Update then runs INIT (aim and
 * place), MOVE (advance each frame) and FINAL (fire OnCollisionEnd once, clear the enter callback,
 * disable the object). Contacts from colliders whose parent carries a CharacterBase go to
 * OnPlayerTriggerEnter.
 */
using UnityEngine;

public class SpecialLanceCollision : SpecialCollision 
{

	// - - - - - - - - - - - - - - - - - - - - - - - - - -
	// ステート.

	private enum SUB_STATE
	{
		INIT,	//!< 初期化.
		MOVE,	//!< 移動状態.
		FINAL,	//!< 終了状態.

		MAX_NUM,
	}

	private SUB_STATE m_SubState;		//!< サブステート.

	// !ステート.
	// - - - - - - - - - - - - - - - - - - - - - - - - - -

	private Vector3 m_Direction;		//!< 移動方向.
	private float m_Speed;				//!< 移動速度.
	private float m_SqrLength;			//!< 移動終了位置.

	private float m_Radius = 0.8f;		//!< 半径.

	private Vector3 m_StartPosition;	//!< スタート地点.
	private Vector3 m_EndPosition;		//!< エンド地点.

	// - - - - - - - - - - - - - - - - - - - - - - - - - -
	// ビヘイビア.

	//! アップデート.
	private void Update()
	{
		switch( m_SubState )
		{
		case SUB_STATE.INIT:
			Init();
			break;

		case SUB_STATE.MOVE:
			Move();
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
		// 移動設定.
		{
			// Squared lengths avoid square roots. For example, start (0,0,0) and end (3,0,4) give
			// direction (0.6,0,0.8) and m_SqrLength 25.
			Vector3 _Len	= m_EndPosition - m_StartPosition;
			m_Direction	= _Len.normalized;
			m_SqrLength	= _Len.sqrMagnitude;
		}
		// 各初期化.
		{
			CacheTrans.position	= m_StartPosition;
			CacheTrans.rotation	= Quaternion.LookRotation( m_Direction, Vector3.up );
		}

		m_SubState	= SUB_STATE.MOVE;
	}

	//! 移動.
	private void Move()
	{
		CacheTrans.position	+= m_Direction * m_Speed * Time.deltaTime;

		float _SqrMag	= ( CacheTrans.position - m_StartPosition ).sqrMagnitude;
		// With start equal to end, both sides are 0, so the move ends on its first frame.
		if( _SqrMag >= m_SqrLength )
		{
			// Snapping to the end point removes the overshoot of the last frame's step.
			CacheTrans.position	= m_EndPosition;

			m_SubState	= SUB_STATE.FINAL;
		}
	}

	//! トリガー開始時コール.
	private void	OnTriggerEnter( Collider info )
	{
		// The hit collider's transform must have a parent. The callback fires only when that
		// parent holds a CharacterBase.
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

	//! 移動速度を指定.
	public float	Speed
	{
		get
		{
			return	m_Speed;
		}
		set
		{
			m_Speed	= value;
		}
	}

	//! 始点座標を指定.
	public Vector3	StartPosition
	{
		get
		{
			return	m_StartPosition;
		}
		set
		{
			m_StartPosition	= value;
		}
	}

	//! 終点座標を指定.
	public Vector3	EndPosition
	{
		get
		{
			return	m_EndPosition;
		}
		set
		{
			m_EndPosition	= value;
		}
	}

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
}
