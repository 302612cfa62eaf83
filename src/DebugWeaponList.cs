/*
 * Asset holding a list of weapon names, loaded by path from Resources.
 */
using UnityEngine;

public class DebugWeaponList : ScriptableObject {

	public string[] WeaponNames;

	public static DebugWeaponList LoadInstance() {
		return (DebugWeaponList)Resources.Load("Data/Debug/DebugWeaponList", typeof(DebugWeaponList));
	}
}
