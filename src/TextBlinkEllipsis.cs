/*
 * Animates a TextMesh by appending a growing run of dots to its text, cycling from none up to
 * maxCount and back, one step every interval seconds. StartBlink captures the current text as the
 * base and restarts the coroutine; disabling or destroying the component writes that base text
 * back.
 */
using UnityEngine;
using System.Collections;

public class TextBlinkEllipsis : MonoBehaviour
{
    [SerializeField]
    private TextMesh textMesh;
    [SerializeField]
    private bool playAutomatically;

    [SerializeField]
    private int maxCount;
    [SerializeField]
    private float interval;

    private int currentCount;
    private string baseText;

    void Start()
    {
        if (playAutomatically)
        {
            StartBlink();
        }
    }

    /// <summary>
    /// Unity calls OnEnable before Start on first activation, so both run StartBlink; the
    /// StopAllCoroutines inside it keeps a single blink loop running.
    /// </summary>
    void OnEnable()
    {
        if (playAutomatically)
        {
            StartBlink();
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
        textMesh.text = baseText;
    }

    void OnDestroy()
    {
        textMesh.text = baseText;
    }

    public void StartBlink()
    {
        StopAllCoroutines();
        baseText = textMesh.text;
        StartCoroutine(BlinkCoroutine());
    }

    IEnumerator BlinkCoroutine()
    {
        while (true)
        {
            string result = baseText;
            for (int i = 0; i < currentCount; ++i)
            {
                result += ".";
            }
            textMesh.text = result;
            // The counter wraps over maxCount + 1 values: with maxCount 3 the text shows 0, 1, 2,
            // 3 dots, then 0 again. StartBlink does not reset it, so a restart continues
            // mid-cycle.
            currentCount = ((currentCount + 1) % (maxCount + 1));
            yield return new WaitForSeconds(interval);
        }
    }
}
