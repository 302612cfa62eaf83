/*
 * One character slot in the lobby selection. It holds a UIPlayer model placed under a locator, the
 * character's ATK, HP and DEF including passive skills, main and sub selection markers, and a
 * loading indicator. Pressing the slot invokes the callback given to Init, passing this button.
 * SetIsPlayer switches between the player and friend backgrounds and enables pressing only for the
 * player.
 */
using UnityEngine;

public class LobbyCharacterSelectButton : MonoBehaviour {
    [SerializeField] EX2D_Button selectButton;

    [SerializeField] exSpriteBorder selectedMarker;
    [SerializeField] exSprite selectionNumberOne;
    [SerializeField] exSprite selectionNumberTwo;

    [SerializeField] exSpriteBorder windowBgPlayer;
    [SerializeField] exSpriteBorder windowBgFriend;

    [SerializeField] PrefabLocator _uiPlayerLocator;
    [SerializeField] PrefabLocator _atkIconTextLocator;
    [SerializeField] PrefabLocator _hpIconTextLocator;
    [SerializeField] PrefabLocator _defIconTextLocator;
    [SerializeField] GameObject loadingIndicator;

    Transform uiPlayerLocator {
        get {
            return _uiPlayerLocator.transform;
        }
    }

    /// <summary>
    /// Each of these status properties fetches its instance from its locator on every access.
    /// </summary>
    EquipmentStatusIconText atkIconText {
        get {
            return _atkIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }

    EquipmentStatusIconText hpIconText {
        get {
            return _hpIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }

    EquipmentStatusIconText defIconText {
        get {
            return _defIconTextLocator.GetInstance<EquipmentStatusIconText>();
        }
    }

    UIPlayer uiPlayer;

    #region Public functions

    public void Init(System.Action<LobbyCharacterSelectButton> onPressed) {
        SetSelected(LOBBY_CHARACTER_SELECT_STATUS.NON_SELECT);

        // Earlier delegates are cleared before the new one is added, so calling Init again
        // replaces the handler instead of adding another.
        selectButton.RemovelAllDelegate();
        selectButton.SetOnPressedDelegate((btn) => {
            if (onPressed != null) {
                onPressed(this);
            }
        });
    }

    public void SetIsPlayer(bool isPlayer) {
        windowBgPlayer.gameObject.SetActive(isPlayer);
        windowBgFriend.gameObject.SetActive(!isPlayer);

        // This enables the EX2D_Button on this same object only for the player, so friend slots do
        // not take presses.
        GetComponent<EX2D_Button>().ButtonEnable = isPlayer;
    }

    public void SetCharaModel(CharaModel charaModel, UIPlayer uiPlayer) {
        this.uiPlayer = uiPlayer;
        // The model is reparented first and then its local transform is reset. This order places
        // it exactly at the locator's origin with unit scale, because local values apply relative
        // to the new parent.
        this.uiPlayer.CacheTrans.parent = uiPlayerLocator.transform;
        this.uiPlayer.CacheTrans.localPosition = Vector3.zero;
        this.uiPlayer.CacheTrans.localRotation = Quaternion.identity;
        this.uiPlayer.CacheTrans.localScale = Vector3.one;

        atkIconText.SetIconIndex(StatusIconIndex.ATK);
        atkIconText.SetText(charaModel.GetAtkIncludingPassiveSkill().ToString());

        hpIconText.SetIconIndex(StatusIconIndex.HP);
        hpIconText.SetText(charaModel.GetHpIncludingPassiveSkill().ToString());

        defIconText.SetIconIndex(StatusIconIndex.DEF);
        defIconText.SetText(charaModel.GetDefIncludingPassiveSkill().ToString());
    }

    public void EnableLoadingIndicator(bool enable) {
        loadingIndicator.SetActive(enable);
    }

    public void SetSelected(LOBBY_CHARACTER_SELECT_STATUS selectionStatus) {
        // MAIN shows the marker and the number one, SUB shows the marker and the number two, and
        // any other status hides all three.
        var isMain = selectionStatus == LOBBY_CHARACTER_SELECT_STATUS.MAIN;
        var isSub = selectionStatus == LOBBY_CHARACTER_SELECT_STATUS.SUB;

        selectedMarker.gameObject.SetActive(isMain || isSub);
        selectionNumberOne.gameObject.SetActive(isMain);
        selectionNumberTwo.gameObject.SetActive(isSub);
    }

    /// <summary>
    /// Returns null until SetCharaModel has been called.
    /// </summary>
    public UIPlayer GetUIPlayer() {
        return uiPlayer;
    }

    #endregion
}
