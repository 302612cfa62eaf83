/*
 * Plans the bull's turn: it casts the bull's ray at the walls, steps back Radius along the bull's
 * forward from the hit point, and hands that point to the operator as the charge target.
 */
using UnityEngine;

public class BullAI : MonoBehaviour, ICharacterAI
{
    public void Play()
    {

        Vector3 intersectionPoint;
        AIUtil.IntersectsWithWall(_owner.GetRay(), out intersectionPoint);

        Vector3 targetPoint = intersectionPoint - _owner.CacheTrans.forward * _owner.Radius;

        _owner.Operator.ExecuteOperations(new BullSkillAttackOperation() { TargetPoint = targetPoint });
    }

    private void Awake()
    {
        _owner = UnityUtils.GetComponent<Bull>(this, true);
    }
    
    private Bull _owner;
}
