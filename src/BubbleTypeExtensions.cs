/*
 * IsBumper is true for BUMPER, BOMB and POISON and false for every other value; Bubble uses it to
 * choose collision handling and self-expiry.
 */
using UnityEngine;

public static class BubbleTypeExtensions {

    public static bool IsBumper(this BUBBLE_TYPE bubbleType)
    {
        switch (bubbleType)
        {
            case BUBBLE_TYPE.BUMPER:
            case BUBBLE_TYPE.BOMB:
            case BUBBLE_TYPE.POISON:
                return true;
            default:
                return false;
        }
    }
}
