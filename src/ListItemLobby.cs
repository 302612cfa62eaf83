using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lobby opponent entry showing the owner's name, appeal text, four status icons and a downloaded
/// 3D character preview.
/// </summary>
[RequireComponent (typeof(EX2D_Button))]
public class ListItemLobby : MonoBehaviour
{
	private EX2D_Button   m_ButtonControll;
	private UIPlayer m_UICharacter = null;
	
	[SerializeField]
	private  Transform m_CharaLocator;

	[SerializeField]
	private TextMesh m_TextName;
	[SerializeField]
	private TextMesh m_TextComment;
	private TextMeshScroller m_ScrollComment;
	/// <summary>
	/// レベル表示テキストのインスタンスを生成するロケーター.
	/// </summary>
	[SerializeField]
	private PrefabLocator _levelIconTextLocator;
	/// <summary>
	/// The atk icon text locator.
	/// アタック数表示テキストのインスタンスを生成するロケーター.
	/// </summary>
	[SerializeField]
	private PrefabLocator _atkIconTextLocator;
	/// <summary>
	/// The hp icon text locator.
	/// HP表示テキストのインスタンスを生成するロケーター.
	/// </summary>
	[SerializeField]
	private PrefabLocator _hpIconTextLocator;
	/// <summary>
	/// The def icon text locator.
	/// 防御数表示テキストのインスタンスを生成するロケーター.
	/// </summary>
	[SerializeField]
	private PrefabLocator _defIconTextLocator;
	/// <summary>
	/// The level icon text.
	/// レベル表示テキストのインスタンス.
	/// </summary>
	/// <value>The level icon text.</value>
	private EquipmentStatusIconText levelIconText {
		get { return _levelIconTextLocator.GetInstance<EquipmentStatusIconText>() ; }
	}
	/// <summary>
	/// The atk icon text.
	/// アタック数表示テキストのインスタンス
	/// </summary>
	/// <value>The atk icon text.</value>
	private EquipmentStatusIconText atkIconText {
		get { return _atkIconTextLocator.GetInstance<EquipmentStatusIconText>() ; }
	}
	/// <summary>
	/// The hp icon text.
	/// HP表示用アイコンテキストのインスタンス.
	/// </summary>
	/// <value>The hp icon text.</value>
	private EquipmentStatusIconText hpIconText {
		get { return _hpIconTextLocator.GetInstance<EquipmentStatusIconText>() ; }
	}
	/// <summary>
	/// The def icon text.
	/// 防御数表示用アイコンテキストのインスタンス.
	/// </summary>
	/// <value>The def icon text.</value>
	private EquipmentStatusIconText defIconText {
		get { return _defIconTextLocator.GetInstance<EquipmentStatusIconText>() ; }
	}
	/// <summary>
	/// The loading indicator.
	/// 読み込んでいる間のみ表示される共通のUIローダーインスタンス.
	/// </summary>
	[SerializeField]
	private GameObject loadingIndicator ;
	/// <summary>
	/// Gets the U I character.
	/// 対戦相手の3Dキャラモデル用のUIPlayerのゲッター.
	/// </summary>
	/// <value>The U I character.</value>
	public UIPlayer UICharacter { get { return m_UICharacter ; } }
	/// <summary>
	/// Gets or sets the chara locator.
	/// 3Dキャラの配置先のセッター＆ゲッター.
	/// </summary>
	/// <value>The chara locator.</value>
	public Transform CharaLocator
	{
		get
		{
			return m_CharaLocator;
		}
		set
		{
			m_CharaLocator = value;
		}
	}
	private void Awake()
	{
		m_ButtonControll = GetComponent<EX2D_Button>();
		// The button is cached before Initalize runs, so overrides can already use
		// m_ButtonControll.
		Initalize();
	}
	/// <summary>
	/// Initalize this instance.
	/// 継承先で上書きする初期化処理.
	/// </summary>
	protected virtual void Initalize ()
	{
	}

