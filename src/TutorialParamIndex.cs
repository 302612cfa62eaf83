/*
 * Asset grouping the ordered tutorial step assets into three separate sequences.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialParamIndex : ScriptableObject
{
	public List<TutorialParam> TutorialQuest1Params = new List<TutorialParam>();
	public List<TutorialParam> TutorialQuest2Params = new List<TutorialParam>();
	public List<TutorialParam> TutorialOpParams = new List<TutorialParam>();
}
