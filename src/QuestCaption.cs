using UnityEngine;

/// <summary>
/// タイトル
/// </summary>
public class QuestCaption : MonoBehaviour {
	/// <summary>
	/// テキスト.
	/// </summary>
	[SerializeField]
	private TextMesh m_Text = null;

	/// <summary>
	/// Toggles the whole caption object, not only the text.
	/// </summary>
	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	/// <summary>
	/// テキストの取得、設定。
	/// </summary>
	public TextMesh Text{
		get{
			return m_Text;
		}

		set{
			m_Text = value;
		}
	}
}
