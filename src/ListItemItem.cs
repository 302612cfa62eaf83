/*
 * Item cell that drives an inner ListItemEquipment and turns touches into selection events. A tap
 * calls OnItemSelected once, holding repeats it at a quickening rate, and a vertical flick over
 * the cell fires it on release instead of on press. The flags beingTouched, longPressing and
 * flicked are shared by the touch handlers and the repeat coroutine, and LateUpdate clears the
 * last two once no touch is active.
 */
using System;
using System.Collections;
using UnityEngine;

public class ListItemItem : MonoBehaviour
{
	/// <summary>
	/// ITEM_WIDTH and ITEM_HEIGHT are not read in this class; the half-width 42.5 in IsInMyWidth is
	/// 85 / 2.
	/// </summary>
	private const float ITEM_WIDTH = 85f;

	private const float ITEM_HEIGHT = 135f;

	[SerializeField]
	private PrefabLocator listItemEquipmentLocator;

	[SerializeField]
	private TextMesh textItemCount;

	[SerializeField]
	private exSprite synergyIcon;

	[SerializeField]
	private EX2D_Button button;

	private bool beingTouched;

	private bool longPressing;

	private bool flicked;

	private Action<ListItemItem> m_OnItemSelected;

	public ListItemItem()
	{
	}

	public Action<ListItemItem> OnItemSelected
	{
		set
		{
			this.m_OnItemSelected = value;
		}
	}

	private void Start()
	{
		this.Reset();
	}

	private void LateUpdate()
	{
		if (!this.beingTouched)
		{
			this.flicked = false;
			this.longPressing = false;
		}
	}

	public void Reset()
	{
		ListItemEquipment component = this.listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		component.Reset();
		component.SetNoText();
		// The inner cell's collider is turned off so touches reach this cell's own button instead.
		component.SetCountText(string.Empty);
		((Component)component).collider.enabled = false;
	}

	public void SetGUIControllerToDelegate(EX2D_GUIController controller)
	{
		this.button.CallBackClass = ((Component)controller).gameObject;
	}

	public ItemModel GetItemInfo()
	{
		ListItemEquipment component = this.listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		return component.item;
	}

	public void SetItemInfo(ItemModel itemModel)
	{
		ListItemEquipment component = this.listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		component.SetItemData(itemModel);
		this.button.SetOnPressedDelegate((EX2D_Button btn) => this.OnPressed());
		this.button.SetOnTouchedDelegate((EX2D_Button btn) => this.OnTouched());
		this.SetCount(itemModel.count);
	}

	public void SetCount(int count)
	{
		this.textItemCount.text = string.Concat("x", count.ToString());
		((Component)this.textItemCount).gameObject.SetActive(true);
	}

	public void SetSynergy(bool active)
	{
		((Component)this.synergyIcon).gameObject.SetActive(active);
	}

	public void SetEnable(bool enable)
	{
		((Behaviour)this.button).enabled = enable;
		ListItemEquipment component = this.listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		component.SetGrayScale(!enable);
	}

	public void SetSelected(bool selected)
	{
		this.SetEnable(true);
	}

	/// <summary>
	/// Matches by material type and rarity, not by identity; either side being null gives false.
	/// </summary>
	public bool Equals(ItemModel itemModel)
	{
		ListItemEquipment component = this.listItemEquipmentLocator.GetInstance<ListItemEquipment>();
		ItemModel itemModel1 = component.item;
		if (itemModel == null || itemModel1 == null)
		{
			return false;
		}
		return itemModel.GetMaterialType() == itemModel1.GetMaterialType() && itemModel.GetRarity() == itemModel1.GetRarity();
	}

	public bool IsBeingLongPressed()
	{
		return this.longPressing;
	}

	public void OnTouchMoved(Vector3 inputPosition, Vector3 deltaPosition)
	{
		if (!this.beingTouched)
		{
			return;
		}
		if (this.flicked)
		{
			return;
		}
		this.longPressing = false;
		// A vertical move larger than one fiftieth of the screen height counts as a flick if it is
		// within the cell's width: on a 1000-pixel screen that is more than 20 pixels. Any smaller
		// move still cancels the long press.
		if (Mathf.Abs(deltaPosition.y) > (float)Screen.height / 50f && this.IsInMyWidth(inputPosition))
		{
			this.flicked = true;
			return;
		}
	}

	/// <summary>
	/// A flick selects on release, and only if the button is still enabled; an ordinary tap is
	/// handled in OnPressed.
	/// </summary>
	public void OnTouchRelease(Vector3 inputPosition)
	{
		this.beingTouched = false;
		if (!this.flicked)
		{
			return;
		}
		if (!((Behaviour)this.button).enabled)
		{
			return;
		}
		if (this.m_OnItemSelected != null)
		{
			this.m_OnItemSelected(this);
		}
	}

	private void OnTouched()
	{
		this.flicked = false;
		this.beingTouched = true;
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (!((Behaviour)this.button).enabled)
		{
			return;
		}
		// Stops any earlier repeat loop so only one runs per touch; longPressing is set after the
		// start, which is safe because the coroutine first waits 0.5 s.
		base.StopAllCoroutines();
		base.StartCoroutine(this.LongPressedCoroutine());
		this.longPressing = true;
	}

	private void OnPressed()
	{
		this.beingTouched = false;
		this.longPressing = false;
		// After a flick the press is ignored because OnTouchRelease has already fired the
		// selection.
		if (this.flicked)
		{
			return;
		}
		if (this.m_OnItemSelected != null)
		{
			this.m_OnItemSelected(this);
		}
	}

	private IEnumerator LongPressedCoroutine()
	{
		float selectTimeDelta = 0.5f;
		float selectTimeMin = 0.05f;
		float coefficient = 0.9f;
		// First repeat comes 0.5 s after the touch; each later wait is 0.9 times the previous one,
		// so 0.45 s, then 0.405 s, and from the 22nd repeat on the wait stays at the 0.05 s floor.
		yield return new WaitForSeconds(selectTimeDelta);
		// The loop ends when OnPressed, OnTouchMoved or LateUpdate clears longPressing.
		while (this.longPressing)
		{
			if (this.m_OnItemSelected != null)
			{
				this.m_OnItemSelected(this);
			}
			selectTimeDelta = Mathf.Max(selectTimeDelta * coefficient, selectTimeMin);
			yield return new WaitForSeconds(selectTimeDelta);
		}
	}

	private bool IsInMyWidth(Vector3 inputPosition)
	{
		// Band 85 units wide centred on the cell's x shifted by half the screen width; with a
		// 640-wide screen and x = -100 it accepts 177.5 to 262.5, both ends included.
		float num = base.transform.position.x + (float)Screen.width / 2f - 42.5f;
		float single = base.transform.position.x + (float)Screen.width / 2f + 42.5f;
		if (num > inputPosition.x)
		{
			return false;
		}
		return inputPosition.x <= single;
	}
}
