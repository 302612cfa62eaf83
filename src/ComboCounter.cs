/*
 * Keeps a combo count on a game object and raises ComboCountChanged on every add, clear or set.
 * AddComboCount also writes the count into the battle achievement parameters and, when the object
 * has a Player, grants skill points (plus co-op points in co-op) through the player's operator.
 * ClearComboCount zeroes CurrentComboLinkNum. InheritComboCount moves one counter's count onto
 * another: it clears the giver first and then raises the paired inherit events on both counters.
 */
using UnityEngine;
using System;
using System.Linq;

public class ComboCounter : MonoBehaviour
{
	private int _comboCount;

	public event EventHandler ComboCountChanged;

	public event EventHandler<ComboCountInheritEventArgs> ComboCountInheritTo;

	public event EventHandler<ComboCountInheritEventArgs> ComboCountInheritFrom;

	public int ComboCount
	{
		get { return _comboCount; }
	}

	public void AddComboCount(int count = 1)
	{
		_comboCount += count;
		this.OnComboCountChanged(EventArgs.Empty);
		Singleton<BattleManager>.I.achievementParams.MaxComboNum = _comboCount;

		// A player's hit earns the skill points of its weapon's table at the new combo count (past the end, the last
		// entry) and, in co-op, as many co-op points. The player's operator runs them on the device that controls the
		// player, whose packets carry them to the partner.
		var player = GetComponent<Player>();
		if (player) {
			float[] table = player.Parameter.GetSkillPoints(player.WeaponControl.Parameter.GetWeaponType());
			// The count must be non-negative and the table non-empty, or the index falls outside
			// the array.
			float points = table[Math.Min(_comboCount, table.Length - 1)];
			var addSkillPoints = new PlayerAddSkillPointsOperation { SkillPoints = points };
			if (Singleton<CoopManager>.I.IsCoop)
				player.Operator.ExecuteOperations(addSkillPoints, new PlayerAddCoopPointsOperation { CoopPoints = points });
			else
				player.Operator.ExecuteOperations(addSkillPoints);
		}
	}

	public void ClearComboCount()
	{
		_comboCount = 0;
		this.OnComboCountChanged(EventArgs.Empty);
		Singleton<BattleManager>.I.achievementParams.CurrentComboLinkNum = 0;
	}

	public void SetComboCount(int comboCount)
	{
		_comboCount = comboCount;
		this.OnComboCountChanged(EventArgs.Empty);
	}

	public void InheritComboCount(ComboCounter otherCounter)
	{
		// Without this guard the count would double and then be wiped to zero by the
		// ClearComboCount call below.
		if (this == otherCounter) {
			Debug.LogError("A combo counter cannot inherit combo count from itself.");
			return;
		}

		if (otherCounter.ComboCount == 0)
			return;

		// Inherit combo count
		_comboCount = this.ComboCount + otherCounter.ComboCount;
		// This is captured before the clear, which zeroes the giver. For example, a count of 3
		// inheriting 4 leaves this at 7 and the giver at 0, and both events carry 4.
		int inheritCount = otherCounter.ComboCount;
		otherCounter.ClearComboCount();

		// Raise events
		otherCounter.OnComboCountInheritTo(new ComboCountInheritEventArgs(this, inheritCount));
		this.OnComboCountInheritFrom(new ComboCountInheritEventArgs(otherCounter, inheritCount));
	}

	protected virtual void OnComboCountChanged(EventArgs e)
	{
		// Copying the delegate first stops a handler that is removed between the check and the
		// call from causing a null invocation.
		var handler = ComboCountChanged;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnComboCountInheritTo(ComboCountInheritEventArgs e)
	{
		var handler = ComboCountInheritTo;
		if (handler != null) {
			handler(this, e);
		}
	}

	protected virtual void OnComboCountInheritFrom(ComboCountInheritEventArgs e)
	{
		var handler = ComboCountInheritFrom;
		if (handler != null) {
			handler(this, e);
		}
	}
}

public class ComboCountInheritEventArgs : EventArgs
{
	public ComboCounter OtherCounter { get; private set; }

	public int InheritCount { get; private set; }

	public ComboCountInheritEventArgs(ComboCounter otherCounter, int inheritCount)
	{
		this.OtherCounter = otherCounter;
		this.InheritCount = inheritCount;
	}
}
