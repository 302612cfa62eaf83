/*
 * Binds ColorTweenBase to an exSpriteFont. The default comes from topColor only, and each update
 * sets both top and bottom colors, which flattens any gradient, before calling Commit.
 */
using UnityEngine;

public class exSpriteFontColorTween : ColorTweenBase {

    [SerializeField]
    private exSpriteFont spriteFont;

    protected override GameObject targetObject
    {
        get { return spriteFont.gameObject; }
    }

	protected override Color GetDefaultColor()
	{
        return spriteFont.topColor;
	}

	protected override void OnColorUpdated(Color color)
	{
        spriteFont.topColor = color;
        spriteFont.botColor = color;
        spriteFont.Commit();
	}
}
