/*
 * Player state for aiming an attack by pulling a sling rubber. On entry it parents the weapon,
 * freezes the body and disables sync. The pull, cancel and release callbacks then toggle the
 * attack-wait animation, the turn list menu and the dust effect. On release, _completed blocks
 * further callbacks and the state changes to a weapon-specific attack state, unless a tutorial
 * component rejects the shot and pulling resumes.
 */
using System;
using UnityEngine;

public class AttackRubberPullingState : State_Player_RubberPulling
{
	/// <summary>
	/// Blocks the rubber callbacks after release or exit; it is reset to false on entry and after a
	/// failed tutorial shot.
	/// </summary>
	private bool _completed;
	private Menu_TurnList turnList;
	/// <summary>
	/// Stays true until the first exit, so the battle-start voice plays only on this instance's
	/// first entry.
	/// </summary>
	private bool first_turn = true;
	public bool FirstTurn
	{
		get
		{
			return first_turn;
		}
	}

	ComboCounter ComboCounter
	{
		get { return Owner.ComponentCache.GetComponent<ComboCounter>(false); }
	}

	protected override void Update()
	{
		base.Update();
	}	

	public override void OnEnter()
	{
		base.OnEnter();
		Player player = Owner as Player;
		if (player != null && player.WeaponControl != null)
        {
            player.WeaponControl.SetParent(player.CharacterGenerator.RightWeaponNull);
            player.WeaponControl.SetEffectCenter(null);
			if (first_turn)
			{
				player.Sound.PlayVoice(Singleton<Sounds>.I.VoiceParameter.battle_start);
			}
		}

		Owner.StopRigidbody();
		Owner.FreezeRigidbody();

		GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();

		turnList = GUIManager.GetMenu<Menu_TurnList>();
		// Sync stays disabled while aiming and is re-enabled in OnExit.
		if (Owner.Sync != null) { Owner.Sync.enabled = false; }
		_completed = false;		
	}

	public override void OnExit()
	{
		base.OnExit();
		first_turn = false;
		if (EffectPlayer)
			EffectPlayer.GetLoopedEffect(RubberEffectID.AttackWaitingDust).End();
		if (Owner.Sync != null) { Owner.Sync.enabled = true; }
		_completed = true;
	}

	protected override void OnRubberPull()
	{
		if (_completed) { return; }

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), true);
        turnList.Close("None");
		if (EffectPlayer)
			EffectPlayer.GetLoopedEffect(RubberEffectID.AttackWaitingDust).Begin();		
	}

	protected override void OnRubberCancel()
	{
		if (_completed) { return; }

		Owner.CacheAnimator.SetBool(AnimatorHashes.GetHash("AttackWait"), false);
		turnList.Open(false);
		if (EffectPlayer)
			EffectPlayer.GetLoopedEffect(RubberEffectID.AttackWaitingDust).End();
	}

	protected override void OnRubberRelease()
	{
		if (_completed) { return; }

		Owner.UnfreezeRigidbody();
		_completed = true;
		turnList.Close("None");

		if (EffectPlayer)
			EffectPlayer.GetLoopedEffect(RubberEffectID.AttackWaitingDust).End();

		var tutorial = Owner.GetComponent<Logic_Player_AttackTutorial>();
		if (tutorial)
		{
			// The shot passes only within 60 degrees and 0.7 power of the tutorial target; for
			// example, power 0.5 against a target of 1.0 differs by 0.5 and passes if the angle
			// also fits.
			var shootingAngle = Vector3.Angle(Owner.Move.MoveDir, tutorial.AttackDirection);
			var shotPower = Mathf.Abs(Sling.Power - tutorial.Power);
			if (shootingAngle <= 60f && shotPower <= 0.7f)
			{
				// Snaps the shot to the tutorial's exact direction and power before attacking.
				SetAttackDirection(tutorial.AttackDirection);
				Sling.RawPower = tutorial.Power;
				tutorial.OnAttackSucceeded();
				ChangeIntoAttackState();
			}
			else
			{
				// Reset before cancelling so that later pull callbacks still run for a retry.
				_completed = false;
				CancelRubberPulling();
				tutorial.OnAttackFailed(Owner.Move.MoveDir, Sling.Power);
			}
		}
		else
		{
			ChangeIntoAttackState();
			Owner.TurnNumberLastAttacked = Singleton<BattleManager>.I.TurnNo;
		}
	}

	/// <summary>
	/// Any weapon type other than the five listed leaves the state unchanged.
	/// </summary>
	private void ChangeIntoAttackState()
	{
		switch (Owner.ComponentCache.GetComponent<WeaponControl>(true).Type)
		{
		case WeaponParameter.TYPE.BLADE:
			Owner.State.Change(Logic_Character_State.STATE.PLAYER_ATTACK_BLADE);
			break;

		case WeaponParameter.TYPE.GLOVE:
			Owner.State.Change(Logic_Character_State.STATE.PLAYER_ATTACK_GLOVE);
			break;

		case WeaponParameter.TYPE.HAMMER:
			Owner.State.Change(Logic_Character_State.STATE.PLAYER_ATTACK_HAMMER);
			break;

		case WeaponParameter.TYPE.LANCE:
			Owner.State.Change(Logic_Character_State.STATE.PLAYER_ATTACK_LANCE);
			break;

		case WeaponParameter.TYPE.ROD:
			Owner.State.Change(Logic_Character_State.STATE.PLAYER_ATTACK_ROD);
			break;
		}
	}

	private void SetAttackDirection(Vector3 direction)
	{
		Owner.Move.MoveDir = direction;
		Owner.CacheTrans.rotation = Quaternion.LookRotation(direction);
	}
}
