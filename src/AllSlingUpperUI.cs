/*
 * Drives the upper timer panel. SetRemainingTime writes a seconds"milliseconds countdown and sets
 * the bar to a normalized length. Show resets the child faders to fully visible, and Hide fades
 * emission up, then fades colour out, then deactivates the object. Update rescales the panel and
 * re-anchors the gem each frame, depending on whether the GUI camera is portrait or landscape.
 */
using System;
using System.Linq;
using UnityEngine;

public class AllSlingUpperUI : MonoBehaviour
{
  public AllSlingTimeBar TimeBar;
  public TextMesh Text;
  public GameObject HandshakeGem;

  private Camera _guiCamera;

  public void SetRemainingTime(TimeSpan time, TimeSpan maxTime)
  {
    // Negative time is clamped, so the text never shows a minus sign.
    if (time < TimeSpan.Zero)
    {
      time = TimeSpan.Zero;
    }

    var seconds = Mathf.FloorToInt((float)time.TotalSeconds);
    // The fractional part of the seconds is multiplied by 1000: 3.4567 s gives seconds 3 and
    // milliseconds 456, shown as 03"456.
    var milliseconds = Mathf.FloorToInt(((float)time.TotalSeconds - Mathf.Floor((float)time.TotalSeconds)) * 1000f);

    Text.text = string.Format("{0:D2}\"{1:D3}", seconds, milliseconds);

    // Not clamped: time equal to maxTime gives 1, zero time gives 0, and time above maxTime gives
    // a length over 1.
    var normalizedTime = (float)(time.TotalSeconds / maxTime.TotalSeconds);
    TimeBar.NormalizedLength = normalizedTime;
  }

  public void Show()
  {
    var gos = gameObject.GetComponentsInChildren<Transform>().GameObjects().ToArray();

    foreach (var efader in gos.Components<GUIEmissionFader>())
    {
      efader.Emission = 0f;
    }

    foreach (var cfader in gos.Components<GUIColorFader>())
    {
      cfader.Color = Color.white;
    }
  }

  public void Hide()
  {
    // An inactive object is skipped, since the faders ignore Fade while inactive.
    if (gameObject.activeInHierarchy == false)
      return;

    var gos = gameObject.GetComponentsInChildren<Transform>().GameObjects().ToArray();

    foreach (var efader in gos.Components<GUIEmissionFader>())
    {
      efader.Fade(0f, 1f, 0.2f, 0f, iTween.EaseType.linear);
    }

    // The colour fade starts after the 0.2 s emission fade, and the object deactivates another 0.2
    // s later, about 0.4 s after Hide.
    this.InvokeAfterSeconds(0.2f, () =>
    {
      foreach (var cfader in gos.Components<GUIColorFader>())
      {
        // なんとなく特例にしちゃってごめんなさい;
        if (cfader.name == "HandshakeGem")
        {
          cfader.Fade(Color.white, new Color(1f, 1f, 1f, 0f), 0.2f, iTween.EaseType.linear);
        }
        else
        {
          cfader.Fade(Color.white, new Color(1f, 1f, 1f, 0f), 0.1f, iTween.EaseType.linear);
        }

      }

      this.InvokeAfterSeconds(0.2f, () =>
      {
        gameObject.SetActive(false);
      });
    });
  }

  void Awake()
  {
    _guiCamera = UnityUtils.FindGameObject("GUI", true).camera;
  }

  void Update()
  {
    // An aspect of at most 1 means the screen is no wider than it is tall.
    if (_guiCamera.aspect <= 1f)
    {
      this.transform.localScale = Vector3.one * 0.7f;
      this.HandshakeGem.GetComponent<GUIAnchor>().Side = AnchorSide.Top;
      this.HandshakeGem.GetComponent<GUIAnchor>().PixelOffset = new Vector3(-100f, 100f, 0f);
    }
    else
    {
      this.transform.localScale = Vector3.one * 0.5f;
      this.HandshakeGem.GetComponent<GUIAnchor>().Side = AnchorSide.TopLeft;
      this.HandshakeGem.GetComponent<GUIAnchor>().PixelOffset = new Vector3(40f, 80f, 0f);
    }
  }
}
