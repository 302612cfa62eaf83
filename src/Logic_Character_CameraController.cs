/*
 * Holds a set of camera targets. While dolly is on and the set is non-empty, each LateUpdate hands
 * the set to the battle camera's UpdateDolly along with the owner's camera distance. Targets are
 * cleared at every turn start and turn end, and when dolly stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カメラのコントロールに関するAIです
/// </summary>
public class Logic_Character_CameraController : Logic_Character_Base, ITurnChangeHandler, IComponentInterface
{
	bool doUpdateDolly = false;
	HashSet<StageObjectBase> cameraTargets = new HashSet<StageObjectBase>();
	
	public override void Init (CharacterParameter chara)
	{
	
	}
		
	public NewBattleCamera BattleCam 
	{
		get {
			return Singleton<BattleManager>.I.BattleCamera;
		}
	}
	
	public HashSet<StageObjectBase> CameraTargets {
		get { return cameraTargets; }
	}
	
	public void StartDolly()
	{
		doUpdateDolly = true;
	}
	
	public void StopDolly()
	{
		doUpdateDolly = false;
		ClearTargets();
	}
	
	void LateUpdate()
	{
		if (cameraTargets.Count == 0)
			return;
		
		if (doUpdateDolly) {
			UpdateDolly();
		}
	}
	
	void UpdateDolly()
	{
		// Fallback distance used when no owner is set.
		float distance = 5f;
		
		if (Owner != null) {
			distance = Owner.CameraDistance;
		}
		
		BattleCam.UpdateDolly(cameraTargets, Owner, distance);
	}
	
	public void AddTarget(StageObjectBase target)
	{
		cameraTargets.Add(target);
	}
	
	void RemoveTarget(StageObjectBase target)
	{
		cameraTargets.Remove(target);
	}
	
	public void ClearTargets()
	{
		cameraTargets.Clear();
	}
	
	public System.Collections.IEnumerator OnTurnStart ()
	{
		ClearTargets();
		yield break;
	}

	public System.Collections.IEnumerator OnTurnEnd ()
	{
		ClearTargets();
		yield break;
	}

	public void LockUserOperation()
	{
		BattleCam.ComponentCache.GetComponent<InputCameraController>(true).InputLocker.Lock(this);
	}
	
	public void UnlockUserOperation()
	{
		BattleCam.ComponentCache.GetComponent<InputCameraController>(true).InputLocker.Lock(false);
	}
	
	public void UpdateCameraTargets(IEnumerable<StageObjectBase> targets)
	{
		// Copies the targets, so the caller's collection stays separate from this one.
		cameraTargets = new HashSet<StageObjectBase>(targets);
	}
	
	public void UpdateCameraTargets(HashSet<StageObjectBase> targets)
	{
		// Stores the caller's set itself, so later changes by either side, including ClearTargets,
		// affect both. Passing a HashSet picks this overload rather than the copying one.
		cameraTargets = targets;
	}
}
