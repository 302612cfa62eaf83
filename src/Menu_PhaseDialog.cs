/*
 * Lays out a row of phase icons along a fixed 336-unit line and sets each icon's state from the
 * current phase and the battle's phase list. Icons past the last phase are hidden, earlier phases
 * show as cleared, the phase just before the current one plays the cleared effect, and later ones
 * show their own phase type.
 */
using UnityEngine;

public class Menu_PhaseDialog : EX2D_GUIController
{
	[SerializeField]
	private TextMesh questTitle;
	[SerializeField]
	private GameObject phaeIconLine;
	[SerializeField]
	private System.Collections.Generic.List<PhaseIconController> phaseIcons = new System.Collections.Generic.List<PhaseIconController>();
	
	private float indicatorWidth = 336f;

	public void SetPhaseIndicator(int currentPhase, BattleData battleData)
	{
		// This is the index of the last phase, not a count: with 3 phases it is 2, so icons sit
		// 336 / 2 = 168 apart.
		int maxPhaseCount = battleData.Phases.Count - 1;
		
		questTitle.text = battleData.QuestName;
		
		float lineWidth = indicatorWidth;
		float unitWidth = lineWidth / maxPhaseCount;
		phaeIconLine.SetActive(true);
		// With one phase the float division above gives infinity, so both widths are zeroed, the
		// line is hidden and the single icon sits at x = 0.
		if (maxPhaseCount == 0) {
			lineWidth = 0;
			unitWidth = 0;
			phaeIconLine.SetActive(false);
		}
		
		int count = 0;
		foreach (PhaseIconController phaseIcon in phaseIcons) {
			if (count > maxPhaseCount) {
				phaseIcon.gameObject.SetActive(false);
				continue;
			}
			phaseIcon.gameObject.SetActive(true);
			// Icons are centred on the line: with 3 phases, x is -168, 0 and 168.
			phaseIcon.transform.localPosition = new Vector3(lineWidth / -2f + count * unitWidth, 0, -1f);
			
			// The phase just finished gets the cleared effect instead of the plain CLEAR state.
			if (count == currentPhase - 1) {
				phaseIcon.ShowClearedEffect();
				
			} else if (count < currentPhase) {
				phaseIcon.Play(PhaseIconController.PHASE_TYPE.CLEAR);	
				
			} else {
				phaseIcon.Play(battleData.Phases[count].PhaseType);
			}
				
			if (count == currentPhase) {
				phaseIcon.ShowCurrentEffect();
			}
			count++;
		}
	}
	
}
