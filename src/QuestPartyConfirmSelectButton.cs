/*
 * Marks a party candidate button as first or second pick by showing one of two number sprites, and
 * can destroy the attached player model.
 */
using UnityEngine;

public class QuestPartyConfirmSelectButton : MonoBehaviour
{
    public int charaId = -1; //キャラクターにつけられた固有ID
	public UIPlayer playerModel;
	
	[SerializeField]
	exSprite selectionNumberOne;
	[SerializeField]
	exSprite selectionNumberTwo;

	public enum STATUS
	{
		NONE,
		ONE,
		TWO,
	}

	/// <summary>
	/// NONE hides both sprites, and any status shows at most one of them.
	/// </summary>
	public void SetSelected (STATUS status)
	{
		this.selectionNumberOne.gameObject.SetActive(status == STATUS.ONE);
		this.selectionNumberTwo.gameObject.SetActive(status == STATUS.TWO);
	}

	public void ClearUIPlayer()
	{
		if(this.playerModel != null) {
			Destroy(this.playerModel.gameObject);
		}
	}
}
