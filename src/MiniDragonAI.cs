/*
 * Picks the mini dragon's action each time Play is called. A pending tail attack always comes
 * first; next, a breath that is waiting is released. Otherwise a lottery call with 75 chooses
 * between charging one path point toward the nearest opponent and starting a breath.
 */
using System;
using System.Linq;
using UnityEngine;

public class MiniDragonAI : MonoBehaviour, ICharacterAI
{
	private MiniDragon _owner;
	/// <summary>
	/// Set by the trigger's event and consumed on the next Play, so one trigger leads to one tail
	/// attack.
	/// </summary>
	private bool _tailAttack;

	public TailAttackTrigger TailAttackTrigger
	{
		get { return _owner.ComponentCache.GetComponent<TailAttackTrigger>(true); }
	}

	public void Play()
	{
		if (_tailAttack)
		{
			// Copies the targets to an array now, because the trigger clears and refills its list
			// at later turn ends.
			_owner.Operator.ExecuteOperations(new MiniDragonTailAttackOperation { Targets = TailAttackTrigger.Targets.ToArray() });
			_tailAttack = false;
		}
		else if (_owner.State.Current == Logic_Character_State.STATE.MINI_DRAGON_BREATH_WAIT)
		{
			_owner.Operator.ExecuteOperations(new CharacterStateOperation { State = Logic_Character_State.STATE.MINI_DRAGON_BREATH_ATTACK });
		}
		else
		{
			var lottery = new UnityRandomLottery();
			if (lottery.TrueOrNot(75))
			{
				var target = StageObjectUtils.NearestOpponent(_owner);
				if (target == null)
				{
					// With no opponent, the dragon issues a default state operation and ends its
					// turn.
					_owner.Operator.ExecuteOperations(new CharacterStateOperation(), new FinishTurnOperation());
					return;
				}

				var path = StageObjectUtils.FindPath(_owner, target);
				// Takes the second path entry as the charge point, so the path must hold at least
				// two points.
				_owner.Operator.ExecuteOperations(new MiniDragonChargeMoveOperation { TargetPoint = path[1] });
			}
			else
			{
				_owner.Operator.ExecuteOperations(new CharacterStateOperation { State = Logic_Character_State.STATE.MINI_DRAGON_BREATH_START });
			}
		}
	}

	private void Awake()
	{
		_owner = UnityUtils.GetComponent<MiniDragon>(this, true);
		TailAttackTrigger.Triggered += TailAttackTriggered;
	}

	private void TailAttackTriggered(object sender, EventArgs e)
	{
		// When the trigger fires, the speed counter priority is raised to 10 and the tail attack
		// is flagged for the next Play.
		_owner.SpeedCounter.Priority = 10;
		_tailAttack = true;
	}
}
