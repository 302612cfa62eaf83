/*
 * Each frame, picks portrait or landscape from the battle camera's aspect and activates just the
 * matching object. It does nothing while the orientation is unchanged.
 */
using UnityEngine;

public class OrientationSwitch : MonoBehaviour
{
  public enum Orientation
  {
    Portrait,
    Landscape,
  }

  public GameObject Portrait;
  public GameObject Landscape;

  /// <summary>
  /// Nullable, so the first call always applies, even when it matches the scene's initial state.
  /// </summary>
  private Orientation? _orientation;

  public GameObject Current
  {
    get
    {
      // Returns whichever object is active, preferring Portrait, or null when neither is.
      if (Portrait.activeSelf)
      {
        return Portrait;
      }
      else if (Landscape.activeSelf)
      {
        return Landscape;
      }

      return null;
    }
  }

  public void ChangeOrientation(Orientation orientation)
  {
    if (_orientation == orientation)
    {
      return;
    }

    _orientation = orientation;

    switch (_orientation)
    {
      case Orientation.Portrait:
        Portrait.SetActive(true);
        Landscape.SetActive(false);
        break;

      case Orientation.Landscape:
        Portrait.SetActive(false);
        Landscape.SetActive(true);
        break;
    }
  }

  void Update()
  {
    var orientation = Singleton<BattleManager>.I.BattleCamera.CachedCamera.aspect <= 1f ?
      Orientation.Portrait : Orientation.Landscape;
    ChangeOrientation(orientation);
  }
}
