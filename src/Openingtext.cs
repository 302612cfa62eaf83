using UnityEngine;

/// <summary>
/// あらすじ画面のテキスト周り
/// </summary>
public class Openingtext : MonoBehaviour {
	/// <summary>
	/// テキストメッシュ
	/// </summary>
	private TextMesh m_TextMesh = null;

	/// <summary>
	/// 完了したかどうか
	/// </summary>
	private bool  m_IsComplete = false;

	/// <summary>
	/// Nothing in this class calls ChangeColor or CompleteChangeColor; they are only reached by
	/// name, for example from an iTween callback.
	/// </summary>
	private void Awake(){
		m_TextMesh = GetComponent<TextMesh>();
	}

	/// <summary>
	/// 色変更
	/// </summary>
	/// <param name="col">Col.</param>
	private void ChangeColor(Color col){		
		if(null != m_TextMesh)
			m_TextMesh.color = col;
	}

	/// <summary>
	/// 色変更完了
	/// </summary>
	private void CompleteChangeColor(){
		// Stays true once set; nothing shown resets it.
		m_IsComplete = true;
	}

	/// <summary>
	/// 色変更が完了したかどうか
	/// </summary>
	public bool IsComplete
	{
		get{
			return m_IsComplete;
		}
	}
}
