/*
 * Shows a synergy icon with a pop-in scale and its up-rate as percent text, or hides the icon when
 * there is no synergy.
 */
using UnityEngine;

public class IconSynergy : MonoBehaviour {
    public ToggleImage Icon;
    public TextMeshHelper Status;

    public void SetSynergyData(SynergyModel synergy) {
        
        if (synergy == null) {
            Icon.gameObject.SetActive(false);
            return;
        }

        // A zero status or a zero up-rate counts as no synergy.
        if (synergy.status == 0 || synergy.upRate == 0) {
            Icon.gameObject.SetActive(false);
            return;
        }

        Icon.gameObject.SetActive(true);
        // Starting at zero scale lets the tween grow the icon to full size over 0.3 seconds with
        // an overshoot.
        Icon.gameObject.transform.localScale = Vector3.zero;
        iTween.ScaleTo(Icon.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack));
        SetIconIndex(synergy.material);

        if (Status != null) {
            Status.SetText(synergy.upRate + "%");
        }
    }

    public void SetIconIndex(int index) {
        // Material ids are shifted down by one to get the frame index, so material 1 shows frame
        // 0.
        Icon.SetIndex(index -1 );
    }
}
