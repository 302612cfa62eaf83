using UnityEngine;
using System;

/// <summary>
/// オールスリング開始ボタン。GUIClicker が送る OnGUIClick で開始する
/// </summary>
public class AllSlingStartButton : MonoBehaviour
{
	void OnGUIClick()
	{
		AllSlingSkillManager.I.BeginAllSlingSkill(true);
	}

	/// <summary>
	/// Puts the button away, then calls onFinished.
	/// </summary>
	public void Finish(Action onFinished)
	{
		gameObject.SetActive(false);
		onFinished();
	}
}
