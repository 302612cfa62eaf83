/*
 * An asset listing clip entries, each with a frame range, a loop flag and root stabilisation
 * settings.
 */
using System;
using UnityEngine;


public class MotionSplitParam : ScriptableObject
{
  public enum BaseUpon_Position : int
  {
    /// <summary>
    /// Serialized fields store these ints, so renumbering changes the meaning of saved assets.
    /// </summary>
    Original = 0,
    CenterOfMass = 1,
    Feet = 2,
  }


  public enum BaseUpon_Rotation : int
  {
    Original = 0,
    BodyOrientation = 1,
  }


  //
  //  Inner classes
  //

  [Serializable]
  public class InnerParam
  {
    public string m_Name;
    public int m_StartFrame;
    public int m_EndFrame;
    public bool m_LoopPose;
    //安定化
    public RootTransformRotation m_RootTransformRotation;
    /// <summary>
    /// Vertical and horizontal root position each carry their own bake flag and basis.
    /// </summary>
    public RootTransformPosition m_RootTransformPosition_Y;
    public RootTransformPosition m_RootTransformPosition_XZ;
  }


  [Serializable]
  public class RootTransformRotation
  {
    public bool m_BakeIntoPose;
    public MotionSplitParam.BaseUpon_Rotation m_BaseUpon;
  }


  [Serializable]
  public class RootTransformPosition
  {
    public bool m_BakeIntoPose;
    public MotionSplitParam.BaseUpon_Position m_BaseUpon;
  }


  /// <summary>
  /// Each element of m_Clip is one entry stored in the asset.
  /// </summary>
  [SerializeField]
  public MotionSplitParam.InnerParam[] m_Clip;
}
