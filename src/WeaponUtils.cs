using UnityEngine;

public static class WeaponUtils
{
	/// <summary>
	/// The WeaponParameter.TYPE of the weapon named weaponPath, as a number.
	/// </summary>
	public static int GetWeaponType(string weaponPath)
	{
		return (int)WeaponParameter.GetWeaponTypeByName(weaponPath);
	}

	/// <summary>
	/// 名前で子孫から探す
	/// </summary>
	public static Transform FindChildByName(Transform root, string name)
	{
		// root itself is not checked.
		return UITransformHelper.FindRecursively(root, name);
	}

	/// <summary>
	/// Puts a copy of the loaded weapon model under parent, at its origin.
	/// </summary>
	public static GameObject CreateWeapon(string weaponName, Transform parent)
	{
		GameObject weapon = Object.Instantiate(Singleton<ResourceManager>.I.GetResource(weaponName).Resource) as GameObject;
		weapon.transform.parent = parent;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.localRotation = Quaternion.identity;
		return weapon;
	}
}
