/*
 * Switches an exSprite between frames, either from a serialized animation clip or by sprite name
 * in its current atlas. Toggle flips Index between 0 and 1, and SetIndex applies it. Awake builds
 * a list with the default name array at position 0 and the En array at position 1, and the name
 * path picks one by the integer value of LocalizationManager's system language. ExecuteInEditMode
 * makes this also run in the editor.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(exSprite))]
[ExecuteInEditMode]
public class ToggleImage : MonoBehaviour {

	[SerializeField]
	private List<string[]> ToggleTextureNameList = new List<string[]>();

	public int Index = 0;

	[SerializeField]
	protected exSpriteAnimClip ToggleClip;

	[SerializeField]
	protected exSpriteAnimClip ToggleClipEn;

	[SerializeField]
	private string[] ToggleTextureNames;

	[SerializeField]
	private string[] ToggleTextureNamesEn;

	private exSprite m_Sprite;

	void Awake()
	{
		ToggleTextureNameList.Add(ToggleTextureNames);
		ToggleTextureNameList.Add(ToggleTextureNamesEn);
	}

	public void Toggle()
	{
		Index = (Index == 0) ? 1 : 0 ;

		SetIndex( Index );
	}

	public void SetIndex( int iIndex)
	{
		if (m_Sprite == null)
		{
			m_Sprite = GetComponent<exSprite>();
		}

		if( m_Sprite != null )
		{
			if (ToggleClip != null)
			{
				exSpriteAnimClip clip = this.ToggleClip;
				// An index past the clip's frames logs an error and returns before Index is
				// updated, so the previous value stays.
				if (clip.frameInfos.Count <= iIndex)
				{
					Debug.LogError (
						"[ToggleImage] Specified index is out ob frameInfos bound. index:"
						+ iIndex + " frameCount:" + clip.frameInfos.Count
						);
					return;
				}

				m_Sprite.SetSprite (clip.frameInfos [iIndex].atlas, clip.frameInfos [iIndex].index, false);
			}
			else
			{
				// The language's integer value indexes the two-entry list directly, so only 0 and
				// 1 are in range.
				var ToggleTextureNames = this.ToggleTextureNameList[(int)Singleton<LocalizationManager>.I.GetSystemLanguage()];
				m_Sprite.SetSprite (
				m_Sprite.atlas,
				m_Sprite.atlas.GetIndexByName (ToggleTextureNames[iIndex]), false
				);
			}

			m_Sprite.Commit ();
		}


		Index = iIndex;
	}
}
