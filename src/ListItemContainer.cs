/*
 * A base row whose width and height only derived classes can set.
 */
using UnityEngine;

public class ListItemContainer : MonoBehaviour
{
    public int width
    {
        get;
        protected set;
    }

    public int height
    {
        get;
        protected set;
    }
}
