/*
 * Shows a current and maximum friend count, with one icon and one text colour chosen by the mode.
 * In FOLLOWING or FOLLOWER mode, exactly one icon is active. In MUTUAL mode, neither icon is
 * shown. Any other mode hides the whole object.
 */
using UnityEngine;

public class FriendCounterWindow : MonoBehaviour
{
    public enum MODE
    {
        DONT_SHOW = 0,
        FOLLOWING = 1,
        FOLLOWER = 2,
        MUTUAL = 3
    }

    [SerializeField] private exSprite iconFollower;
    [SerializeField] private exSprite iconFollowing;
    [SerializeField] private TextMesh textFriendCount;
    [SerializeField] private TextMesh textFriendCountMax;
    [SerializeField] private TextMesh textFriendSlash;

    [SerializeField] private Color colorFollowerCount = Color.blue;
    [SerializeField] private Color colorFollowingCount = Color.red;
    [SerializeField] private Color colorMutualCount = Color.white;


    public void SetFriendCount(int current, int max, MODE mode)
    {
        // Both numbers are written before the mode is checked, so the texts are updated even when
        // the object ends up hidden.
        textFriendCount.text = current.ToString();
        textFriendCountMax.text = max.ToString();

        Color color;
        switch (mode)
        {
            case MODE.FOLLOWING:
                iconFollower.gameObject.SetActive(false);
                iconFollowing.gameObject.SetActive(true);
                color = colorFollowingCount;
                break;
            case MODE.FOLLOWER:
                iconFollower.gameObject.SetActive(true);
                iconFollowing.gameObject.SetActive(false);
                color = colorFollowerCount;
                break;
            case MODE.MUTUAL:
                iconFollower.gameObject.SetActive(false);
                iconFollowing.gameObject.SetActive(false);
                color = colorMutualCount;
                break;
            // DONT_SHOW and any unlisted value land here. The method returns early, so the colours
            // keep their previous values.
            default:
                gameObject.SetActive(false);
                return;
        }

        // Reactivates the object, which an earlier DONT_SHOW call may have hidden.
        gameObject.SetActive(true);
        textFriendCount.color = color;
        textFriendCountMax.color = color;
        textFriendSlash.color = color;
    }
}
