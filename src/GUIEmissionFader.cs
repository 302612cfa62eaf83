/*
 * Tweens a float into the material's _Emission colour, set as white scaled by the value, in the
 * same way GUIColorFader tweens a colour.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIEmissionFader : MonoBehaviour
{
  private Material _material;

  public float Emission
  {
    set
    {
      if (!_material)
      {
        return;
      }

      // A value of 0 gives black emission, 1 gives full white, and 0.5 gives mid grey.
      _material.SetColor("_Emission", Color.white * value);
    }
  }

  public void Fade(float from, float to, float time, float delay = 0f, iTween.EaseType easeType = iTween.EaseType.linear)
  {
    if (gameObject.activeInHierarchy == false)
      return;

    // The delay postpones the start, and the tween's name lets OnDisable stop it by name.
    iTween.ValueTo(gameObject, new Hashtable
    {
      { "name", "fade" },
      { "from", from },
      { "to", to },
      { "time", time },
      { "delay", delay },
      { "onupdate", (Action<float>)(t => Emission = t) },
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