	/// <summary>
	/// Requires userLobby.ownerUser and its chara to be non-null. Each call instantiates a new
	/// UIPlayer and stores it in m_UICharacter.
	/// </summary>
	public void SetData(UserLobby userLobby , EX2D_GUIController owner, LayerMaskDef layer)
	{
		QuestFriendModel owner_user = userLobby.ownerUser;
		CharaModel chara = owner_user.chara;
		
		// テキスト設定
		m_TextName.text = owner_user.name;
		// A null or empty appeal is shown as an empty string.
		m_TextComment.text = string.IsNullOrEmpty(owner_user.appeal) ? string.Empty : owner_user.appeal;

		// Attach the scroller if present.
		if (m_ScrollComment == null)
		{
			var scroller = m_TextComment.GetComponent<TextMeshScroller>();

			if (scroller != null)
			{
				m_ScrollComment = scroller;
				m_ScrollComment.CheckAndStartScroll();
			}
		}

		// ステータス表示アイコンテキスト設定
		this.levelIconText.SetIconIndex(StatusIconIndex.LEVEL);
		this.levelIconText.SetText(owner_user.lv.ToString());

		this.atkIconText.SetIconIndex(StatusIconIndex.ATK);
		this.atkIconText.SetText(chara.GetAtkIncludingPassiveSkill().ToString());

		this.hpIconText.SetIconIndex(StatusIconIndex.HP);
		this.hpIconText.SetText(chara.GetHpIncludingPassiveSkill().ToString());

		this.defIconText.SetIconIndex(StatusIconIndex.DEF);
		this.defIconText.SetText(chara.GetDefIncludingPassiveSkill().ToString());

		// ボタンにコールバック設定
		if(m_ButtonControll != null)
		{
			// Button callbacks are routed to the owner controller's GameObject.
			m_ButtonControll.CallBackClass = owner.gameObject;
		}

		//キャラクター生成
		if (m_UICharacter != null)
		{
			Destroy(m_UICharacter.gameObject) ;
			m_UICharacter = null;
		}
		GameObject template =  GameObject.Instantiate(Resources.Load("Prefabs/UI/UIPlayer")) as GameObject;
		// If the prefab is missing, the texts and icons stay set but no preview or loading
		// indicator is shown.
		if (template == null)
			return;

		m_UICharacter = template.GetComponent<UIPlayer>();
		if (m_UICharacter == null)
			return;

		// The indicator stays visible until the download callback hides it.
		loadingIndicator.SetActive(true);

		// 装備可変としてキャラアセットをダウンロード
		m_UICharacter.InitWithDownLoadAsset(chara, layer, () =>
		                                    {
			// MaskedObject is attached only after the character assets have finished loading.
			m_UICharacter.gameObject.AddComponent<MaskedObject>() ;
			loadingIndicator.SetActive(false);
		});
		m_UICharacter.transform.parent = m_CharaLocator;
		// Parenting first and then clearing the local transform puts the character at the
		// locator's origin.
		m_UICharacter.transform.ClearLocal();

		StartCoroutine(ShowObject());
	}

	/// <summary>
	/// Waits one fixed update before activating the character preview.
	/// </summary>
	IEnumerator ShowObject()
	{
		yield return new WaitForFixedUpdate();
		UICharacter.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets the callback class of the child button with the given name.
	/// </summary>
	/// <param name="button_name">Button name.</param>
	/// <param name="parent">Parent.</param>
	public void SetCallbackClass(string button_name, GameObject parent)
	{
		var button = this.GetChildButton(button_name);

		if (button != null)
		{
			button.CallBackClass = parent;
		}
	}

	/// <summary>
	/// Match and return EX2D_Button from the button of the child.
	/// </summary>
	/// <returns>The child button.</returns>
	/// <param name="button_name">Button name.</param>
	public EX2D_Button GetChildButton(string button_name)
	{
		// Without the includeInactive flag, inactive child buttons are not searched. Returns null
		// when no button matches, and the first match when names repeat.
		EX2D_Button[] buttons = GetComponentsInChildren<EX2D_Button>();		
		if (buttons == null || buttons.Count() == 0)
		{
			return null;
		}

		var result = buttons.Where((b) => { return b.name == button_name; });
		if (result.Count() == 0)
		{
			return null;
		}			
		return result.First();
	}
	
	//
	// object management functions
	//
	private void OnDestroy()
	{
		// The character is parented under m_CharaLocator, which can lie outside this object, so it
		// is destroyed explicitly.
		if (m_UICharacter != null)
		{
			Destroy(m_UICharacter.gameObject) ;
		}
	}
}
