using System;
using UnityEngine;

[RequireComponent(typeof(ToggleImage))]
/// <summary>
/// プレゼントアイコン表示制御.
/// </summary>
public class UIPresentIcon : MonoBehaviour {
	/// <summary>
	/// 表示内容の設定.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetType(PresentIconType type){
		// The enum value is used directly as the ToggleImage index, so enum order must match the
		// image order.
		var toggle = GetComponent<ToggleImage>();
		toggle.SetIndex((int)type);
	}
}
