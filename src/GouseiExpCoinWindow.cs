/*
 * Shows the coin cost and the coins owned, punching the cost text when the cost changes. While the
 * cost exceeds the coins owned, the cost text blinks between its default and warning colours.
 */
using UnityEngine;

public class GouseiExpCoinWindow : MonoBehaviour
{
	[SerializeField]
	private TextMesh textCostCoin;

	[SerializeField]
	private TextMesh textOwnCoin;

	[SerializeField]
	private Color costOverColor = Color.red;

	private Color defautTextColor;

	private int previousCostCoin;

	private int previousExp;

	void Awake()
	{
		// Captured once so that Reset and the non-over branch can restore the original colour.
		defautTextColor = textCostCoin.color;
	}

	public void Reset()
	{
		textOwnCoin.text = string.Empty;
		textCostCoin.text = string.Empty;
		textCostCoin.color = defautTextColor;
	}

	public void SetCoin(int cost, int own)
	{
		textCostCoin.text = cost.ToString();
		textOwnCoin.text = own.ToString();

		// previousCostCoin starts at 0, so the first non-zero cost counts as a change and plays
		// the punch.
		bool sameCoin = (previousCostCoin == cost);
		previousCostCoin = cost;

		if (!sameCoin && gameObject.activeSelf)
		{
			textCostCoin.gameObject.SetActive(true);

			textCostCoin.GetComponent<PunchScaleTween>().Play();
		}

		// Cost over
		if (cost > own)
		{
			
			// A looping ping-pong colour tween named CostOver, 1.5 seconds per leg; the name lets
			// the else branch stop it.
			iTween.ValueTo (textCostCoin.gameObject, iTween.Hash (
				"name", "CostOver",
				"time", 1.5f,
				"from", defautTextColor,
				"to", costOverColor,
				"looptype", iTween.LoopType.pingPong,
				"easetype", iTween.EaseType.linear,
				"onupdate", (System.Action<Color>)((Color colorOut) => {
					textCostCoin.color = colorOut;
			})));

		}
		else
		{
			iTween.StopByName(textCostCoin.gameObject, "CostOver");
			textCostCoin.color = defautTextColor;
		}
	}
}
