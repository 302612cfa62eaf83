/*
 * Each LateUpdate, while a chase target exists, aims the NewBattleCamera on this object at the
 * target's position plus an offset, then has it rebuild its transform.
 */
using UnityEngine;

public class ChaseCameraController : MonoBehaviour
{
    public float? Distance;

    NewBattleCamera _targetCamera;

    public Transform ChasingTarget;
    public Vector3 ChasingTargetOffset;

    void Awake()
    {
        _targetCamera = GetComponent<NewBattleCamera>();
    }

    void LateUpdate()
    {
        if (ChasingTarget)
        {
            _targetCamera.TargetPoint = ChasingTarget.position + ChasingTargetOffset;

            // A null Distance leaves the camera's own distance as it is.
            if(Distance != null)
            {
                _targetCamera.Distance = Distance.Value;
            }

            _targetCamera.UpdateTransform();
        }
    }
}
