/*
 * A count slot icon. It shows a "none" sprite when unselected, and a player or friend sprite when
 * selected, chosen by the flag stored in Init. Before Init runs, isPlayer is false, so a selected
 * icon shows the friend sprite.
 */
using UnityEngine;

public class LobbySelectCountIcon : MonoBehaviour {
    [SerializeField] exSprite iconNone;
    [SerializeField] exSprite iconPlayer;
    [SerializeField] exSprite iconFriend;

    bool isPlayer;

    #region Public Functions

    public void Init(bool isPlayer) {
        this.isPlayer = isPlayer;
        SetSelected(false);
    }

    public void SetSelected(bool selected) {
        if (selected) {
            iconNone.gameObject.SetActive(false);
            iconPlayer.gameObject.SetActive(isPlayer);
            iconFriend.gameObject.SetActive(!isPlayer);
        } else {
            iconNone.gameObject.SetActive(true);
            iconPlayer.gameObject.SetActive(false);
            iconFriend.gameObject.SetActive(false);
        }
    }

    #endregion
}
