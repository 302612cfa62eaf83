/*
 * Fills a friend row with name, appeal text, time since last login, level, a mutual-friend icon
 * and, when the friend has a character, a head-only model preview. SetFriendInfo keeps the model
 * for GetFriendInfo and wires the select button to the caller's callback; the level text and the
 * preview are resolved through prefab locators on each access.
 */
using System;
using UnityEngine;

public class ListItemFriend : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button buttonSelect;

	[SerializeField]
	private TextMesh textFriendName;

	[SerializeField]
	private TextMesh textAppealComment;

	[SerializeField]
	private TextMesh textLastLoginTime;

	[SerializeField]
	private exSprite iconMutual;

	[SerializeField]
	private PrefabLocator _levelIconTextLocator;

	[SerializeField]
	private PrefabLocator _friendDetailModelLocator;

	private FriendModel cachedFriendModel;

	private TextMeshScroller cacheScrollAppeal;

	public ListItemFriend()
	{
	}

	private EquipmentStatusIconText levelIconText
	{
		get
		{
			return this._levelIconTextLocator.GetInstance<EquipmentStatusIconText>();
		}
	}

	private EquipmentDetailModel friendDetailModel
	{
		get
		{
			return this._friendDetailModelLocator.GetInstance<EquipmentDetailModel>();
		}
	}

	public FriendModel GetFriendInfo()
	{
		return this.cachedFriendModel;
	}

	/// <summary>
	/// Callers must pass a non-null friendModel. A friend with no chara skips the preview setup,
	/// and the preview is hidden.
	/// </summary>
	public void SetFriendInfo(FriendModel friendModel, bool isMutual, Action<FriendModel> onButtonSelectPressed)
	{
		this.cachedFriendModel = friendModel;
		this.textFriendName.text = friendModel.name;
		this.textAppealComment.text = friendModel.appeal;
		this.textLastLoginTime.text = TimeUtil.GetElapsedTimeText(friendModel.lastLoginAt);
		this.levelIconText.SetIconIndex(StatusIconIndex.LEVEL);
		this.levelIconText.SetText(friendModel.lv.ToString());
		if (friendModel.chara != null)
		{
			((Component)this.friendDetailModel).gameObject.SetActive(true);
			// The weapon type comes from the character's weapon, so a chara with no weapon data
			// cannot be previewed.
			this.friendDetailModel.SetModelInfo(friendModel.chara, null, null, null, friendModel.chara.weapon.ToWeaponParameter().GetWeaponType());
			// Only the head is loaded, on the GUI clip layer, and each loaded object gets a
			// MaskedObject so it is clipped like the rest of the list.
			this.friendDetailModel.StartLoad(EQUIPMENT_TYPE.HEAD, LayerMaskDef.GUIClip, (GameObject obj) => obj.AddComponent<MaskedObject>());
		}
		else
		{
			((Component)this.friendDetailModel).gameObject.SetActive(false);
		}
		((Component)this.iconMutual).gameObject.SetActive(isMutual);
		// The lambda captures friendModel and the callback from this call; a later SetFriendInfo
		// replaces the delegate, and a null callback makes presses do nothing.
		this.buttonSelect.SetOnPressedDelegate((EX2D_Button btn) => {
			if (onButtonSelectPressed != null)
			{
				onButtonSelectPressed(friendModel);
			}
		});
		// The scroller lookup is kept after the first success; while none is found it is searched
		// again on each call.
		if (this.cacheScrollAppeal == null)
		{
			this.cacheScrollAppeal = ((Component)this.textAppealComment).GetComponent<TextMeshScroller>();
		}
		if (this.cacheScrollAppeal != null)
		{
			// Starts scrolling the appeal text; runs after the text is set so it works on the new
			// comment.
			this.cacheScrollAppeal.CheckAndStartScroll();
		}
	}

	public void EnableFriendModel(bool enable)
	{
		((Component)this.friendDetailModel).gameObject.SetActive(enable);
	}
}
