/*
 * Shows one required material with its owned and needed counts. A colour tween tints the owned
 * count, and the icon is grayed when the owned count falls short. Init resets the slot to a plain
 * state, SetItemInfo fills it, and SetNoItem shows an empty slot and hides both counts.
 */
using UnityEngine;

public class ListItemShinkaItem : MonoBehaviour {
    [SerializeField] PrefabLocator _listItemEquipmentLocator;
    [SerializeField] TextMesh textCountOwn;
    [SerializeField] TextMesh textCountNecessary;

    [SerializeField] TextMeshColorTween textCountOwnColorTween;
    [SerializeField] Color colorCountPlain = Color.white;
    [SerializeField] Color colorCountShort = Color.red;
    [SerializeField] Color colorCountEnough = Color.blue;

    [SerializeField] GameObject countOwnPart;
    [SerializeField] GameObject countNecessaryPart;

    #region Public functions

    public void Init() {
        listItemEquipment.Reset();
        listItemEquipment.SetNoText();
        listItemEquipment.SetCountText(string.Empty);
        listItemEquipment.ButtonEnable(false);

        // Setting fromColor here makes the later Play calls in SetItemInfo tween from the plain
        // colour.
        textCountOwnColorTween.fromColor = colorCountPlain;
        textCountOwnColorTween.Stop();
    }

    public void SetItemInfo(ItemModel itemModel, int own, int necessary) {
        listItemEquipment.SetItemData(itemModel);

        listItemEquipment.Reset();
        countOwnPart.SetActive(true);
        countNecessaryPart.SetActive(true);
        textCountOwn.text = own.ToString();
        textCountNecessary.text = necessary.ToString();

        // With 3 owned and 3 needed, the count tweens to the enough colour and the icon stays in
        // colour. With 2 owned, it tweens to the short colour and the icon turns gray.
        if (own >= necessary) {
            textCountOwnColorTween.toColor = colorCountEnough;
            textCountOwnColorTween.Play();
            listItemEquipment.SetGrayScale(false);
        } else {
            textCountOwnColorTween.toColor = colorCountShort;
            textCountOwnColorTween.Play();
            listItemEquipment.SetGrayScale(true);
        }
    }

    public void SetNoItem() {
        listItemEquipment.SetEmptyEquipment();
        countOwnPart.SetActive(false);
        countNecessaryPart.SetActive(false);
    }

    #endregion

    #region Private properties

    /// <summary>
    /// The instance is fetched through the locator on every access; it is never cached in a field.
    /// </summary>
    ListItemEquipment listItemEquipment {
        get {
            return _listItemEquipmentLocator.GetInstance<ListItemEquipment>();
        }
    }

    #endregion
}
