/*
 * Manages a row of item plates arranged on a scroll ring. Items go to the plate already holding
 * them or else to the next empty one, and events report which item is at the front and whether any
 * plate is free. Start first adds one empty ring target per plate, then Init resets the plates and
 * subscribes to ring index changes. Each frame the scale axis copies the ring's rotation, which
 * the plate swingers read to tilt their plates. Touch input drags the ring only between
 * OnTouchBegin and Release.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GouseiItemSelectionScale : MonoBehaviour
{
	[SerializeField]
	private PrefabLocator[] scalePlateLocators;

	[SerializeField]
	private Rigidbody[] scalePlateRigidbodies;

	[SerializeField]
	private Transform scaleAxisTransform;

	[SerializeField]
	private EX2D_Ring scrollRing;

	/// <summary>
	/// Records whether AllPlatesOccupied was the last occupancy event raised, so
	/// AvailablePlateExists fires only when leaving the full state.
	/// </summary>
	private bool isFull = false;

	public event Action<ItemModel, int, bool> FrontItemChanged = delegate {};
	public event Action<ItemModel, int> FrontItemUpdated = delegate {};
	public event Action AllPlatesOccupied = delegate {};
	public event Action AvailablePlateExists = delegate {};

	private void Start ()
	{
		SetupScrollRing();
		Init();
	}

	private void Update ()
	{
		scaleAxisTransform.localRotation = scrollRing.transform.localRotation;
	}

	public void Init()
	{
		for (int i = 0; i < scalePlateLocators.Length; ++i)
		{
			var locator = scalePlateLocators[i];

			var plate = locator.GetInstance<GouseiItemScalePlate>();

			// Stops at the first locator with no plate instance, so this call leaves later plates,
			// the swingers and the ring subscription untouched.
			if (plate == null)
				return;

			plate.Init();
			plate.scaleRigidbody = scalePlateRigidbodies[i];
		}

		var swingers = GetComponentsInChildren<GouseiItemScalePlateSwinger>(true);

		foreach (var swinger in swingers)
		{
			swinger.Init();
		}

		// Removing before adding keeps exactly one subscription when Init is called more than
		// once.
		scrollRing.ChangedCallback -= OnScrollRingIndexChanged;
		scrollRing.ChangedCallback += OnScrollRingIndexChanged;
	}

	private void SetupScrollRing ()
	{
		for (int i = 0; i < scalePlateLocators.Length; ++i)
		{
			var target = new GameObject("ScrollRingTarget" + i);
			scrollRing.Add(target.transform);
		}
	
		scrollRing.SetRotatePosition();
	}

	public ItemModel GetCurrentFrontItem()
	{
		var plate = GetCurrentSelectedPlate();
		return plate.GetItemInfo();
	}

	public int GetCurrentFrontItemCount()
	{
		var plate = GetCurrentSelectedPlate();
		return plate.GetCount();
	}

	public void SetItemFront(ItemModel itemModel)
	{
		var tgtPlate = GetIndex(GetSameItemPlate(itemModel));
		scrollRing.SetSelectedIndex(tgtPlate);
	}

	/// <summary>
	/// Counts for an item held on several plates are summed, and plates with no item are skipped.
	/// </summary>
	public Dictionary<ItemModel, int> GetSelectedItems()
	{
		var dict = new Dictionary<ItemModel, int>();

		foreach (var locator in scalePlateLocators)
		{
			var plate = locator.GetInstance<GouseiItemScalePlate>();

			var item = plate.GetItemInfo();

			if (item == null)
				continue;

			var count = plate.GetCount();

			if (!dict.ContainsKey(item))
			{
				dict.Add(item, count);
			}
			else
			{
				dict[item] += count;
			}
		}

		return dict;
	}

	public GouseiItemScalePlate AddItem(ItemModel itemModel)
	{
		var tgtPlate = GetTargetPlate(itemModel);

		// Returns null when no plate holds this item and no plate is empty.
		if (tgtPlate == null)
			return null;
 
		SetItemToPlate(itemModel, tgtPlate, tgtPlate.GetCount() + 1);

		return tgtPlate;
	}

	public GouseiItemScalePlate SetItem(ItemModel itemModel, int count, bool grayScale = false)
	{
		// A count of zero or less clears every plate holding the item instead of setting it.
		if (count <= 0)
		{
			RemoveAllItems(itemModel);
			return null;
		}

		var tgtPlate = GetTargetPlate(itemModel);
		SetItemToPlate(itemModel, tgtPlate, count, grayScale);

		return tgtPlate;
	}

	private void SetItemToPlate(ItemModel itemModel, GouseiItemScalePlate targetPlate, int count, bool grayScale = false)
	{
		if (targetPlate == null)
			return;

		// Captured before the plate is filled, so it tells whether this call put the item on a
		// previously empty plate.
		var isEmpty = targetPlate.Empty();
		var forceCallback = !GetCurrentSelectedPlate().Equals(itemModel);

		targetPlate.SetItemInfo(itemModel);
		targetPlate.SetCount(count);
		targetPlate.grayScale = grayScale;
		targetPlate.Commit();

		// A newly filled plate, or one not matched as the front plate, is rotated to the front and
		// reported as a change. Otherwise only the count update is reported.
		if (isEmpty || forceCallback)
		{
			scrollRing.SetSelectedIndex(GetIndex(targetPlate));
			FrontItemChanged(itemModel, count, isEmpty);
		}
		else
		{
			FrontItemUpdated(itemModel, count);
		}

		// AllPlatesOccupied is raised on every set while no plate is empty, not only on the
		// transition to full.
		if (GetEmptyPlate() == null)
		{
			AllPlatesOccupied();
			isFull = true;
		}
		else if (isFull)
		{
			AvailablePlateExists();
			isFull = false;
		}
	}

	public void RemoveAllItems(ItemModel itemModel)
	{
		var plates = Array.ConvertAll(scalePlateLocators, l => l.GetInstance<GouseiItemScalePlate>());
		var sameItemPlates = Array.FindAll(plates, (GouseiItemScalePlate c) => c.Equals(itemModel));

		foreach (var foundPlate in sameItemPlates)
        {
			foundPlate.Init();
		}

		if (isFull)
		{
			AvailablePlateExists();
			isFull = false;
		}

		FrontItemChanged(itemModel, 0, false);
	}

	/// <summary>
	/// Returns -1 when no locator's instance is the target.
	/// </summary>
	private int GetIndex (GouseiItemScalePlate target)
	{
		var index = Array.FindIndex(scalePlateLocators, (l) =>
		{
			var plate = l.GetInstance<GouseiItemScalePlate>();
			return plate == target;
        });

		return index;
	}

	private GouseiItemScalePlate GetCurrentSelectedPlate()
	{
		var index = scrollRing.GetSelectedIndex();
		return scalePlateLocators[index].GetInstance<GouseiItemScalePlate>();
	}

	private GouseiItemScalePlate GetTargetPlate(ItemModel itemModel)
	{
		GouseiItemScalePlate targetPlate = null;

		targetPlate = GetSameItemPlate(itemModel);

		if (targetPlate == null)
		{
			targetPlate = GetEmptyPlate();
		}

		return targetPlate;
	}

	private GouseiItemScalePlate GetSameItemPlate(ItemModel itemModel)
	{
		var locator = Array.Find(scalePlateLocators, l =>
		{
			var plate = l.GetInstance<GouseiItemScalePlate>();
			return plate.Equals(itemModel); 
		});

		if (locator != null)
			return locator.GetInstance<GouseiItemScalePlate>();

		return null;
	}

	private GouseiItemScalePlate GetEmptyPlate()
	{
		var currentIndex = scrollRing.GetSelectedIndex();

		for (int i = 0; i < scalePlateLocators.Length; ++i)
		{
			// Scans from the selected plate and wraps around. With 4 plates and index 2 selected,
			// the order is 2, 3, 0, 1.
			var locator = scalePlateLocators[(i + currentIndex) % scalePlateLocators.Length];
			var plate = locator.GetInstance<GouseiItemScalePlate>();

			if (plate.Empty())
				return plate;
		}

		return null;
	}

	private void OnScrollRingIndexChanged (int index)
	{
		FrontItemChanged(GetCurrentFrontItem(), GetCurrentFrontItemCount(), false);
	}

	private bool isTouched = false;

	public void OnTouchBegin (Vector3 inputPosition)
	{
		isTouched = true;
	}

	public void OnTouchMoved (Vector3 inputPosition, Vector3 deltaPosition)
	{
		if (isTouched)
			scrollRing.Drag(deltaPosition.x);
	}

	public void Release()
	{
		isTouched = false;
		scrollRing.Release();
	}
}
