using UnityEngine;
using System;

/// <summary>
/// Unity stores the private SerializeField fields by name, so renaming one leaves values saved
/// under the old name unread.
/// </summary>
[Serializable]
public class CheckBattleExistSaveModel {

	[SerializeField]
	private string m_Token;
	[SerializeField]
	private QuestInfo m_QuestInfo;
    [SerializeField]
    private int m_tutorialFlag;

    public CheckBattleExistSaveModel(string token, string questId, string partnerId, int tutorialFlag) {
		m_Token = token;
		// Each record builds its own QuestInfo, so QuestInfo is never null after construction.
		m_QuestInfo = new QuestInfo ();
		m_QuestInfo.QuestId = questId;
		m_QuestInfo.PartnerId = partnerId;
        // チュートリアルフラグ
        m_tutorialFlag = tutorialFlag;
    }

	/// <summary>
	/// Gets the token.
	/// </summary>
	/// <value>The token.</value>
	public string Token {
		get {
			return this.m_Token;
		}
	}

	/// <summary>
	/// Gets the quest info.
	/// </summary>
	/// <value>The quest info.</value>
	public QuestInfo QuestInfo {
		get {
			return this.m_QuestInfo;
		}
	}

    /// <summary>
    /// Gets the tutorial flag.
    /// </summary>
    /// <value>The tutorial flag.</value>
    public int TutorialFlag {
        get {
            return this.m_tutorialFlag;
        }
    }
}
