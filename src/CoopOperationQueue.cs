/*
 * Publishes the most recently awakened CoopOperationQueue component through the static SharedQueue
 * property.
 */
using UnityEngine;

public class CoopOperationQueue : OperationQueue
{
  private static CoopOperationQueue _sharedQueue;
  public static  CoopOperationQueue  SharedQueue    { get { return _sharedQueue; } }
  
  private void Awake()
  {
    _sharedQueue = GetComponent<CoopOperationQueue>();
  }
}
