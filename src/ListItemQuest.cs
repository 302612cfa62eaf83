/*
 * Fills one quest list row for a Menu_Quest mode: the shared texts, the difficulty stars, and
 * which status marker is visible. SetData picks the markers from the mode first and, for normal
 * quests, from quest.userStatus. Resize is separate and only applies a per-orientation scale.
 */
using UnityEngine;

public class ListItemQuest : MonoBehaviour {
	/// <summary>
	/// クエスト回数のテキスト.
	/// </summary>
	[SerializeField] private TextMeshHelper m_TextBattleCount;
	/// <summary>
	/// 名前のテキスト.
	/// </summary>
	[SerializeField] private TextMeshHelper m_TextQuestName;
	/// <summary>
	/// 消費スタミナのテキスト.
	/// </summary>
	[SerializeField] private TextMeshHelper m_TextStamina;
	/// <summary>
	/// キャンペーンの説明テキスト.
	/// </summary>
	[SerializeField] private TextMeshHelper m_TextCampaign;
	/// <summary>
	/// クリアの場合の表示.
	/// </summary>
	[SerializeField] private GameObject m_Clear;
	/// <summary>
	/// 未クリアの場合の表示.
	/// </summary>
	[SerializeField] private GameObject m_New;
	/// <summary>
	/// 特務クエ用.
	/// </summary>
	[SerializeField] private GameObject m_Special;
	/// <summary>
	/// マルチバトル用.
	/// </summary>
	[SerializeField] private GameObject m_Multi;
	/// <summary>
	/// 新着ラベル.
	/// </summary>
	[SerializeField] private GameObject m_NewLabel;
	/// <summary>
	/// バナー.
	/// </summary>
	[SerializeField] private Transform m_Banner;
	/// <summary>
	/// ★の数の設定
	/// </summary>
	[SerializeField] private DifficaltyCount m_Difficult;

	/// <summary>
	/// Setups the data.
	/// クエストのデータ部分
	/// </summary>
	/// <param name="mode">Mode.</param>
	/// <param name="quest">Quest.</param>
	/// <param name="additionalMessage">Additional message.</param>
	public void SetData(Menu_Quest.Mode mode, QuestDataModel quest , string additionalMessage = "")
	{
		// NORMAL, SPECIAL and MULTI fill the same texts. Any other mode hides the entry and skips
		// the rest of the setup.
		if (mode == Menu_Quest.Mode.NORMAL)
		{
			m_TextBattleCount.SetText(quest.phaseCount.ToString());
			m_TextQuestName.SetText(quest.name) ;
			m_TextStamina.SetText(quest.requiredAction.ToString()) ;
			m_TextCampaign.SetText(additionalMessage) ;
		}
		else if (mode == Menu_Quest.Mode.SPECIAL)
		{
			m_TextBattleCount.SetText(quest.phaseCount.ToString());
			m_TextQuestName.SetText(quest.name) ;
			m_TextStamina.SetText(quest.requiredAction.ToString()) ;
			m_TextCampaign.SetText(additionalMessage) ;
		}
		else if (mode == Menu_Quest.Mode.MULTI)
		{
			m_TextBattleCount.SetText(quest.phaseCount.ToString());
			m_TextQuestName.SetText(quest.name) ;
			m_TextStamina.SetText(quest.requiredAction.ToString()) ;
			m_TextCampaign.SetText(additionalMessage) ;
		}
		else
		{
			gameObject.SetActive(false) ;
			return ;
		}

		// 難易度が1未満なら難易度を表示させない.
		if (m_Difficult != null)
		{
			// A difficulty below 1 hides the stars, and 1 or more shows them with that value
			// passed to SetDiff.
			if (quest.difficulty < 1)
			{
				m_Difficult.gameObject.SetActive(false) ;
			}
			else
			{
				m_Difficult.gameObject.SetActive(true) ;
				m_Difficult.SetDiff(quest.difficulty) ;
			}
		}

		// For SPECIAL only m_Special is shown, and for MULTI only m_Multi; every other marker is
		// turned off.
		if (mode == Menu_Quest.Mode.SPECIAL)
		{
			m_Special.SetActive(true) ;
			m_Clear.SetActive(false) ;
			m_New.SetActive(false) ;
			m_NewLabel.SetActive(false) ;
			m_Multi.SetActive(false) ;
		}
		else if (mode == Menu_Quest.Mode.MULTI)
		{
			m_Special.SetActive(false) ;
			m_Clear.SetActive(false) ;
			m_New.SetActive(false) ;
			m_NewLabel.SetActive(false) ;
			m_Multi.SetActive(true) ;
		}
		else
		{
			// Here a userStatus of 9 shows m_Clear and any other value shows m_New, and only 0
			// also shows the new label.
			m_Clear.SetActive(quest.userStatus == 9) ;
			m_New.SetActive(!(quest.userStatus == 9)) ;
			m_Special.SetActive(false) ;
			m_NewLabel.SetActive(quest.userStatus == 0) ;
			m_Multi.SetActive(false) ;
		}
		// The banner is hidden for every mode that reaches this point.
		m_Banner.gameObject.SetActive(false) ;


		// This check doesn't depend on the mode. iTween multiplies the label's scale by 1.1 over
		// 0.3 seconds and ping-pongs back in a loop.
		if (quest.userStatus == 0)
		{
			iTween.ScaleBy(m_NewLabel, iTween.Hash("amount", 1.1f * Vector3.one, "time", 0.3f, "looptype", iTween.LoopType.pingPong)) ;
		}
	}

	/// <summary>
	/// Without a ScaleOrientationHandler the scale is left as it is; otherwise the handler's
	/// portrait or landscape scale is applied, following the current OrientationManager mode.
	/// </summary>
	public void Resize()
	{
		if (GetComponent<ScaleOrientationHandler>() != null)
		{
			if (Singleton<OrientationManager>.I.CurrentMode == OrientationManager.Orientation.PORTRAIT)
			{
				this.transform.localScale = GetComponent<ScaleOrientationHandler>().portraitLocalScale;
			}
			else
			{
				this.transform.localScale = GetComponent<ScaleOrientationHandler>().landscapeLocalScale ;
			}
		}
	}

	/// <summary>
	/// Exposes the TextMesh wrapped by the quest name helper.
	/// </summary>
	public TextMesh TextQuestName { get { return m_TextQuestName.textMesh ; } }
}
