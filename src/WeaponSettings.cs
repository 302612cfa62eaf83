/*
 * Base weapon settings; WeaponLevel is Low unless a subclass overrides it.
 */
using UnityEngine;


public class WeaponSettings : MonoBehaviour {
	public virtual WeaponLevel WeaponLevel {
		get {
			return WeaponLevel.Low;
		}
	}
}
