/*
 * At each turn start, when RegenerationEnabled is set, passes RegenerationPercent to the owner
 * status's PercentRecover; the owner is cached in Awake.
 */
using UnityEngine;

public class HPRegenerator : MonoBehaviour, ITurnStartHandler
{
	public bool RegenerationEnabled;

	public float RegenerationPercent;

	private CharacterBase _owner;

	public void OnTurnStart ()
	{
		if (RegenerationEnabled)
			_owner.Status.PercentRecover (RegenerationPercent, true);
	}

	private void Awake()
	{
		_owner = GetComponent<CharacterBase> ();
	}
}
