/*
 * Watches a fan area facing backward from its character. At the end of another character's turn it
 * raises Triggered when active opposing characters stand inside the area. Each character can set
 * it off at most once until its own next turn starts, and Targets holds only the characters found
 * by the latest trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TailAttackTrigger : MonoBehaviour, IGlobalTurnEndHandler, IGlobalTurnStartHandler
{
	public event EventHandler Triggered;

	public float CentralAngle;
	public float Radius;
	public bool ShowArea;

	private CharacterBase _owner;
	private FanArea _fanArea;
	private List<CharacterBase> _targets = new List<CharacterBase>();
	/// <summary>
	/// Characters already caught; each is removed when its own turn starts, so it can be caught
	/// again after that.
	/// </summary>
	private HashSet<CharacterBase> _triggeredTargets = new HashSet<CharacterBase>();
	
	public CharacterBase Owner
	{
		get { return _owner; }
	}

	public IEnumerable<CharacterBase> Targets
	{
		get { return _targets; }
	}

	public void OnGlobalTurnStart()
	{
		// Only the character whose turn is starting is cleared.
		_triggeredTargets.Remove(Singleton<BattleManager>.I.CurrentCharacter);
	}

	public void OnGlobalTurnEnd()
	{
		// The owner's own turn end never triggers.
		if (Singleton<BattleManager>.I.CurrentCharacter == _owner)
		{
			return;
		}

		if (!_owner.IsDead)
		{
			// Cleared whenever the owner is alive, so a turn end with nobody found leaves Targets
			// empty.
			_targets.Clear();

			// Execlude the targets they are already delt tail attack damages.
			var found = AIUtil.StageObjectsIntersectsWith(_fanArea)
				.OfType<CharacterBase>()
				.Where(c => c.gameObject.activeInHierarchy)
				.Where(c => c.PlayerType != _owner.PlayerType)
				.Except(_triggeredTargets)
				.ToArray();

			if (found.Any())
			{
				_targets.AddRange(found);
				_triggeredTargets.UnionWith(found);

				OnTriggered(EventArgs.Empty);
			}
		}
	}

	protected virtual void OnTriggered(EventArgs e)
	{
		var handler = Triggered;
		if (handler != null)
		{
			handler(this, e);
		}
	}

	private void Awake()
	{
		_owner = GetComponent<CharacterBase>();
		_fanArea = AIUtil.CreateFanArea(_owner);
		// Points the area opposite the owner's forward so it covers what is behind the owner.
		_fanArea.transform.forward = -_owner.CacheTrans.forward;
		// CentralAngle and Radius are read only here, so changing the fields after Awake doesn't
		// resize the area.
		_fanArea.CentralAngle = CentralAngle;
		_fanArea.Radius = Radius;
		_fanArea.Color = new Color(0, 0, 1, 0.5f);
		if (ShowArea)
		{
			_fanArea.Show(false);
		}
		else
		{
			_fanArea.Hide();
		}
	}
}
