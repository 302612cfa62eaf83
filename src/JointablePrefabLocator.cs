/*
 * When the located prefab instance is created, connects its Joint to the configured Rigidbody, or
 * to this object's own rigidbody when none is set; instances without a Joint are left alone.
 */
using UnityEngine;

public class JointablePrefabLocator : PrefabLocator
{
  [SerializeField] private Rigidbody bodyToConnect = null;

  /// <summary>
  /// インスタンスが作成されたとき
  /// </summary>
  protected override void OnInstanceCreated()
  {
    var joint = GetInstance<Joint>();
    if (joint == null) { return; }
    if (bodyToConnect != null)
    {
      joint.connectedBody = bodyToConnect;
    }
    else
    {
      joint.connectedBody = rigidbody;
    }
  }
}
