/*
 * A party-confirmation slot that shows a character's HP, attack and defence (body + head) and
 * records its charaId. SetCharacterGenerator takes ownership of a model object made elsewhere: it
 * destroys the previous one, parents the new one under m_Locator at scale 80 on the GUI layer, and
 * activates it. BackCharacterGenerator destroys that object. Setting PlayerNumber switches
 * backgrounds, icons and the role caption between the leader, sub and helper layouts. Selection is
 * shown by swapping two groups.
 */
using UnityEngine;

public class ListItemCharacterConfirm : MonoBehaviour
{

	GameObject m_Character;
    Transform m_ChacheTrans;

	[SerializeField]
	TextMesh m_TextCharaHP;
	[SerializeField]
	TextMesh m_TextCharaAttack;
	[SerializeField]
	TextMesh m_TextCharaDefence;
	[SerializeField]
	TextMesh m_TextPlayertype;
	[SerializeField]
	GameObject m_SelectedGroup;
	[SerializeField]
	GameObject m_NonSelectedGroup;
	[SerializeField]
	GameObject m_PlayerStatusWindowBg;
	[SerializeField]
	GameObject m_HelperStatusWindowBg;

	[SerializeField]
	Transform m_Locator;

	int m_CharaId;

	public enum PLAYER_NUMBER
	{
		LEADER = 0,
		SUB_A ,
		SUB_B ,
		HELPER,
		/// <summary>
		/// MAX_NUM equals 4, one past HELPER.
		/// </summary>
		MAX_NUM
	};

	[SerializeField]
	GameObject m_LeaderIcon;
	[SerializeField]
	GameObject m_HelperIcon;
	[SerializeField]
	GameObject m_PlayerBg;
	[SerializeField]
	GameObject m_HelperBg;

	[SerializeField]
	GameObject[] m_CaptionAndIcon;
	[SerializeField]
	PLAYER_NUMBER m_PlayerNumber;

	bool m_MultiLobbyMode;

	public void SetSelectIcon(bool select)
	{
		m_SelectedGroup.SetActive(select);
		m_NonSelectedGroup.SetActive(!select);
	}

	/// <summary>
	/// Reads activeInHierarchy, so it returns false while this row or a parent is inactive, even
	/// after SetSelectIcon(true).
	/// </summary>
	public bool IsSelected()
	{
		return m_SelectedGroup.activeInHierarchy;
	}

	public void SetData(CharaModel chara)
	{
		m_TextCharaAttack.text = chara.weapon.atk.ToString();
		m_TextCharaDefence.text = (chara.body.def + chara.head.def).ToString();
		m_TextCharaHP.text = chara.hp.ToString();

		CharaId = chara.charaId;

	}


	public void SetCharacterGenerator(GameObject obj,bool isCopy = false)
	{

		if(m_Character != null)
		{
			Destroy(m_Character);
			m_Character = null;
		}

		// The passed object now belongs to this slot. It is destroyed on the next call or by
		// BackCharacterGenerator.
		m_Character = obj;
		m_ChacheTrans = obj.transform;

		m_ChacheTrans.parent = Locator.transform;
		m_ChacheTrans.ClearLocal();

		m_ChacheTrans.localScale = Vector3.one * 80;
		m_Character.SetLayer(LayerMaskDef.GUI);
		m_Character.SetActive(true);
	}

	public void BackCharacterGenerator()
	{
        Destroy(m_Character);
        m_ChacheTrans = null;
        m_Character = null;
	}


	public GameObject Character
	{
		get { return m_Character; }
	}

	public Transform Locator
	{
		get { return m_Locator; }
		set { m_Locator = value; }
	}

	public int CharaId
	{
		get { return m_CharaId; }
		set { m_CharaId = value; }
	}

	public PLAYER_NUMBER PlayerNumber
	{
		get{ return m_PlayerNumber;}
		// HELPER gets the helper background, window and icon; every other value gets the player
		// ones. Only LEADER shows the leader icon.
		set
		{
			m_PlayerNumber = value;

			m_PlayerStatusWindowBg.SetActive(m_PlayerNumber != PLAYER_NUMBER.HELPER);
			m_HelperStatusWindowBg.SetActive(m_PlayerNumber == PLAYER_NUMBER.HELPER);

			m_LeaderIcon.SetActive(m_PlayerNumber == PLAYER_NUMBER.LEADER);
			m_HelperIcon.SetActive(m_PlayerNumber == PLAYER_NUMBER.HELPER);
			
			m_PlayerBg.SetActive(m_PlayerNumber != PLAYER_NUMBER.HELPER);
			m_HelperBg.SetActive(m_PlayerNumber == PLAYER_NUMBER.HELPER);

			// LEADER and HELPER share one caption, and SUB_A and SUB_B share another. MAX_NUM
			// leaves the caption text unchanged.
			switch(m_PlayerNumber)
			{
				case PLAYER_NUMBER.LEADER:
				case PLAYER_NUMBER.HELPER:
					m_TextPlayertype.text = GameString.GetString(Message.Common_msg.REGLER);
					break;
				case PLAYER_NUMBER.SUB_A:
				case PLAYER_NUMBER.SUB_B:
					m_TextPlayertype.text = GameString.GetString(Message.Common_msg.ALTERNATE);
					break;
				default:
					break;
			}

		}
	}

    /// <summary>
    /// Write-only. True hides every caption and icon object, and false shows them again.
    /// </summary>
    public bool MultiLobbyMode
    {
		set
		{
			m_MultiLobbyMode = value;
			foreach(GameObject obj in m_CaptionAndIcon)
			{
				obj.SetActive(!m_MultiLobbyMode);
			}
		}
	}
}
