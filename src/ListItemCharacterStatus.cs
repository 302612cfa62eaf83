/*
 * Fills a status panel from a character model and writes only the text meshes that are assigned.
 * The leader icon shows with a short punch-scale when the character is a leader. All skill rows
 * are hidden first, then one row per skill is shown with its name and an icon index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemCharacterStatus : MonoBehaviour
{
	public TextMesh TextCostValue;
	public TextMesh TextHPValue;
	public TextMesh TextAtkValue;
	public TextMesh TextDefValue;
	public TextMesh TextCharacterName;

	public GameObject LeaderIcon;

	public List<TextMesh> SkillList;
	public List<ToggleImage> SkillIconList;


	/// <summary>
	/// キャラクター情報のセット
	/// </summary>
	/// <param name="character">キャラのデータ</param>
	public void SetCharacterData(CharaModel character)
	{
		if (TextHPValue != null)
		{
			TextHPValue.text = character.hp.ToString();
		}
		
		if (TextAtkValue != null)
		{
			TextAtkValue.text = character.weapon.atk.ToString();
		}

		if (TextDefValue != null)
		{
			TextDefValue.text = (character.body.def + character.head.def).ToString();
		}
		
		if (TextCostValue != null)
		{
			// Cost is shown as a fraction, e.g. cost 12 and maxCost 20 give "12/20".
			TextCostValue.text = character.cost + "/" + character.maxCost;
		}
		
		if (TextCharacterName != null)
		{
			TextCharacterName.text = character.name;
		}
		
		if (LeaderIcon != null)
		{
			if (character.leader)
			{
				LeaderIcon.SetActive(true);
				// Punches the icon by 1.1 on each axis over 0.2 seconds.
				iTween.PunchScale(LeaderIcon, Vector3.one * 1.1f, 0.2f);
			}
			else
			{
				LeaderIcon.SetActive(false);
			}
		}

        // When SkillList is empty, skill rows and icons are left untouched.
        if (SkillList.Count > 0)
        {
            foreach(var c in SkillList)
            {
                c.gameObject.SetActive(false);
            }

			// Both SkillList and SkillIconList are indexed by skill position, so each needs at
			// least character.skills.Count entries.
			for(int i=0; i<character.skills.Count; i++)
			{
                SkillList[i].gameObject.SetActive(true);
                SkillList[i].text = character.skills[i].name;

				var chageimage = SkillIconList[i];
				//パッシブ判定のみ
				if(character.skills[i].GetSkillType() == SkillModel.SKILL_TYPE.PASSIVE)
				{				 	
				 	// Index 2 marks a passive skill; every other type gets index 1.
				 	chageimage.SetIndex(2);
				}
				else
				{
					chageimage.SetIndex(1);
				}
			}
        }
	}
}
