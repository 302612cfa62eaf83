/*
 * Gives static access to the upper, lower, logo and background parts of the GUI.
 */
using UnityEngine;

public class AllSlingUI : MonoBehaviour
{
	static AllSlingUI _instance;

	public AllSlingUpperUI UpperUI;
	public AllSlingLowerUI LowerUI;
	public AllSlingLogo Logo;
	public OrientationSwitch BackgroundSwitch;

	public static AllSlingUI I
	{
		get
		{
			// Unity's bool check is also false for a destroyed object, so the component is looked
			// up again.
			if (!_instance)
				_instance = UnityUtils.GetComponent<AllSlingUI>(
					UnityUtils.FindGameObject("GUI/AllSlingUI", true), true);
			return _instance;
		}
	}
}
