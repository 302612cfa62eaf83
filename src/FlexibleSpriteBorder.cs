/*
 * Each frame, stretches the sprite border to span the horizontal world distance between the two
 * anchors times RelativeWidth. The result is divided by the lossy x scale to turn it into a local
 * width.
 */
using UnityEngine;

public class FlexibleSpriteBorder : MonoBehaviour
{
  public GUIAnchor leftAnchor;
  public GUIAnchor rightAnchor;
  public float RelativeWidth = 1f;

  private exSpriteBorder _border;

  public void Resize()
  {
    _border.width = (rightAnchor.transform.position.x - leftAnchor.transform.position.x) * RelativeWidth / transform.lossyScale.x;
    _border.Commit();
  }

  void Awake()
  {
    _border = GetComponent<exSpriteBorder>();
  }

  void Update()
  {
    Resize();
  }
}
