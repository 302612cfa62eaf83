/*
 * A list row that fills optional text fields from a character model and spawns a character preview
 * from the "Prefabs/UI/UIPlayer" resource under m_CharaLocator. It also points the row's button at
 * the owning GUI controller. The two shorter SetData overloads pass their fields into the full
 * SetData, which writes the texts, replaces any earlier preview, runs an optional completion
 * callback, and then starts ShowObject to activate the preview after a fixed-update wait. The row
 * owns the preview: it is destroyed when SetData runs again and when the row is destroyed. Awake
 * hides the refollow icon and the mate text.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

[RequireComponent(typeof(EX2D_Button))]
public class ListItemCharacter : MonoBehaviour
{
	
	EX2D_Button m_ButtonControll;

	[SerializeField]
	TextMesh m_TextMate;

	CharaModel m_CharaModel;
	FriendModel m_FriendModel;
	/// <summary>
	/// The preview instance created by SetData; only this row destroys it.
	/// </summary>
	UIPlayer m_UICharacter;

	[SerializeField]
	Transform m_CharaLocator;

	[SerializeField]
	Color m_CaptionColor;

	[SerializeField]
	TextMesh m_TextName;

	[SerializeField]
	TextMesh m_TextLevel;

	[SerializeField]
	TextMesh m_TextCharaHP;

	[SerializeField]
	TextMesh m_TextCharaAttack;

	[SerializeField]
	TextMesh m_TextCharaDeffence;

	[SerializeField]
	TextMesh m_TextComment;

	[SerializeField]
	GameObject m_RefollowObject;

	/// <summary>
	/// The button is cached before Initalize so overriding subclasses can use it; the two calls
	/// after it hide both optional elements.
	/// </summary>
	void Awake()
	{
		m_ButtonControll = GetComponent<EX2D_Button>();
		Initalize();
		SetRefollowIcon(false);
		SetMatePoint(false);
	}

	protected virtual void Initalize()
	{

	}

	public void SetRefollowIcon(bool flag)
	{
		if (m_RefollowObject != null)
		{
			m_RefollowObject.SetActive(flag);
		}
	}

	/// <summary>
	/// Returns early when no mate text is assigned. Otherwise the text is rewritten even when
	/// hidden, so SetMatePoint(false) formats the localized string with the default 0.
	/// </summary>
	public void SetMatePoint(bool show, int mate = 0)
	{
		if (m_TextMate == null)
		{
			return;
		}

		m_TextMate.gameObject.SetActive(show);
		string sentence = GameString.GetString(Message.Common_msg.GACHA_MY_FP);
		sentence = string.Format(sentence, mate.ToString());
		m_TextMate.text = sentence;
	}

	public void SetData(QuestFriendModel quest, EX2D_GUIController owner, LayerMaskDef layer = LayerMaskDef.GUI)
	{
        // The comment is passed as null, so the comment text keeps whatever it showed before.
        SetData(quest.lv, null , quest.chara, layer, owner);
	}

	public void SetData(FriendModel friend, EX2D_GUIController owner, LayerMaskDef layer = LayerMaskDef.GUI)
	{
		SetData(friend.lv, friend.appeal, friend.chara, layer, owner);
		// Must come after SetData, which resets m_FriendModel to null; in the reverse order the
		// friend would be lost.
		m_FriendModel = friend;
	}

	public void SetData(
		int level,
		string comment,
		CharaModel chara,
		LayerMaskDef layer,
		EX2D_GUIController callback_calss,
		string last_login_at = null,
		System.Action complete_set_data = null)
	{
		m_FriendModel = null;
		m_CharaModel = chara;

		if (m_TextName != null)
		{
			m_TextName.text = chara.name;
		}

		if (m_TextCharaHP != null)
		{
			m_TextCharaHP.text = chara.hp.ToString();
		}

		if (m_TextLevel != null)
		{
			// The level text is the localized prefix followed by the number, e.g. prefix + "12".
			m_TextLevel.text = GameString.GetString(Message.Common_msg.EQUIPMENT_DETAIL_LV) + level.ToString();
		}

		if (m_TextCharaAttack != null)
		{
			m_TextCharaAttack.text = chara.weapon.atk.ToString();
		}

		if (m_TextCharaDeffence != null)
		{
			// Defence counts only the body and head, e.g. body 30 + head 15 gives "45"; the weapon
			// adds to attack instead.
			int deffence = chara.body.def + chara.head.def;
			m_TextCharaDeffence.text = deffence.ToString();
		}
		
		// A null or empty comment leaves the previous text in place instead of clearing it.
		if (m_TextComment != null && !string.IsNullOrEmpty(comment))
		{
			m_TextComment.text = comment;
		}

		if (m_ButtonControll != null)
		{
			m_ButtonControll.CallBackClass = callback_calss.gameObject;
		}

        // Each call spawns a new preview; a previous one is destroyed first.
        StopCoroutine("ShowObject");
        if (m_UICharacter != null)
        {
            Destroy(m_UICharacter.gameObject);
            m_UICharacter = null;
        }
        GameObject _instance =
            Instantiate(Resources.Load("Prefabs/UI/UIPlayer")) as GameObject;

        // These early returns also skip the completion callback and ShowObject.
        if (_instance == null) return;
        m_UICharacter = _instance.GetComponent<UIPlayer>();
        if (m_UICharacter == null) return;
            // Init runs before the preview is parented under the locator.
            m_UICharacter.Init(chara, layer);
        m_UICharacter.transform.parent = m_CharaLocator;
        m_UICharacter.transform.ClearLocal();

		// Runs after the preview is built and parented but before ShowObject activates it.
		if (complete_set_data != null)
		{
			complete_set_data();
		}
		
		// Started by name so that StopCoroutine("ShowObject") in a later SetData cancels a show
		// that is still pending.
		StartCoroutine("ShowObject");
	}


    /// <summary>
    /// Waits one fixed-update step and then activates the current preview through UICharacter.
    /// </summary>
    IEnumerator ShowObject()
    {
        yield return new WaitForFixedUpdate();
        UICharacter.gameObject.SetActive(true);
    }

	/// <summary>
	/// Does nothing when no child button has that name.
	/// </summary>
	public void SetCallbackClass(string button_name, GameObject parent)
	{
		EX2D_Button button = GetChildButton(button_name);
		if (button != null)
		{
			button.CallBackClass = parent;
		}
	}

	/// <summary>
	/// 指定されたボタンを取り出す
	/// </summary>
	public EX2D_Button GetChildButton(string button_name)
	{
		// GetComponentsInChildren also searches this object itself and by default returns only
		// active buttons. If several names match, the first in hierarchy order wins.
		EX2D_Button[] buttons = GetComponentsInChildren<EX2D_Button>();
		if (buttons == null || buttons.Count() == 0)
		{
			return null;
		}

		var temp = buttons.Where((b) => { return b.name == button_name; });
		if(temp.Count() == 0)
		{
			return null;
		}
	
		return temp.First();
	}

	void OnDestroy()
	{
		if (m_UICharacter != null) 
        {
			Destroy(m_UICharacter.gameObject);
		}
	}

	public TextMesh TextMate
	{
		get
		{ 
			return m_TextMate; 
		}
		set
		{ 
			m_TextMate = value; 
		}
	}

	public CharaModel CharaModel
	{
		get { return m_CharaModel; }
		set { m_CharaModel = value; }
	}

	public FriendModel FriendModel
	{
		get { return m_FriendModel; }
		set { m_FriendModel = value; }
	}

	public UIPlayer UICharacter
	{
		get
		{
			return m_UICharacter;
		}
	}

	public Transform CharaLocator
	{
		get { return m_CharaLocator; }
		set { m_CharaLocator = value; }
	}
}
