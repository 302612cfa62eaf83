/*
 * Shows the gacha's time-left notice by inserting the given end-date text into the localized
 * template.
 */
using System;

using UnityEngine;

using Message;

public class GachaLeftTimeDisplay : MonoBehaviour
{
	[SerializeField]
	TextMeshHelper textLeftTime;

	public void ShowLeftTime(String endDateText)
	{
		String text = String.Format(GameString.GetString(Common_msg.GACHA_LEFT_TIME_NOTIFICATION), endDateText);

		textLeftTime.SetText(text);
	}
}
