/*
 * Fills one friend-search row with user texts, stats summed from the character's equipment, and a
 * 3D character. CharacterGenerator builds the character from head, body and weapon assets and
 * moves it to the GUI layer. The AssetBundle overload passes each bundle's main asset down the
 * same path, and the generated model is activated one fixed update later.
 */
using System.Collections;
using UnityEngine;

public class ListItemSearch : MonoBehaviour
{
	public Transform CharaLocator;
	public TextMesh TextName;
	public TextMesh TextLevel;
	public TextMesh TextLastLoginAt;
	public TextMesh TextCharaHp;
	public TextMesh TextCharaAttack;
	public TextMesh TextCharaDefence;
	public TextMesh TextComment;

	public CharacterGenerator CharacterGenerator;

	[SerializeField] private EX2D_Button FollowButton;

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="search">検索部分の情報.</param>
	/// <param name="head">頭部アセット情報.</param>
	/// <param name="body">体アセット情報.</param>
	/// <param name="weapon">武器アセット情報.</param>
	public void SetData(FriendSearchModel search, Object head, Object body, Object weapon)
	{
		this.TextName.text = search.user.name;
		this.TextLevel.text = GameString.GetString(Message.Common_msg.EQUIPMENT_DETAIL_LV) + search.user.lv;
		this.TextLastLoginAt.text = search.user.lastLoginAt.ToString();
		this.TextCharaHp.text = string.Empty;
		this.TextCharaAttack.text = search.chara.weapon.atk.ToString();
		// Defence is body plus head defence, so 12 and 8 give 20; the HP text is left empty.
		this.TextCharaDefence.text = (search.chara.body.def + search.chara.head.def).ToString();
		this.TextComment.text = search.user.appeal;
		
		// Generate takes body, head and weapon in that order, which differs from this method's
		// parameter order.
		this.CharacterGenerator.Generate (body, head, weapon, true);
		this.CharacterGenerator.SkeletonClone.layer = LayerMask.NameToLayer("GUI");
		this.CharacterGenerator.SetMotion (WeaponParameter.TYPE.BLADE);
		this.CharacterGenerator.gameObject.SetLayer (LayerMaskDef.GUI);
		
		this.CharaLocator.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		
		StartCoroutine(this.ShowObject());
	}

	public void SetData(FriendSearchModel search, AssetBundle headAsset, AssetBundle bodyAsset, AssetBundle weaponAsset)
	{
		this.SetData(search ,headAsset.mainAsset, bodyAsset.mainAsset, weaponAsset.mainAsset);
	}

	IEnumerator ShowObject()
	{
		yield return new WaitForFixedUpdate();
		this.CharacterGenerator.gameObject.SetActive(true);
	}

	public virtual void SetCallBackClass(GameObject go)
	{
		// Routes the follow button's callback to the given object.
		this.FollowButton.CallBackClass = go ;
	}
}
