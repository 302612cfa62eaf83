/*
 * Central index of monster and phase assets. It returns the entry for a requested key; on a miss
 * it logs the error, reports it as a page view and falls back to the closest match. Human enemies
 * go to HumanParameter, whose method always returns an object, so the monster fallback only ever
 * runs for other types.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class ParameterIndex : ScriptableObject
{
	//CHARA_TYPE順
	public List<MonsterParameter> MonsterList;
	public List<PhaseParameter> PhaseList;
	public HumanParameter HumanList;
	
	// 移動先
	public MonsterParameter GetMonsterParameter(CHARA_TYPE monsterType, int level, int variationNo = 0)
	{
		MonsterParameter parameter = null;
		if (monsterType == CHARA_TYPE.ENEMY) {
			parameter = HumanList.GetHumanEnemyParameter(level, variationNo);
		} else {
			// OfType also skips null list slots; the first entry that matches both type and level
			// wins.
			parameter = MonsterList.OfType<MonsterParameter>()
					.Where(c=>c.CharaType == monsterType && c.Level == level)
						.FirstOrDefault();
		}
		
		if (parameter == null) {
			string str = string.Format("Monster parameter not found: mainMonster={0}, level={1}, variationNo={2}", monsterType, level, variationNo);
			Debug.LogError(str);
			string viewName = string.Format("{0}/{1}/{2}/{3}", 1000002, (int)monsterType, level, variationNo);
			Native.TrackPageView(Native.PAGE_ERROR, viewName);
			
			// Nearest level of the same type, with ties kept in list order: with levels 1, 3 and 5
			// stored, a request for 4 gives 3. Throws InvalidOperationException if no entry has
			// the type.
			parameter = MonsterList.OfType<MonsterParameter>()
					.Where(c=>c.CharaType == monsterType)
						.OrderBy(c=>Mathf.Abs(c.Level - level))
							.First();
		}
	
		return parameter;
	}
	
	//引数の使用変更：No, Monster  → Difficulty, Monster
	public PhaseParameter GetPhaseParameter(CHARA_TYPE monsterType, int difficulty, int number)
	{
		// All three keys must match for a direct hit.
		PhaseParameter phaseParameter = PhaseList.OfType<PhaseParameter>()
				.Where(c=>c.MainMonster==monsterType && c.Difficulty==difficulty && c.No==number)
					.FirstOrDefault();
		
		if (phaseParameter == null) {
			string str = string.Format("Phase parameter not found: monsterType={0}, difficulty={1}, number={2}", monsterType, difficulty, number);
			Debug.LogError(str);
			string viewName = string.Format("{0}/{1}/{2}/{3}", 1000001, (int)monsterType, difficulty, number);
			Native.TrackPageView(Native.PAGE_ERROR, viewName);
			
			// The fallback ignores No and takes the closest difficulty for the monster; it throws
			// if that monster has no phases at all.
			phaseParameter = PhaseList.OfType<PhaseParameter>()
					.Where(c=>c.MainMonster==monsterType)
						.OrderBy(c=>Mathf.Abs(c.Difficulty - difficulty))
							.First();
		}
		
		return phaseParameter;
	}
}
