/*
 * Holds a tutorial shot target and shows the pulling instruction on Start, hiding it again in
 * OnDestroy. Success invokes OnSuccess and removes the component; failure only invokes OnFailed
 * and keeps it.
 */
using System;
using UnityEngine;


public class Logic_Player_AttackTutorial : Logic_Character_Base
{

	public Vector3 AttackDirection;
	public float Power;
	public Action OnSuccess;
	public Action OnFailed;

	#region implemented abstract members of Logic_Character_Base

	public override void Init (CharacterParameter parameter)
	{
	}

	#endregion

	void Start ()
	{
		var owner = GetComponent<CharacterBase>();
		owner.UI.ShowRubberPullingInstruct(Power, AttackDirection);
	}

	void OnDestroy()
	{
		var owner = GetComponent<CharacterBase>();
		owner.UI.HideRubberPullingInstruct();
	}

	public void OnAttackSucceeded()
	{
		if (OnSuccess != null) { OnSuccess(); }
		// Destroying the component runs OnDestroy, which hides the instruction.
		Destroy(this);
	}

	public void OnAttackFailed(Vector3 attackDirection, float power)
	{
		if (OnFailed != null) { OnFailed(); }
	}
}
