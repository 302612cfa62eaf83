/*
 * Binds ColorTweenBase to an exSprite. The default color is the sprite's current color, and each
 * update writes the new color and then calls Commit.
 */
using UnityEngine;

/// <summary>
/// A color tween for an exSprite.
/// </summary>
public class exSpriteColorTween : ColorTweenBase
{
    [SerializeField]
    private exSprite sprite;

    protected override GameObject targetObject
    {
        get { return sprite.gameObject; }
    }

    protected override Color GetDefaultColor()
    {
        return sprite.color;
    }

    protected override void OnColorUpdated(Color color)
    {
        sprite.color = color;
        sprite.Commit();
    }
}
