/*
 * Tracks the ComboNumbers counters on screen and drives a shared label that fades in when the
 * first counter registers and slides right while fading out once the set empties. When a counter
 * joins a non-empty set, the other counter with the smallest Number is hidden at once. Show and
 * hide run as coroutines, and each start stops the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ComboNumbersHelper : MonoBehaviour {
  [SerializeField] private Transform numRoot;
  [SerializeField] private exSprite label;

  private HashSet<ComboNumbers> numbers = new HashSet<ComboNumbers>();

  public HashSet<ComboNumbers> Numbers {
    get { return numbers; }
  }

  public Transform ComboNumRoot {
    get { return numRoot; }
  }

  public void Initialize() {
    numbers.Clear();
  }

  /// <summary>
  /// Drops by one per counter: 0 counters gives 1, 3 give -2.
  /// </summary>
  public int Depth {
    get { return (-1 * NumOfShowingComboNumbers) + 1; }
  }

  public int NumOfShowingComboNumbers {
    get { return numbers.Count; }
  }

  public void Register(ComboNumbers numbers) {
    if (Numbers.Count == 0) {
      ShowLabel();
      this.numbers.Add(numbers);
    } else if (this.numbers.Add(numbers)) {
      // Hides the counter with the smallest Number other than the one just added; re-adding a
      // counter already present hides none.
      Numbers.Where(n => n != numbers).OrderBy(n => n.Number).First().HideImmediately();
    }
  }

  public void UnRegister(ComboNumbers numbers) {
    if (this.numbers.Contains(numbers)) {
      this.numbers.Remove(numbers);
    }

    // Runs even if the counter was absent, so unregistering from an empty set hides the label
    // again.
    if (Numbers.Count == 0) {
      HideLabel();
    }
  }

  private void ShowLabel() {
    // Stops a running hide so two coroutines never write the label together.
    StopAllCoroutines();
    StartCoroutine(ShowLabelImpl());
  }

  private IEnumerator ShowLabelImpl() {
    label.transform.localPosition = Vector3.zero;
    label.color = Color.clear;
    label.gameObject.SetActive(true);
    label.Commit();

    var time = 0.0f;
    while (time <= 1.0f) {
      var easedTime = easeOutCubic(0, 1, time);
      label.color = new Color(1, 1, 1, easedTime);
      label.Commit();

      time += Time.deltaTime;
      yield return null;
    }
  }

  private void HideLabel() {
    StopAllCoroutines();
    StartCoroutine(HideLabelImpl());
  }

  private IEnumerator HideLabelImpl() {
    var time = 0.0f;
    while (time <= 1.0f) {
      var easedTime = easeOutQuad(0, 1, time);
      var mergeX = Mathf.Lerp(0, 50.0f, easedTime);
      label.transform.localPosition = new Vector3(mergeX, 0, 0);
      label.color = new Color(1, 1, 1, 1 - easedTime);
      label.Commit();

      // Dividing by 0.64 makes the hide last about 0.64 seconds, sliding up to 50 units right.
      time += Time.deltaTime / 0.64f;
      yield return null;
    }
  }

  private float easeOutQuad(float start, float end, float value) {
    end -= start;
    // Example: value 0.5 gives 0.75.
    return -end * value * (value - 2) + start;
  }

  private float easeOutCubic(float start, float end, float value) {
    // Example: value 0.5 becomes -0.5, and -0.125 + 1 gives 0.875.
    value--;
    end -= start;
    return end * (value * value * value + 1) + start;
  }
}
