/*
 * Binds ColorTweenBase to a TextMesh: the tween targets the mesh's GameObject, starts from its
 * current color and writes each updated color back.
 */
using UnityEngine;

public class TextMeshColorTween : ColorTweenBase
{
    [SerializeField]
    private TextMesh textMesh;

    protected override GameObject targetObject
    {
        get { return textMesh.gameObject; }
    }

    protected override Color GetDefaultColor()
    {
        return textMesh.color;
    }

    protected override void OnColorUpdated(Color color)
    {
        textMesh.color = color;
    }
}
