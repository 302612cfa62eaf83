/*
 * Sets or tweens a colour on this renderer's own material instance. Fade runs a tween named fade
 * that calls the Color setter on each update, and disabling the object stops it.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIColorFader : MonoBehaviour
{
  private Material _material;

  public Color Color
  {
    set
    {
      if (!_material)
      {
        return;
      }

      _material.color = value;
    }
  }

  public void Fade(Color from, Color to, float time, iTween.EaseType easeType = iTween.EaseType.linear)
  {
    // Fade does nothing while the object is inactive in the hierarchy.
    if (gameObject.activeInHierarchy == false)
      return;

    iTween.ValueTo(gameObject, new Hashtable
    {
      { "name", "fade" },
      { "from", from },
      { "to", to },
      { "time", time },
      { "onupdate", (Action<Color>)(c => Color = c) },
    });
  }

  void Awake()
  {
    _material = renderer.material;
  }

  void OnDisable()
  {
    iTween.StopByName(gameObject, "fade");
  }
}
