/*
 * A dungeon map row that hides the new and clear markers and shows the name of the dungeon at the
 * given index for a normal, special or multi quest. The special and multi versions also clear the
 * campaign text; the normal version leaves it unchanged.
 */
using UnityEngine;

public class ListItemDungeonMap : MonoBehaviour
{
	public TextMesh TextCampaing;
	public TextMesh TextDungeonName;
    public GameObject NewObject;
    public GameObject ClearObject;

	public void SetData(UserNormalQuestModel normal, int index)
	{

		ClearObject.SetActive(false);
		NewObject.SetActive(false);
		TextDungeonName.text = normal.dungeons[index].name;
	}

	public void SetData(UserSpecialQuestModel special, int index)
	{
	
		ClearObject.SetActive(false);
		NewObject.SetActive(false);
		TextDungeonName.text = special.dungeons[index].name;
		SetCampaignText(null);
	}

	public void SetData(UserMultiQuestModel multi, int index)
	{

		ClearObject.SetActive(false);
		NewObject.SetActive(false);
		TextDungeonName.text = multi.dungeons[index].name;
		SetCampaignText(null);
	}

	public void SetCampaignText(string campaign)
	{
		// A null or empty campaign writes an empty string, so earlier text is always replaced.
		if (!string.IsNullOrEmpty(campaign))
		{
			TextCampaing.text = campaign;
		}
		else
		{
			TextCampaing.text = string.Empty;
		}

	}
}
