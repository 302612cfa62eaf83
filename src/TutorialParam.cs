/*
 * Asset holding the settings for one tutorial step: the talk menu and object to show, the target
 * character, phase and battle state, the lock flags, the talk strings, and the attack and
 * slingshot inputs to demonstrate.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialParam : ScriptableObject
{
	public TwoTypePositionOrientationHandler.Type	talkMenuType;
	public TutorialObjectTypes						activeObject;

	public int					targetCharaID;
	public int					targetPhaseID;
	public string				targetBattleState;
	public bool					needLockCamera;
	public TUTORIAL_PARAM_LOCK_STATE inputLockState;
	/// <summary>
	/// Dragging counts as locked for the LOCKED and KEEP_LOCKED states only; every other state
	/// leaves it unlocked.
	/// </summary>
	public bool needLockDrag
	{
		get
		{
			return this.inputLockState == TUTORIAL_PARAM_LOCK_STATE.LOCKED || this.inputLockState == TUTORIAL_PARAM_LOCK_STATE.KEEP_LOCKED;
		}
	}

	public bool					instructButton;
	public bool					instructAttackMove;
	public bool					instructSkillPull;
	public List<string>			talkKeyStrings	= new List<string>();
	public List<string>			talkTextsStr	= new List<string>();
	public int					giftSkillPoints;
	public bool					autoCloseTalk;
	public bool					useHelpInGame;
	public bool					needResetATB;
	public Vector3				attackDirection	= Vector3.forward; // 力のかける方向
	public float				attackPower		= 1f;	// 力の大きさ ボタン押したときの強さ
	public Vector3				slingCamDirection	= Vector3.forward; // パチンコ発射方向
	public float				slingPullPower	= 1f;
	public int					helpId;
	public string				helpKey			= string.Empty;
}
