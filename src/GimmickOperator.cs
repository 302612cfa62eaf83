/*
 * Runs damage and kill operations on the stage gimmick attached to the same object; the two
 * operation classes carry the attacker and, for damage, the amount.
 */
using UnityEngine;

public class GimmickOperator : Operator
{
	public StageGimmickBase Owner;

	private void Awake ()
	{
		Owner = GetComponent<StageGimmickBase> ();
	}

	/// <summary>
	/// Returns true when one of the two gimmick operations was handled, and false for any other
	/// operation type.
	/// </summary>
	protected override bool ExecuteOperation (Operation operation)
	{
		if (operation is GimmickDamageOperation) {
			DirectDamage ((GimmickDamageOperation)operation);
			return true;
		} else if (operation is GimmickKillOperation) {
			Kill ((GimmickKillOperation)operation);
			return true;
		} else {
			return false;
		}
	}

	private void DirectDamage (GimmickDamageOperation operation)
	{
		Owner.DamageByDairectDamage (operation.attacker, operation.damage);		
	}

	private void Kill (GimmickKillOperation operation)
	{
		Owner.Kill (operation.attacker);		
	}
}

public class GimmickDamageOperation : Operation
{
	public CharacterBase attacker;
	public int damage;
}

public class GimmickKillOperation : Operation
{
	public CharacterBase attacker;
}
