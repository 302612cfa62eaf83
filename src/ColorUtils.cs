/*
 * Converts a Color to an RGBA float array and back; three elements get alpha 1, four keep their
 * alpha, and any other length throws InvalidOperationException.
 */
using UnityEngine;
using System;

public static class ColorUtils
{
    public static float[] ToArray(this Color color)
    {
        return new float[] { color.r, color.g, color.b, color.a };
    }

    public static Color CreateFromArray(float[] array)
    {
        if (array.Length == 3)
        {
            return new Color(array[0], array[1], array[2], 1);
        }
        else if (array.Length == 4)
        {
            return new Color(array[0], array[1], array[2], array[3]);
        }
        throw new InvalidOperationException();
    }
}
