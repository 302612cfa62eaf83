/*
 * Logs the character as JSON, then parents the model under Locator at local offset (0, -50, -80).
 * It fills the weapon, head and body rows from the character's equipment converted to equipment
 * models, passing null as each row's first argument.
 */
using UnityEngine;

public class ListItemCharacterEquipment : MonoBehaviour
{
    public GameObject Locator;

    public ListItemEquipment ItemWeapon;
    public ListItemEquipment ItemHead;
    public ListItemEquipment ItemBody;

	/// <summary>
	/// キャラクター情報のセット
	/// </summary>
	/// <param name="characterModelTransform">キャラ本体モデル</param>
	/// <param name="charaData">キャラのデータ</param>
	public void SetCharacterData(Transform characterModelTransform, CharaModel charaData)
    {

		Debug.Log(JSONSerializer.Serialize<CharaModel>(charaData));
        characterModelTransform.parent = Locator.transform;
        characterModelTransform.localPosition = new Vector3(0, -50, -80);

		ItemWeapon.SetEquipmentData(null, charaData.weapon.ToEquipmentModel());
		ItemHead.SetEquipmentData(null, charaData.head.ToEquipmentModel());
		ItemBody.SetEquipmentData(null, charaData.body.ToEquipmentModel());
    }
}
