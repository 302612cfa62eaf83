/*
 * Shows a gacha result in a ListItemEquipment found through a prefab locator, with only the
 * material and gender overlays and a press callback.
 */
using System;
using UnityEngine;

public class ListItemGachaEquipment : MonoBehaviour
{
	[SerializeField]
	private PrefabLocator _listItemEquipmentLocator;

	public ListItemGachaEquipment()
	{
	}

	public void Appear(float delay)
	{
		Debug.Log(string.Concat("[ListItemGachaEquipment] ", base.gameObject.name, " Appear"));
	}

	public void SetEquipmentData(EquipmentModel equipmentModel, Action<EquipmentModel> onPressed)
	{
		// Old press handlers are removed first so repeated calls do not stack callbacks; the
		// captions are then hidden and only material and gender are shown again.
		this.listItemEquipment.RemoveAllDelegate();
		this.listItemEquipment.SetEquipmentData(equipmentModel);
		this.listItemEquipment.DeactivateAllCaption();
		this.listItemEquipment.SetMaterial(null);
		this.listItemEquipment.ShowGender();
		this.listItemEquipment.SetOnPressedDelegate(onPressed);
	}

	private ListItemEquipment listItemEquipment
	{
		get
		{
			return this._listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		}
	}
}
