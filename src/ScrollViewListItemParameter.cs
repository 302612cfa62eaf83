/*
 * Stores a private Vector2 size for a list item, set in the Inspector.
 */
using UnityEngine;

public class ScrollViewListItemParameter : MonoBehaviour {
    [SerializeField] private Vector2 size;
}
