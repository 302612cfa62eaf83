using UnityEngine;

/// <summary>
/// バトルで落ちたアイテムの演出
/// </summary>
public class DropItemEffect : MonoBehaviour
{
	/// <summary>
	/// Which counter of the in-game face the item goes to.
	/// </summary>
	public enum DropItemType
	{
		Coin,
		Box,
		Material,
	}
}
