/*
 * Each frame and on enable, places the object at a side or corner of the GUI camera's viewport,
 * keeping its own z. RelativeOffset is in viewport units, while PixelOffset is added after the
 * conversion, so it is in world units.
 */
using UnityEngine;

public class GUIAnchor : MonoBehaviour
{
  public AnchorSide Side = AnchorSide.Center;
  public Vector3 RelativeOffset;
  public Vector3 PixelOffset;

  private Camera _guiCamera;

  public void Reposition()
  {
    var anchor = new Vector3(0.5f, 0.5f, 0f);
    var reflect = Vector3.one;

    // Four separate switches set x and y independently; Center and any side not listed keep 0.5.
    switch (Side)
    {
      case AnchorSide.Left:
      case AnchorSide.TopLeft:
      case AnchorSide.BottomLeft:
        anchor.x = 0f;
        break;
    }

    switch (Side)
    {
      case AnchorSide.Right:
      case AnchorSide.TopRight:
      case AnchorSide.BottomRight:
        anchor.x = 1f;
        // Reflecting flips the offsets on right and top sides, so positive values point inward
        // from that edge.
        reflect.x = -1f;
        break;
    }

    switch (Side)
    {
      case AnchorSide.Top:
      case AnchorSide.TopLeft:
      case AnchorSide.TopRight:
        anchor.y = 1f;
        reflect.y = -1f;
        break;
    }

    switch (Side)
    {
      case AnchorSide.Bottom:
      case AnchorSide.BottomLeft:
      case AnchorSide.BottomRight:
        anchor.y = 0f;
        break;
    }

    var relativeOffset = RelativeOffset;
    relativeOffset = Vector3.Scale(relativeOffset, reflect);

    var pixelOffet = PixelOffset;
    pixelOffet = Vector3.Scale(pixelOffet, reflect);

    // TopRight with RelativeOffset (0.1, 0.1) gives anchor (1, 1) plus (-0.1, -0.1), the viewport
    // point (0.9, 0.9).
    var position = _guiCamera.ViewportToWorldPoint(anchor + relativeOffset) + pixelOffet;
    transform.position = new Vector3(position.x, position.y, transform.position.z);
  }

  void Awake()
  {
    _guiCamera = GameObject.Find("GUI").camera;
  }

  void Update()
  {
    Reposition();
  }

  void OnEnable()
  {
    Reposition();
  }
}
