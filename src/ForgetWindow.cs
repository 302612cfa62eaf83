/*
 * Holds the inspector-assigned inputs and selecters of one form and exposes them through read-only
 * properties. SetupSelecter fills three option lists and wraps each caller callback so that a null
 * callback is ignored. The account-kind list holds two localized entries, the question list holds
 * four, and the mail-domain list holds fixed suffix strings. SwitchView hides or shows every
 * object in GoogleDeactiveList as one group, depending on the flag it receives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForgetWindow : MonoBehaviour
{
	/// <summary>
	/// Passed as the last argument of each Setup call in SetupSelecter.
	/// </summary>
	public static readonly int TEXT_MAX_LEN = 25;		//本文入力域 最大文字数.

	[SerializeField]
	private EX2D_Select m_SelectAcountKind;				//アカウント種類Selecter.
	[SerializeField]
	private Keyboard m_InputName;						//登録されている ログインID かメアド.
	[SerializeField]
	private Keyboard m_InputLevel;						//ユーザレベル.
	[SerializeField]
	private Keyboard m_InputMail;						//メールアドレス.
	[SerializeField]
	private EX2D_Select m_SelectDomain;					//メールドメインSelecter.
	[SerializeField]
	private EX2D_Select m_SelectQuestion;				//秘密の質問
	[SerializeField]
	private Keyboard m_InputAnswer;						//秘密の回答.
	[SerializeField]
	private GameObject m_GoogleMsgObj;

	/// <summary>
	/// Initialized here so that SwitchView can read Count even when nothing has been assigned.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_GoogleDeactiveList = new List<GameObject>();	//Google時に非アクティブにするオブジェクトのリスト.

	//========================================
	public void SetupSelecter( Action<int, string> acountCallback, Action<int, string> domainCallback, Action<int, string> questionCallback )
	{
		//Accountログイン方法Selecter.
		if( SelectAcountKind != null )
		{
			List<String> list = new List<string>();
			list.Clear();
			//----Slingのアカウント.
			list.Add( GameString.GetString( Message.Common_msg.SELECT_SLING_ACCOUNT ) );
			//----Googleのアカウント.
			list.Add( GameString.GetString( Message.Common_msg.SELECT_GOOGLE_ACCOUNT ) );
			// The selecter reports an index and a name, and the wrapper forwards both unchanged.
			// The entries were added Sling first and Google second.
			SelectAcountKind.Setup( GameString.GetString( Message.Common_msg.NONE ), list, delegate( int index, string name ){
				if( acountCallback != null ){
					acountCallback( index, name );
				}
			}, null, TEXT_MAX_LEN );
		}
		//メールドメインSelecter.
		if( SelectDomain != null )
		{
			// These domain entries are literal suffixes with a leading @, and unlike the other two
			// lists they are not looked up through GameString.
			List< String > list = new List<string>();
			list.Add( "@gmail.com"  	);
			list.Add( "@docomo.ne.jp"  	);
			list.Add( "@ezweb.ne.jp"  	);
			list.Add( "@softbank.ne.jp" );
			list.Add( "@i.softbank.jp" 	);
			list.Add( "@disney.ne.jp" 	);
			list.Add( "@emnet.ne.jp" 	);
			SelectDomain.Setup( GameString.GetString( Message.Common_msg.NONE ), list, delegate( int index, string name ){
				if( domainCallback != null ){
					domainCallback( index, name );
				}
			}, null, TEXT_MAX_LEN );
		}
		//秘密の質問Selecter.
		if( SelectQuestion != null )
		{
			List<String> list = new List<string>();
			list.Clear();
			list.Add ( GameString.GetString( Message.Common_msg.ADVANCED_SECRET_Q1 ) );
			list.Add ( GameString.GetString( Message.Common_msg.ADVANCED_SECRET_Q2 ) );
			list.Add ( GameString.GetString( Message.Common_msg.ADVANCED_SECRET_Q3 ) );
			list.Add ( GameString.GetString( Message.Common_msg.ADVANCED_SECRET_Q4 ) );
			
			// Only this selecter uses a question string as its heading. The other two use the NONE
			// string.
			SelectQuestion.Setup( GameString.GetString( Message.Common_msg.ADVANCED_SECRET_Q ), list, delegate( int index, string name ){
				if( questionCallback != null ){
					questionCallback( index, name );
				}
			}, null, TEXT_MAX_LEN );
		}
	}

	//--------------------
	public void SwitchView( bool isGoogle )
	{
		//非表示オブジェクト群.
		if( GoogleDeactiveList.Count > 0 )
		{
			// When isGoogle is true, each listed object is deactivated, and when it is false, each
			// one is reactivated. GoogleMsgObj is not changed here.
			GoogleDeactiveList.ForEach( delegate( GameObject obj )
			{
				// Unassigned or destroyed entries fail Unity's null check and are skipped, so a
				// stale list does not throw.
				if( obj != null )
				{
					obj.SetActive( !isGoogle );
				}
			});
		}
	}

	/// <summary>
	/// The getters have no setters, so these references can only be wired through the serialized
	/// fields.
	/// </summary>
	public EX2D_Select SelectAcountKind	{ get{ return m_SelectAcountKind; } }				//アカウント種類Selecter.
	public Keyboard InputName			{ get{ return m_InputName; } }						//登録されている ログインID かメアド.
	public Keyboard InputLevel			{ get{ return m_InputLevel; } }						//ユーザレベル.
	public Keyboard InputMail			{ get{ return m_InputMail; } }						//メールアドレス.
	public EX2D_Select SelectDomain		{ get{ return m_SelectDomain; } }					//メールドメインSelecter.
	public EX2D_Select SelectQuestion	{ get{ return m_SelectQuestion; } }					//秘密の質問
	public Keyboard InputAnswer			{ get{ return m_InputAnswer; } }					//秘密の回答.

	public List< GameObject > GoogleDeactiveList{ get{ return m_GoogleDeactiveList; } }		//Google時に非アクティブにするオブジェクトのリスト.
	public GameObject GoogleMsgObj		{ get{ return m_GoogleMsgObj; } }
};
