/*
 * Configures a scroll view found in the instantiated prefab from this component's portrait and
 * landscape settings. This runs after instantiation, and also in edit mode whenever gizmos are
 * drawn. It pushes normalized sizes, raw sizes and line counts into whichever orientation handler
 * components the scroll view carries. It then sets the scroll view's size for the current
 * orientation.
 */
using UnityEngine;

public class ScrollViewPrefabLocator : PrefabLocator {
    [SerializeField] private Vector2 portraitSize;
    [SerializeField] private Vector2 landscapeSize;
    [SerializeField] private int portraitLines = 4;
    [SerializeField] private int landscapeLines = 6;

    protected override void OnInstanceCreated() {
        SetSize();
    }

    private void SetSize() {
        EX2D_ScrollView scrollView = this.GetInstance<EX2D_ScrollView>();
        if (scrollView == null) {
            // If GetInstance finds nothing, the first scroll view among the instance's children is
            // used, including inactive children.
            EX2D_ScrollView[] scrollViews = instance.GetComponentsInChildren<EX2D_ScrollView>(true);
            if (scrollViews.Length > 0) {
                scrollView = scrollViews[0];
            }
        }

        ScrollViewOrientationHandler ortHandler = scrollView.GetComponent<ScrollViewOrientationHandler>();
        if (ortHandler != null) {
            // Example: a landscape size of 400 × 225 is stored as (0.5, 0.5). Each handler is only
            // filled if that component is present.
            ortHandler.PortraitSize = this.CalculateNormalizedSize(OrientationManager.Orientation.PORTRAIT);
            ortHandler.LandscapeSize = this.CalculateNormalizedSize(OrientationManager.Orientation.LANDSCAPE);
        }

        ScrollViewSizeOrientationHandler sizeHandler = scrollView.GetComponent<ScrollViewSizeOrientationHandler>();
        if (sizeHandler != null) {
            sizeHandler.portraitSize = this.portraitSize;
            sizeHandler.landscapeSize = this.landscapeSize;
        }

        ScrollViewLinesOrientationHandler linesHandler = scrollView.GetComponent<ScrollViewLinesOrientationHandler>();
        if (linesHandler != null) {
            linesHandler.portraitLines = this.portraitLines;
            linesHandler.landscapeLines = this.landscapeLines;
        }

        // Modes other than these two leave ScrollViewSize unchanged.
        switch (Singleton<OrientationManager>.I.CurrentMode) {
        case OrientationManager.Orientation.LANDSCAPE:
            scrollView.ScrollViewSize = this.landscapeSize;
            break;

        case OrientationManager.Orientation.PORTRAIT:
            scrollView.ScrollViewSize = this.portraitSize;
            break;
        }
    }

    /// <summary>
    /// Divides each axis by a fixed reference: 800 × 450 for landscape and 450 × 800 for portrait.
    /// For example, a portrait size of 225 × 400 gives (0.5, 0.5). Any other orientation returns
    /// zero.
    /// </summary>
    private Vector2 CalculateNormalizedSize(OrientationManager.Orientation orientation) {
        Vector2 normalizedSize = Vector2.zero;
        switch (orientation) {
        case OrientationManager.Orientation.LANDSCAPE:
            normalizedSize.x = this.landscapeSize.x / 800f;
            normalizedSize.y = this.landscapeSize.y / 450f;
            break;

        case OrientationManager.Orientation.PORTRAIT:
            normalizedSize.x = this.portraitSize.x / 450f;
            normalizedSize.y = this.portraitSize.y / 800f;
            break;
        }

        return normalizedSize;
    }

    /// <summary>
    /// Applies the sizes in edit mode only, so the layout can be previewed while the sizes are
    /// changed. At runtime this step is done once, in OnInstanceCreated.
    /// </summary>
    protected override void OnDrawGizmosImpl() {
        if (Application.isPlaying) {
            return;
        }

        this.SetSize();
    }
}
