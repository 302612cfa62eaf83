/*
 * Data record listing face icon names with parallel lists of face types and quest character types,
 * exposed through read-only accessors that return the stored arrays and lists themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICharaFaceParam : DataClassBase
{
	[SerializeField]
	private string[]						m_FaceIconNames;
	[SerializeField]
	private List<UICharaFace.FACE_TYPE>		m_FaceIdList					= new List<UICharaFace.FACE_TYPE>();
	[SerializeField]
	private List<UICharaFace.QUEST_CHARACTER_TYPE>	m_QuestCharactreIdList			= new List<UICharaFace.QUEST_CHARACTER_TYPE>();

	public string[] FaceIconNames { get { return m_FaceIconNames; } }
	public List<UICharaFace.FACE_TYPE> FaceIdList { get { return m_FaceIdList; } }
	public List<UICharaFace.QUEST_CHARACTER_TYPE> QuestCharactreIdList { get { return m_QuestCharactreIdList; } }
}
