/*
 * Shows one player's skill time. It keeps the last status passed to SetRemainingTime and refreshes
 * the text from it every frame until Hide clears it. Show resets the child faders, and Hide fades
 * them out and deactivates the object after 0.2 s.
 */
using System.Linq;
using UnityEngine;

public class SingleSlingUI : MonoBehaviour
{
  public TextMesh Text;

  Logic_Player_Status playerStatus;

  public void SetRemainingTime(Logic_Player_Status slingPlayerStatus)
  {
    // A null status leaves both the stored status and the text unchanged.
    if (slingPlayerStatus == null)
    {
      return;
    }

    playerStatus = slingPlayerStatus;

    var seconds = Mathf.FloorToInt(slingPlayerStatus.SkillTime);
    // A SkillTime of 2.25 gives seconds 2 and milliseconds 250, shown as 02"250.
    var milliseconds = Mathf.FloorToInt((slingPlayerStatus.SkillTime - seconds) * 1000f);

    Text.text = string.Format("{0:D2}\"{1:D3}", seconds, milliseconds);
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
    // Cleared first, so Update stops refreshing even when the object is already inactive.
    playerStatus = null;

    if (gameObject.activeInHierarchy == false)
      return;

    var gos = gameObject.GetComponentsInChildren<Transform>().GameObjects().ToArray();

    foreach (var efader in gos.Components<GUIEmissionFader>())
    {
      efader.Fade(0f, 1f, 0.2f, 0f, iTween.EaseType.linear);
    }

    foreach (var cfader in gos.Components<GUIColorFader>())
    {
      cfader.Fade(Color.white, new Color(1f, 1f, 1f, 0f), 0.1f, iTween.EaseType.linear);
    }

    this.InvokeAfterSeconds(0.2f, () =>
    {
      gameObject.SetActive(false);
    });
  }

  void Update()
  {
    if (playerStatus != null)
    {
      SetRemainingTime(playerStatus);
    }
  }
}
