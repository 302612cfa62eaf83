/*
 * Builds a fixed set of inactive ListItemEquipment objects once, spread over frames, and hands the
 * finished array to callers. Callers that ask before the array is ready are queued on
 * ListItemPoolCreated and called when building ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ListItemPool : Singleton<ListItemPool>
{
	//
	// member variables
	//
	[SerializeField] private GameObject ListItemPrefab;
	[SerializeField] private int m_PoolCount = 300;
	//
	// accessor
	//
	public int PoolCount { get { return m_PoolCount; } }

	private Action<ListItemEquipment[]> ListItemPoolCreated;
	private ListItemEquipment[] m_Items;


	//
	// public methods
	//
	protected override void Initialize()
	{
		// Creation starts when the singleton initializes, so m_Items stays null until the
		// coroutine has run for PoolCount frames.
		StartCoroutine(CreateListItem());
	}

	public void Reset()
	{
		if (m_Items == null)
			return;

		var parent = this.transform;

		// Puts every item back under the pool at its origin and hides it, so reused items start
		// from the same place.
		foreach (var item in m_Items)
		{
			var obj = item.gameObject;
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(false);
		}
	}

	public void GetListItemPool(Action<ListItemEquipment[]> onListItemPoolCreated)
	{
		if (m_Items != null)
		{
			if (onListItemPoolCreated != null)
				onListItemPoolCreated(m_Items);
		}
		else
		{
			// While the array isn't built yet, the callback waits here until CreateListItem
			// finishes.
			ListItemPoolCreated += onListItemPoolCreated;
		}
	}


	private IEnumerator CreateListItem()
	{
		List<ListItemEquipment> ret = new List<ListItemEquipment>();

		var trans = transform;
		for (int i = 0; i < PoolCount; i++) 
		{
			GameObject listItem = GameObject.Instantiate(this.ListItemPrefab) as GameObject;
			listItem.name = "ListItemEquipment";
			listItem.transform.parent = trans;
			ListItemEquipment item_component = listItem.GetComponent<ListItemEquipment>();
			listItem.SetActive(false);
			ret.Add(item_component);
			// Yielding after each instance creates one item per frame, which takes 300 frames at
			// the default count.
			yield return null;
		}

		m_Items = ret.ToArray();

		if (ListItemPoolCreated != null)
			ListItemPoolCreated(m_Items);
	}
}
