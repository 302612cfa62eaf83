using System;
using UnityEngine;

/// <summary>
/// ステータスアイコン
/// </summary>
public class UIStatusIcon : ToggleImage {
	/// <summary>
	/// アイコン設定
	/// </summary>
	/// <param name="iconIndex">Index.</param>
	public void SetStatusIconIndex(StatusIconIndex iconIndex)
	{
		// NONE leaves the previously shown icon unchanged.
		if (iconIndex == StatusIconIndex.NONE) {
			return;
		}
	
		SetIndex((int)iconIndex);
	}
}
