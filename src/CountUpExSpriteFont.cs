/*
 * Count-up label backed by an exSpriteFont; it reads the current value back by parsing the text,
 * which yields 0 when parsing fails.
 */
using UnityEngine;

public class CountUpExSpriteFont : CountUpLabelBase {

    [SerializeField]
    private exSpriteFont label;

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
            label.Commit();
        }
    }
}
