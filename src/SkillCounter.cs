/*
 * Counts down a player's remaining skill time over a button. SetActiveCounter(true, player) fades
 * the button out and the counter in, and stores the owner. Update then refreshes the count each
 * frame until SkillTime is no longer positive, clears the owner and fades back.
 */
using UnityEngine;

public class SkillCounter : MonoBehaviour {

	[SerializeField] private TextMesh countText;
	[SerializeField] private exSprite button;
	[SerializeField] private exSprite counterBg;

	private Player skillOwner;

	void Start() {
		button.color = Color.white;
		button.Commit();
		counterBg.color = Color.clear;
		counterBg.Commit();
		countText.color = Color.clear;
		countText.text = string.Empty;
	}

	void Update() {
		// Skips updates while the fade tween on the button is running.
		if (button.gameObject.GetComponent<iTween>())
			return;

		if (skillOwner != null && skillOwner.Status.SkillTime > 0f) {
			UpdateCount();
		} else if (skillOwner != null) {
			skillOwner = null;
			SetActiveCounter(false);
		}
	}

	public void SetActiveCounter(bool active, Player skillOwner = null) {
		this.skillOwner = skillOwner;
		float start = active ? 1 : 0;
		float end = active ? 0 : 1;
		// When active, the button alpha goes 1 to 0 and the counter goes 0 to 1; when inactive,
		// both reverse. At the end the button renderer is disabled only when active.
		iTween.ValueTo(button.gameObject, iTween.Hash(
			"from", start, "to", end, "time", 0.25f,
			"onupdate", (System.Action<float>) ((float value) => {
				button.color = new Color(1f, 1f, 1f, value);
				button.Commit();
			}),
			"oncomplete", (System.Action) (() => {
				button.gameObject.renderer.enabled = !active;
			})
		));
		iTween.ValueTo(counterBg.gameObject, iTween.Hash(
			"from", end, "to", start, "time", 0.25f,
			"onupdate", (System.Action<float>) ((float value) => {
				countText.color = new Color(1f, 1f, 1f, value);
				counterBg.color = new Color(1f, 1f, 1f, value);
				counterBg.Commit();
			})
		));
	}

	private void UpdateCount() {
		if (skillOwner == null)
			return;

		float time = Mathf.Floor(skillOwner.Status.SkillTime);
		// Shows whole seconds with a trailing quote: 4.7 shows 4" in white, and 3.9 shows 3" in
		// red.
		countText.text = Mathf.Max(time, 0).ToString() + "\"";

		if (time <= 3) {
			countText.color = Color.red;
		} else {
			countText.color = Color.white;
		}
	}
}
