/*
 * Orders turn speed for characters. Each counter starts in its own Group, named after its owner,
 * and only the group's first member reports the shared accumulated speed. Group.UpdateSpeed adds
 * the stored ATB delta once per battle turn number and re-sorts members so that alive characters
 * come first, then higher Priority, then those nearest an alive opponent. The delta is taken from
 * the first member's ATB whenever membership changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpeedCounter : MonoBehaviour
{
	private CharacterBase _owner;
	private Group _group;
	private int _priority;
	private bool _immobile;

	public CharacterBase Owner
	{
		get { return _owner; }
	}

	public int CurrentSpeed
	{
		get { return _group.GetCurrentSpeed(this); }
	}

	public int Priority
	{
		get { return _priority; }
		set { _priority = value; }
	}

	public bool Immobile
	{
		get { return _immobile; }
		set { _immobile = value; }
	}

	public Group GetGroup()
	{
		return _group;
	}

	public void UpdateSpeed()
	{
		_group.UpdateSpeed();
	}

	/// <summary>
	/// Clears the speed of the whole group this counter belongs to, but resets only this counter's
	/// priority.
	/// </summary>
	public void Reset()
	{
		_group.Reset();
		_priority = 0;
	}

	public void AddSpeed(int speed)
	{
		_group.AddSpeed(speed);
	}

	private void Awake()
	{
		_owner = UnityUtils.GetComponent<CharacterBase>(this, true);
		// Needs _owner to be set first, because the group is named after it.
		MakeSingleGroup();
	}

	private void OnDestroy()
	{
	}

	private void MakeSingleGroup()
	{
		_group = new Group(_owner.ToString());
		_group.AddMember(this);
	}

	public class Group
	{
		private string _groupId;
		private List<SpeedCounter> _members = new List<SpeedCounter>();
		private int? _lastTurnNumber;
		private int _currentSpeed;
		private SpeedCounterComparer _comparer = new SpeedCounterComparer();
		private int _deltaSpeed;

		public Group()
			: this(null)
		{
		}
		public Group(string groupId)
		{
			_groupId = groupId;
		}

		public string GroupId
		{
			get { return _groupId; }
		}

		public IEnumerable<SpeedCounter> Members
		{
			get { return _members; }
		}

		public void AddMember(SpeedCounter speedCounter)
		{
			_members.Add(speedCounter);
			speedCounter._group = this;
			// The delta comes from whichever member is first, not the one just added. Adding B to
			// A's group keeps A's ATB as the delta.
			_deltaSpeed = _members.Select(counter => counter.Owner).First().Parameter.GetAtb();
		}

		public void RemoveMember(SpeedCounter speedCounter)
		{
			_members.Remove(speedCounter);
			// The removed counter is placed back into a fresh single-member group.
			speedCounter.MakeSingleGroup();
			if (_members.Any())
				_deltaSpeed = _members.Select(counter => counter.Owner).First().Parameter.GetAtb();
		}
		
		public int GetCurrentSpeedForSync()
		{
			return _currentSpeed;
		}
		
		public int GetCurrentSpeed(SpeedCounter speedCounter)
		{
			if (speedCounter.Immobile)
				return 0;

			// Members other than the head, and any immobile counter, read a speed of 0.
			if (speedCounter == _members.First())
				return _currentSpeed;

			return 0;
		}

		public void UpdateSpeed()
		{
			// The speed is added only once per TurnNo. A second call in the same turn does
			// nothing.
			if (!_lastTurnNumber.HasValue ||
			    _lastTurnNumber.HasValue && Singleton<BattleManager>.I.TurnNo > _lastTurnNumber.Value)
			{
				_lastTurnNumber = Singleton<BattleManager>.I.TurnNo;
				_currentSpeed += _deltaSpeed;

				// Sort keys are rebuilt right before sorting, because Compare reads the cached
				// distances.
				if (_members.Count >= 2)
				{
					_comparer.RecalculateSortKeys(_members);
					_members.Sort(_comparer);
				}
			}
		}

		public void Reset()
		{
			_currentSpeed = 0;
		}

		public void AddSpeed(int speed)
		{
			_currentSpeed += speed;
		}

		private class SpeedCounterComparer : IComparer<SpeedCounter>
		{
			private Dictionary<SpeedCounter, float> _distances = new Dictionary<SpeedCounter, float>();
			
			public int Compare(SpeedCounter counter1, SpeedCounter counter2)
			{
				// bool.CompareTo puts false before true, so living owners sort ahead of dead ones.
				var value = counter1.Owner.IsDead.CompareTo(counter2.Owner.IsDead);
				if (value != 0) return value;

				// The arguments are swapped so that higher priority sorts first.
				value = counter2.Priority.CompareTo(counter1.Priority);
				if (value != 0) return value;

				// A smaller squared distance sorts first; a counter with no cached entry counts as
				// distance 0.
				var d1 = _distances.GetValueOrDefault(counter1);
				var d2 = _distances.GetValueOrDefault(counter2);
				value = d1.CompareTo(d2);
				return value;
			}

			public void RecalculateSortKeys(IEnumerable<SpeedCounter> counters)
			{
				_distances.Clear();
				foreach (var counter in counters)
				{
					var counter1Owner = counter.Owner;
					// First() throws unless the owner has at least one alive opponent.
					var nearestOpponent = counter1Owner.GetOpponents()
						.Alive()
						.OrderBy(c => counter1Owner.SqrDistanceFromTarget(c))
						.First();
					float distance1 = counter1Owner.SqrDistanceFromTarget(nearestOpponent);
					_distances[counter] = distance1;
				}
			}
		}
	}
}
