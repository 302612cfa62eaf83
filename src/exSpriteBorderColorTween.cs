/*
 * Binds ColorTweenBase to an exSpriteBorder. The default color is the border's current color, and
 * each update writes the new color and then calls Commit.
 */
using UnityEngine;

/// <summary>
/// A color tween for an exSpriteBorder.
/// </summary>
public class exSpriteBorderColorTween : ColorTweenBase
{
    [SerializeField]
    private exSpriteBorder border;

    protected override GameObject targetObject
    {
        get { return border.gameObject; }
    }

    protected override Color GetDefaultColor()
    {
        return border.color;
    }

    protected override void OnColorUpdated(Color color)
    {
        border.color = color;
        border.Commit();
    }
}
