/*
 * Count-up label that writes to a TextMesh; text that does not parse as an integer reads back as
 * 0.
 */
using UnityEngine;

public class CountUpTextMesh : CountUpLabelBase {

    [SerializeField]
    private TextMesh label;

    public override int GetCurrentValue()
    {
        int value = 0;
        int.TryParse(label.text, out value);
        return value;
    }

    public override void SetText(int value)
    {
        if (label != null)
        {
            label.text = string.Format(numberFormat, value);
        }
    }
}
