/*
 * At Start, shows the game string for GameStringKey on this object's sprite font.
 */
using UnityEngine;

public class EX2D_GameString : MonoBehaviour
{
    public string GameStringKey;

    // Use this for initialization
    void Start ()
    {
        GetComponent<exSpriteFont>().text = GameString.GetString(GameStringKey);
    }
}
