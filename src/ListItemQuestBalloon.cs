using System;
using System.Collections.Generic;
using UnityEngine;

public class ListItemQuestBalloon : MonoBehaviour
{
	/// <summary>
	/// One selectable visual state of the balloon: its objects plus an optional looping tween.
	/// </summary>
	[Serializable]
	public class IconGroup
	{
		public	string			name ;
		public int 				id ;
		public	GameObject		m_Grp ;
		public	iTweenEvent		m_TweenEvent ;

		public	void			SetActive (bool state)
		{
			if (m_Grp != null)
			{
				m_Grp.SetActive(state);
			}

			if (m_TweenEvent != null)
			{
				// Stopping before playing restarts the tween from the beginning instead of
				// stacking it.
				m_TweenEvent.Stop() ;
				if (state)
				{
					m_TweenEvent.Play();
				}
			}
		}
	}

	/// <summary>
	/// The m_ balloon identifier.
	/// </summary>
	[SerializeField] private
	int		m_BalloonId;
	/// <summary>
	/// 番号表示部分.
	/// </summary>
	[SerializeField] private
	TextMeshHelper			m_NumberLabel ;
	/// <summary>
	/// The m_ number sprite.
	/// </summary>
	[SerializeField] private
	exSpriteFont			m_NumberSprite ;

	private	IconGroup	m_CurrentGroup ;
	/// <summary>
	/// The m_ float target.
	/// </summary>
	[SerializeField] private
	GameObject m_FloatTarget;
	/// <summary>
	/// The m_ shadow object.
	/// </summary>
	[SerializeField] private
	GameObject m_ShadowObj;
	/// <summary>
	/// The m_ icon list.
	/// </summary>
	[SerializeField] private
	List<IconGroup>		m_IconList = new List<IconGroup>() ;
	/// <summary>
	/// The m_ labels.
	/// </summary>
	[SerializeField] private
	List<GameObject>	m_Labels = new List<GameObject>() ;
	/// <summary>
	/// The particles.
	/// </summary>
	[SerializeField] private
	List<GameObject>	m_Particles = new List<GameObject>() ;

	/// <summary>
	/// Sets the data.
	/// 値をセットします.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="state">State.</param>
	/// <param name="isLabel">If set to <c>true</c> is label.</param>
	public void SetData(int id, int state, bool isLabel = true)
	{
		m_BalloonId = id ;
		// The shown number is 1-based, so an id of 0 displays "1".
		m_NumberLabel.SetText((id + 1).ToString()) ;
		m_NumberSprite.text = (id + 1).ToString() ;
		m_NumberSprite.Commit() ;
		
		// An out-of-range state falls back to 1, which assumes at least two icon groups exist.
		if (state < 0 || state >= m_IconList.Count)
		{
			state = 1 ;
		}

		m_IconList.ForEach(grp => {
			// Finds the first group sharing this group's id. With duplicate ids, the later
			// duplicates never become active.
			int findState = m_IconList.FindIndex(elem => { return elem.id == grp.id;}) ;
			grp.SetActive(findState == state) ;
			if (findState == state)
			{
				m_CurrentGroup = grp ;
			}
		}) ;

		// Labelは状況に応じて固定表示したくないときがあるので.
		for (int i = 0; i < m_Labels.Count; i++)
		{
			if (m_Labels[i] != null)
			{
				// Labels and particles are indexed by the same state as m_IconList.
				m_Labels[i].SetActive(isLabel && i == state) ;
			}
		}

		for (int i = 0; i < m_Particles.Count; i++)
		{
			if (m_Particles[i] != null)
			{
				m_Particles[i].SetActive(i == state) ;
			}
		}

		// 数値ラベルは表示しない
		m_NumberLabel.gameObject.SetActive(false);
		// Relies on some group having matched the state in this call or an earlier one. Groups
		// whose name contains "Boss" hide the number.
		m_NumberSprite.gameObject.SetActive(!m_CurrentGroup.name.Contains("Boss"));
	}
	/// <summary>
	/// Sets the active.
	/// </summary>
	/// <param name="state">State.</param>
	public void SetActive(bool state)
	{
		// Requires SetData to have run first, so that m_CurrentGroup is set.
		if (state == false && m_CurrentGroup.m_TweenEvent != null)
		{
			m_CurrentGroup.m_TweenEvent.Stop() ;
		}

		m_CurrentGroup.SetActive(state) ;

		if (state == true && m_CurrentGroup.m_TweenEvent != null)
		{
			// Resets the rotation so the tween starts again from upright.
			m_CurrentGroup.m_TweenEvent.transform.localRotation = Quaternion.identity ;
			m_CurrentGroup.m_TweenEvent.Play();
		}
	}

	public int BalloonId { get { return m_BalloonId ; } }
	public TextMeshHelper NumberLabel { get { return m_NumberLabel ; } }
	public exSpriteFont NumberSprite { get { return m_NumberSprite ; } }
	public IconGroup CurrentGrp { get { return m_CurrentGroup ; } }
	public List<GameObject> Labels { get { return m_Labels ; } }

	public GameObject FloatTarget { get { return m_FloatTarget ; } }
	public GameObject ShadowObj { get { return m_ShadowObj ; } }
}
