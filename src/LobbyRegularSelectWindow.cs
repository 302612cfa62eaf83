/*
 * A window for one participant's character choice. It holds a group of LobbyCharacterSelectButton
 * slots, count icons, a player name and a ready label, each moved by toggle tweens named "Show"
 * and "Initial". The button and icon arrays are built from their locators on first access and then
 * cached. Init wires each button so that a press reports this window and that button's index.
 * SetSelection sends each slot its status and lights as many count icons as there are MAIN or SUB
 * entries. Show, Hide and SetReady either tween or jump straight to the end pose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LobbyRegularSelectWindow : MonoBehaviour {
    [SerializeField] TextMesh textPlayerName;
    [SerializeField] PrefabLocator[] _characterSelectButtonLocators;
    LobbyCharacterSelectButton[] __characterSelectButtons;
    LobbyCharacterSelectButton[] characterSelectButtons {
        get {
            // The array is built once and cached, so later changes to the locator array are not
            // picked up.
            if (__characterSelectButtons == null) {
                __characterSelectButtons = Array.ConvertAll(_characterSelectButtonLocators, e => e.GetInstance<LobbyCharacterSelectButton>());
            }
            return __characterSelectButtons;
        }
    }

    [SerializeField] PrefabLocator[] _lobbySelectCountIconLocators;
    LobbySelectCountIcon[] __lobbySelectCountIcons;
    LobbySelectCountIcon[] lobbySelectCountIcons {
        get {
            if (__lobbySelectCountIcons == null) {
                __lobbySelectCountIcons = Array.ConvertAll(_lobbySelectCountIconLocators, e => e.GetInstance<LobbySelectCountIcon>());
            }
            return __lobbySelectCountIcons;
        }
    }

    [SerializeField] GameObject readyTextLocator;

    [SerializeField] ToggleTransformTweener characterSelectTween;
    [SerializeField] ToggleTransformTweener playerNameTween;
    [SerializeField] ToggleTransformTweener readyTextTween;

    bool isPlayer;

    #region Public Functions

    public void Init(System.Action<LobbyRegularSelectWindow, int> onCharacterPressed) {
        characterSelectTween.Init();
        playerNameTween.Init();
        readyTextTween.Init();

        foreach (var button in characterSelectButtons) {
            button.Init((btn) => {
                if (onCharacterPressed != null) {
                    // The index is found by reference at press time. For example, pressing the
                    // third button reports index 2.
                    var index = Array.FindIndex(characterSelectButtons, b => b == btn);
                    onCharacterPressed(this, index);
                }
            });
        }

        readyTextLocator.SetActive(false);
    }

    public void SetPlayerInfo(QuestFriendModel friendModel) {
        // A null friend model shows an empty name.
        textPlayerName.text = (friendModel != null ? friendModel.name : string.Empty);
    }

    public void SetCharaModels(List<CharaModel> charaModels, UIPlayer[] uiPlayers) {
        // The loop length comes from the buttons, so charaModels and uiPlayers must each hold at
        // least that many entries, or indexing throws.
        for (int i = 0; i < characterSelectButtons.Length; i++) {
            var chara      = charaModels[i];
            var charaButton = characterSelectButtons[i];
            charaButton.SetCharaModel(chara, uiPlayers[i]);
        }
    }

    public void EnableLoadingIndicator(int index, bool enable) {
        characterSelectButtons[index].EnableLoadingIndicator(enable);
    }

    public void SetIsPlayer(bool isPlayer) {
        foreach (var button in characterSelectButtons) {
            button.SetIsPlayer(isPlayer);
        }

        foreach (var icon in lobbySelectCountIcons) {
            icon.Init(isPlayer);
        }
    }

    public void SetSelection(List<LOBBY_CHARACTER_SELECT_STATUS> selectionStatusList) {
        for (int i = 0; i < characterSelectButtons.Length; i++) {
            var charaButton      = characterSelectButtons[i];
            var selectionStatus = selectionStatusList[i];
            charaButton.SetSelected(selectionStatus);
        }

        // For example, statuses [MAIN, NON_SELECT, SUB] give a count of 2, so icons 0 and 1 show
        // as selected and the rest as unselected.
        var notNone = selectionStatusList.FindAll(e => e == LOBBY_CHARACTER_SELECT_STATUS.MAIN || e == LOBBY_CHARACTER_SELECT_STATUS.SUB).Count;
        for (int i = 0; i < lobbySelectCountIcons.Length; i++) {
            var icon = lobbySelectCountIcons[i];
            icon.SetSelected(i < notNone);
        }
    }

    public void SetReady(bool ready, bool withAnimation) {
        // The label is activated before the tween so it stays visible while showing. When hiding,
        // it is deactivated only after the tween's callback fires or after the immediate Set.
        if (ready) {
            readyTextLocator.SetActive(true);
        }

        var tweenName = ready ? "Show" : "Initial";

        if (withAnimation) {
            readyTextTween.PlayTween(tweenName, (obj) => {
                if (!ready) {
                    readyTextLocator.SetActive(false);
                }
            });
        } else {
            readyTextTween.Set(tweenName);

            if (!ready) {
                readyTextLocator.SetActive(false);
            }
        }
    }

    public void Show(bool withAnimation) {
        PlayWindowTween("Show", withAnimation);
    }

    public void Hide(bool withAnimation) {
        PlayWindowTween("Initial", withAnimation);
    }

    void PlayWindowTween(string tweenName, bool withAnimation) {
        if (withAnimation) {
            characterSelectTween.PlayTween(tweenName);
            playerNameTween.PlayTween(tweenName);
        } else {
            characterSelectTween.Set(tweenName);
            playerNameTween.Set(tweenName);
        }
    }

    public UIPlayer GetUIPlayerIndexAt(int index) {
        // Only indexes at or past the end return null.
        if (characterSelectButtons.Length <= index) {
            return null;
        }

        return characterSelectButtons[index].GetUIPlayer();
    }

    #endregion

    #region Private Functions

    void RequestAllAssetBundles(List<CharaModel> charaModels, Action onCompleted) {
        // A null or empty list calls onCompleted at once without any loading.
        if (charaModels == null || charaModels.Count <= 0) {
            onCompleted();
            return;
        }

        var loadCommands = new List<LoadCommand>();
        foreach (var charaModel in charaModels) {
            // The load commands from every model are gathered into one request, and onCompleted
            // runs when ResourceManager reports the request finished.
            loadCommands.AddRange(charaModel.GetLoadCommandList());
        }

        Singleton<ResourceManager>.I.Load(loadCommands, (holders) => {
            onCompleted();
        }, null, null);
    }

    #endregion
}
