/*
 * Fills a physical scale plate with item models so that the number on it follows a target count.
 * Callers stage the item with SetItemInfo and the target with SetCount. Commit then starts a
 * coroutine that shoots new models or makes existing ones disappear, one step every
 * modelAnimationDuration seconds. shootCount tracks how many models the plate counts as present:
 * ShootItem raises it and DisappearItemMaterial lowers it. Visible models sit in shotItemModels
 * and models hidden after landing in disabledItemModels, and the sibling
 * GouseiItemScalePlateSpring receives the visible count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;

public class GouseiItemScalePlate : MonoBehaviour
{
	/// <summary>
	/// Both this limit and forceDestroyLimit compare the same list count, so once more than 20
	/// models are shown, new ones are stopped and destroyed on arrival.
	/// </summary>
	const int modelCountLimit = 20;
	
	const int forceDestroyLimit = 20;

	/// <summary>
	/// The most shots or disappearances one Commit performs before the count is simply recorded as
	/// reached.
	/// </summary>
	const int shootLimit = 25;

	public Rigidbody scaleRigidbody;

	public bool grayScale;

	[SerializeField]
	private ModelShooter itemShooter;

	[SerializeField]
	private Transform shootTarget;

	[SerializeField]
	private float modelAnimationDuration = 0.1f;

	[SerializeField]
	private GouseiPhysicalItemMaterial itemMaterialPrefab;

	private ItemModel cachedItemModel;

	private int cachedCount;

	private float initialShooterHeight;

	private List<GameObject> shotItemModels;

	private List<GameObject> disabledItemModels;

	private int shootCount;

	void Awake()
	{
		shotItemModels = new List<GameObject>();
		disabledItemModels = new List<GameObject>();
	}

	void Start()
	{
		// The shooter's height above the target is measured once and kept by SetShooterPosition.
		initialShooterHeight = itemShooter.transform.position.y - shootTarget.transform.position.y;

		Init();
	}

	void Update()
	{
		SetShooterPosition();
	}

	public void Init()
	{
		shootCount = 0;

		cachedItemModel = null;
		cachedCount = 0;

		// Destroys every model in both lists and resets the spring, leaving an empty plate.
		DestroyAll(shotItemModels);
		DestroyAll(disabledItemModels);

		GetComponent<GouseiItemScalePlateSpring>().Init();
	}

	public void Commit()
	{
		// Stopping first keeps only one stepping coroutine; the new one resumes from shootCount,
		// which records the steps already taken.
		StopAllCoroutines();

		int currentCount = shootCount;

		if (cachedCount != currentCount)
		{
			StartCoroutine(ShootItemsCoroutine(currentCount));
		}
	}

	public void StopAnimation()
	{
		StopAllCoroutines();
	}
	
	public ItemModel GetItemInfo()
	{
		return cachedItemModel;
	}

	public void SetItemInfo(ItemModel itemModel)
	{
		// Switching to a different item clears all models and counters before the new item is
		// stored.
		if (cachedItemModel != null && !Equals(itemModel))
		{
			Init();
		}

		cachedItemModel = itemModel;
	}

	public int GetCount()
	{
		return cachedCount;
	}

	public void SetCount(int count)
	{
		cachedCount = count;
	}

	public bool Empty()
	{
		if (cachedItemModel == null)
		{
			return true;
		}

		if (cachedCount == 0)
		{
			return true;
		}

		// A plate also counts as empty when its item is rarity C with an unknown material.
		return (cachedItemModel.GetRarity() == RARITY_TYPE.C && cachedItemModel.GetMaterialType() == MATERIAL_TYPE.UNKNOWN);
	}

	public bool Equals(ItemModel itemModel)
	{
		// A null on either side never matches.
		if (cachedItemModel == null || itemModel == null)
		{
			return false;
		}

		return (cachedItemModel.GetRarity() == itemModel.GetRarity() && cachedItemModel.GetMaterialType() == itemModel.GetMaterialType());
	}



	private void ShootItem(ItemModel itemModel,bool destroyOnReached, bool forceDestroyOnReached)
	{
		var newMaterial = Instantiate(itemMaterialPrefab) as GouseiPhysicalItemMaterial;
		var material = newMaterial.itemMaterial;
		material.MaterialType = itemModel.GetMaterialType();
		material.Rarity = itemModel.GetRarity();

		material.RegistLayer(LayerMaskDef.GUIModel);
		material.grayScale = grayScale;

		shotItemModels.Add(newMaterial.gameObject);

		newMaterial.OnCollided += obj =>
		{
			// Each landing model reports the current visible count to the spring.
			GetComponent<GouseiItemScalePlateSpring>().SetModelCount(shotItemModels.Count);
		};

		shootCount++;

		itemShooter.Shoot(shootTarget, newMaterial.gameObject, false, 
			instance => {
				instance.transform.parent = transform;
			},
			instance => {

				// Force-destroyed models leave the list and the scene at once, but shootCount
				// keeps counting them.
				if (forceDestroyOnReached)
				{
					var stopper = instance.GetComponent<RigidBodyStopper>();
					stopper.ForceStop();

					shotItemModels.Remove(newMaterial.gameObject);

					Destroy(newMaterial.gameObject);
				}
				else
				{
					// The instance may already have been destroyed, in which case nothing is
					// attached.
					if (!instance)
					{
						return;
					}

					var stopper = instance.GetComponent<RigidBodyStopper>();
					stopper.onStopped += obj =>
					{
						if (destroyOnReached)
						{
							// Models stopped with destroyOnReached move to disabledItemModels and
							// are deactivated instead of being destroyed.
							HideItemMaterial(newMaterial);
						}
					};
				}
			});
	}

	private void HideItemMaterial(GouseiPhysicalItemMaterial itemMaterial)
	{
		disabledItemModels.Add(itemMaterial.gameObject);
		itemMaterial.gameObject.SetActive(false);
		shotItemModels.Remove(itemMaterial.gameObject);
	}

	private IEnumerator ShootItemsCoroutine(int startCount)
	{
		int limit = shootLimit;

		int currentExistingCount = startCount;

		while (currentExistingCount != cachedCount)
		{
			if (currentExistingCount < cachedCount)
			{
				// 撃つ
				ShootItem(cachedItemModel, shotItemModels.Count > modelCountLimit, shotItemModels.Count > forceDestroyLimit);

				currentExistingCount++;

				limit--;

				// For example, raising the count from 0 to 40 shoots 25 models, then sets
				// shootCount to 40 and ends.
				if (limit <= 0)
				{
					shootCount = cachedCount;
					yield break;
				}
			}
			else
			{
				// 仕舞う
				if (disabledItemModels.Count > 0)
				{
					// Hidden models are removed first, so visible ones stay on the plate as long
					// as possible.
					DisappearItemMaterial(disabledItemModels, Mathf.Min(shootCount, limit + cachedCount));
				}
				else
				{
					DisappearItemMaterial(shotItemModels, Mathf.Min(shootCount, limit + cachedCount));
				}

				currentExistingCount--;

				limit--;

				if (limit <= 0)
				{
					shootCount = cachedCount;
					yield break;
				}
			}

			yield return new WaitForSeconds(modelAnimationDuration);
		}
	}

	private void DisappearItemMaterial(List<GameObject> list, int remaining)
	{
		if (list.Count <= 0)
		{
			return;
		}
			
		GouseiPhysicalItemMaterial itemMaterial = null;
		// With fewer entries than remaining, a random entry is cloned in place and the clone
		// dissolves, leaving the list unchanged; otherwise the last entry is removed and
		// dissolved.
		if (list.Count < remaining)
		{
			var item = list[UnityEngine.Random.Range(0, list.Count)].GetComponent<GouseiPhysicalItemMaterial>();
			var transform = item.transform;

			itemMaterial = Instantiate(item, transform.position, transform.rotation) as GouseiPhysicalItemMaterial;

			itemMaterial.transform.localScale = transform.lossyScale;
			itemMaterial.transform.parent = transform.parent;

			var newMaterial = itemMaterial.itemMaterial;
			var oldMaterial = item.itemMaterial;

			newMaterial.MaterialType = oldMaterial.MaterialType;
			newMaterial.Rarity = oldMaterial.Rarity;
			newMaterial.RegistLayer(LayerMaskDef.GUIModel);
			newMaterial.grayScale = grayScale;

			GetComponent<GouseiItemScalePlateSpring>().SetModelCount(shotItemModels.Count);
		}
		else
		{
			var index = list.Count - 1;
			itemMaterial = list[index].GetComponent<GouseiPhysicalItemMaterial>();

			list.Remove(itemMaterial.gameObject);
			GetComponent<GouseiItemScalePlateSpring>().SetModelCount(shotItemModels.Count);
		}

		// Reactivated so that models hidden earlier can play their dissolve.
		itemMaterial.gameObject.SetActive(true);

		itemMaterial.OnDisappeared += obj => {
			Destroy(itemMaterial.gameObject);
		};

		itemMaterial.Disappear();
		// Either branch lowers shootCount by one; the object is destroyed when its disappearance
		// finishes.
		shootCount--;
	}

	private void SetShooterPosition()
	{
		// Places the shooter along the plate's rotated up axis. For example, a height of 4 puts it
		// 4 units above the target in the plate's current tilt.
		itemShooter.transform.position = shootTarget.transform.position + transform.rotation * Vector3.up * initialShooterHeight;
	}

	private void DestroyAll(List<GameObject> list)
	{
		foreach (var obj in list)
		{
			Destroy(obj);
		}

		// Clearing the list after destroying keeps it from holding references to destroyed
		// objects.
		list.Clear();
	}
}
