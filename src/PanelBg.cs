using UnityEngine;

/// <summary>
/// 背景アスペクト比にあわせた矩形生成クラス
/// </summary>
public class PanelBg : MonoBehaviour
{
	/// <summary>
	/// 起動処理
	/// </summary>
	void Start()
	{
		// The method body is empty, so Start and OnDrawGizmos have no effect on the object.
		SetBgSize();
	}
	
	/// <summary>
	/// 背景サイズを実画面のアスペクト比と基準アスペクト比の
	/// 比率が大きい方の倍率に調整する
	/// </summary>
	public void SetBgSize()
	{
	}
	
	/// <summary>
	/// インスペクタ上で変更した際の更新処理
	/// </summary>
	void OnDrawGizmos()
	{
		SetBgSize();
	}
}
