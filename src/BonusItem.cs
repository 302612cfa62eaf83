/*
 * Shows a spinning bonus pickup. On Awake it loads a model by name from Resources under
 * Model/Item, parents it to a locator or to itself, and resets its local transform. LateUpdate
 * spins the object, and Emit hides every child and spawns a pickup effect at its position.
 */
using System;

using UnityEngine;

public class BonusItem : MonoBehaviour {

	[SerializeField]
	Transform m_Locator;
	
	[SerializeField]
	string m_ModelName;
	
	//
	// UnityEngine.MonoBehaviour events
	//
	void Awake ()
	{
		// With no model name, nothing is loaded, though LateUpdate still spins the object.
		if (string.IsNullOrEmpty(m_ModelName)) {
			return;
		}
		
		
		// ロケータを指定されていない場合はトランスフォームの最初の子を検索して適用する
		if (m_Locator == null)
		{
			// Enumerating a Transform yields its direct children, so this takes the first child as
			// the locator.
			foreach (Transform trans in this.transform)
			{
                if (trans.Equals(this.transform))
                    continue;
                
				m_Locator = trans;
				
				break;
			}
		}

		GameObject itemPrefab = Resources.Load("Model/Item/" + m_ModelName) as GameObject;

		if (itemPrefab != null) {
			GameObject instantiatedItem = Instantiate(itemPrefab) as GameObject;

			if (instantiatedItem != null) {
                if (m_Locator != null)
                {
				    instantiatedItem.transform.parent = m_Locator;
                }
                else
                {
                    instantiatedItem.transform.parent = this.transform;
                }

				// Zero position, identity rotation and unit scale make the item sit exactly on its
				// parent.
				instantiatedItem.transform.localPosition = Vector3.zero;
				instantiatedItem.transform.localScale = Vector3.one;
				instantiatedItem.transform.localRotation = Quaternion.identity;
			}
		}
	}

	void Update () {}

	void LateUpdate ()
	{
		// Turns 90 degrees per second around the up axis, so one full turn takes 4 seconds.
		this.transform.Rotate(Vector3.up, 90 * Time.deltaTime);
	}
	
	public void Emit()
	{
		//init
		foreach (Transform child in this.transform) {
			child.gameObject.SetActive(false);
		}

		// The effect takes this object's layer, so it renders with the same cameras as the pickup.
		GameObject obj = Instantiate(Resources.Load("Effects/UI_Eff/BonusGet")) as GameObject;
		if (obj != null) {
			obj.transform.position = this.transform.position;
			obj.layer = this.gameObject.layer;
		}
	}
}
