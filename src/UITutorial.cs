/*
 * Holds data for tutorial steps. UITutorialParam describes one step: its target menu and button,
 * the speaking face, talk message keys with portrait and landscape offsets, and arrow and frame
 * placement. UITutTalk pairs a face with a message key. UITutorialParamList holds the step assets
 * together with a separate int list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITutorialParam : ScriptableObject
{
	/// <summary>
	/// Go back.
	/// </summary>
	public bool isEnableEscape;

	/// <summary>
	/// The target menu name.
	/// </summary>
	public string targetMenuName = string.Empty;

	/// <summary>
	/// The level limit.
	/// </summary>
	public int levelLimit = -1;

	public bool isEnableControll = true;	
	public string targetButtonName = string.Empty;	//Debug用設定

	public string childSpriteName = string.Empty;

	public UICharaFace.FACE_TYPE faceType;

	public List<string> talkMessageKeyList = new List<string>();

	/// <summary>
	/// The talk offsets default to (0.5, 0.7) in portrait and (0.5, 0.75) in landscape, and
	/// ofsTalkZ is kept separately with a default of 0.
	/// </summary>
	public Vector2 ofsPortraitTalk = new Vector2(0.5f, 0.7f);

	public Vector2 ofsLandscapeTalk = new Vector2(0.5f, 0.75f);

	public float ofsTalkZ = 0.0f;

	/// <summary>
	/// Is the talked close.
	/// </summary>
	public bool isTalkedClose = false;

	/// <summary>
	/// Next to open.
	/// </summary>
	public bool nextToOpen = false;

	public float nextOpenWaitSec = 0.0f;

	public bool isTalkeToNext = false;

	public bool isArrow = false;

	/// <summary>
	/// Arrow and frame each keep separate portrait and landscape settings, so a change must be made
	/// in both.
	/// </summary>
	public ARROW_ANCHOR anchorPortrait = ARROW_ANCHOR.TOP_CENTER;
	public ARROW_ANCHOR anchorLandscape = ARROW_ANCHOR.TOP_CENTER;

	public Vector3 offsetPortraitArrow = Vector3.zero;
	public Vector3 offsetLandscapeArrow = Vector3.zero;

	public bool isFrame = false;

	public Vector3 offsetPortraitFrame = Vector3.zero;
	public Vector3 offsetLandscapeFrame = Vector3.zero;

	public bool onEndRequestAPILoginbonus = false;

	[Multiline]
	public string memo;
}

/// <summary>
/// チュートリアルトーク用クラス
/// </summary>
[Serializable]
public class UITutTalk
{
	public UICharaFace.FACE_TYPE faceType;
	public string msgKey = string.Empty;
}

/// <summary>
/// チュートリアル項目が格納されたリスト
/// </summary>
public class UITutorialParamList : ScriptableObject
{
	public List<UITutorialParam> m_ParamList;
	public List<int> m_ParamStepList;
}
