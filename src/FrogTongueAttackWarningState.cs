/*
 * The warning half of the tongue attack. It turns the frog toward a direction built from Rotation,
 * shows a red 60-degree fan of radius 10 where the tongue will strike, waits one second and ends
 * the turn. FrogAI then orders the attack itself on the frog's next turn.
 */
using System.Collections;
using UnityEngine;

public class FrogTongueAttackWarningState : State<CharacterBase>
{
    public float Rotation;

    public Frog Owner { get { return (Frog)base.Owner; } }

    public override void OnEnter()
    {
        base.OnEnter();

        Owner.FreezeRigidbody();

        StartCoroutine(Phase1());
    }

    public override void OnExit()
    {
        Owner.StopRigidbody();
        Owner.UnfreezeRigidbody();

        base.OnExit();
    }

    IEnumerator Phase1()
    {
        // Rotating forward by Rotation degrees about the up axis gives the direction; for example,
        // 90 gives (1, 0, 0).
        var targetPoint = Quaternion.AngleAxis(Rotation, Vector3.up) * Vector3.forward;
        Owner.Animation.RotateToward(targetPoint);
        yield return Owner.LookAtPoint(targetPoint, 0.2f);

        Owner.FanArea.CentralAngle = 60f;
        Owner.FanArea.Radius = 10f;
        Owner.FanArea.Color = new Color(1f, 0f, 0f, 0.5f);
        Owner.FanArea.Show(false);

        yield return new WaitForSeconds(1f);

        Owner.Operator.ExecuteOperations(
            new CharacterStateOperation(),
            new FinishTurnOperation());
    }
}
