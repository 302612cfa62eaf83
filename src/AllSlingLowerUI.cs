using UnityEngine;

/// <summary>
/// 協力ゲージ2本と、溜まった時に出るオールスリング開始ボタン
/// </summary>
public class AllSlingLowerUI : MonoBehaviour
{
	/// <summary>
	/// My coop points and the partner's.
	/// </summary>
	public AllSlingCoopPointBar Bar1;
	public AllSlingCoopPointBar Bar2;
	public AllSlingStartButton StartButton;

	public AllSlingLowerUIMode Mode;

	/// <summary>
	/// Back to the bars alone.
	/// </summary>
	public void ResetUI()
	{
		Mode = AllSlingLowerUIMode.None;
		StartButton.gameObject.SetActive(false);
	}

	public void ShowStartButton()
	{
		Mode = AllSlingLowerUIMode.StartButton;
		StartButton.gameObject.SetActive(true);
	}
}
