using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// スリング。ゴム紐の状態、撃つ方向と強さを持ち、状態が変わると RubberStateChanged で知らせる。
/// 状態は PlayerRubberStateOperation で変える。
/// </summary>
public class Sling : MonoBehaviour
{
	private RUBBER_STATE _rubberState = RUBBER_STATE.NONE;
	private Vector3 _shotDirection = Vector3.forward;

	public event EventHandler RubberStateChanged;

	public RUBBER_STATE RubberState {
		get { return _rubberState; }
	}

	/// <summary>
	/// The way the character is shot, opposite the pull.
	/// </summary>
	public Vector3 ShotDirection {
		get { return _shotDirection; }
	}

	/// <summary>
	/// The power as given by the input or an operation; the tutorial overwrites it.
	/// </summary>
	public float RawPower { get; set; }

	/// <summary>
	/// 0..1
	/// </summary>
	public float Power {
		get { return Mathf.Clamp01(RawPower); }
	}

	/// <summary>
	/// UPDATE, RELEASE and CANCEL follow only a PULL or an UPDATE, unless forced (operations from
	/// the network, which may come without the PULL before them). A cancel drops the power.
	/// </summary>
	public void ChangeRubberState(RUBBER_STATE rubberState, Vector3? direction, float? power, bool force)
	{
		bool pulling = _rubberState == RUBBER_STATE.PULL || _rubberState == RUBBER_STATE.UPDATE;
		if (!force && rubberState != RUBBER_STATE.PULL && !pulling) {
			return;
		}
		if (direction.HasValue) {
			_shotDirection = direction.Value;
		}
		if (power.HasValue) {
			RawPower = power.Value;
		}
		if (rubberState == RUBBER_STATE.CANCEL) {
			RawPower = 0f;
		}
		_rubberState = rubberState;

		if (RubberStateChanged != null) {
			RubberStateChanged(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Pulls the rubber toward direction with power, holds it for pullingTime seconds and
	/// releases it, through the character's operator, as a player's finger would.
	/// </summary>
	public void ShootAutomatically(Vector3 direction, float power, float pullingTime)
	{
		StartCoroutine(ShootAutomaticallyImpl(direction, power, pullingTime));
	}

	IEnumerator ShootAutomaticallyImpl(Vector3 direction, float power, float pullingTime)
	{
		var opr = GetComponent<StageObjectBase>().Operator;
		opr.ExecuteOperations(
			new PlayerRubberStateOperation() { RubberState = RUBBER_STATE.PULL, Direction = direction, Power = power },
			new PlayerRubberStateOperation() { RubberState = RUBBER_STATE.UPDATE, Direction = direction, Power = power });

		yield return new WaitForSeconds(pullingTime);

		opr.ExecuteOperations(
			new PlayerRubberStateOperation() { RubberState = RUBBER_STATE.RELEASE, Direction = direction, Power = power });
	}
}
