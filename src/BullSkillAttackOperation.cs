/*
 * Carries the world point where the bull's charge should end, from BullAI to BullOperator.
 */
using UnityEngine;

public class BullSkillAttackOperation : Operation
{
    public Vector3 TargetPoint;
}
