/*
 * Resizes the border sprite on every orientation change so it follows the background border.
 */
using UnityEngine;

public class InGameResultBorder_Scaler : OrientationHandler {
    [SerializeField]
    exSpriteBorder bgBorder;

    [SerializeField]
    exSprite border;

    protected override void Initialize() {
        base.Initialize();
    }

    protected override void OnChangedOrientation(OrientationManager.Orientation o) {
        // Subtracts 6 from the background's width and divides by the border's world x scale: a
        // background width of 106 with a scale of 2 gives 50.
        border.width = (bgBorder.width - 6) / border.transform.lossyScale.x;
        border.Commit();
    }
}
