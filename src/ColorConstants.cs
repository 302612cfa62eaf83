/*
 * Shared static colours for the player, a co-op friend and enemies.
 */
using UnityEngine;

public class ColorConstants : MonoBehaviour {

    public static Color PLAYER_COLOR = new Color(0.12f, 0.94f, 0.99f);

    public static Color COOP_FRIEND_COLOR = Color.yellow;

    public static Color ENEMY_COLOR = new Color(1f, 0.09f, 0.14f);
}
