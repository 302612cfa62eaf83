/*
 * Fills the attached TextMesh at Start with a localized button label chosen by type.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class InGameTextMeshBinder : MonoBehaviour {
    public enum TextType {
        BUTTON_OK,
        BUTTON_CANCEL,
        BUTTON_CLOSE
    }

    public TextType type;
    private TextMesh textMesh;

    private void Start() {
        textMesh = GetComponent<TextMesh>();
        // The text is cleared first, so a type that has no case ends with empty text instead of
        // its authored text.
        textMesh.text = string.Empty;
        SetString();
    }

    private void SetString() {
        switch (type) {
        case TextType.BUTTON_OK:
            textMesh.text = GameString.GetString(global::Message.Ingame_msg.OK, -1);
            break;
        case TextType.BUTTON_CANCEL:
            textMesh.text = GameString.GetString(global::Message.Ingame_msg.CANCEL, -1);
            break;
        case TextType.BUTTON_CLOSE:
            textMesh.text = GameString.GetString(global::Message.Ingame_msg.CLOSE, -1);
            break;
        default:
            break;
        }
    }
}
