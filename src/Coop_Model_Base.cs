using UnityEngine;

[System.Serializable]
public class Coop_Model_Base
{
  #region Public Constants

  public enum CLIENT_TYPE
  {
    NONE = 0,
    ANDROID,
    IOS
  }

  public enum DEST_OBJECT_ID
  {
    ERROR_ID = -1,

    // CoopManagerオブジェクトのInstance id
    COOP_MANAGER_ID = 1000,
    GIMMICK_START_ID = 2000,
  }
  #endregion Public Constants

  #region Public Variables

  /// <summary>
  /// 送信側ユーザーのUser Unique ID
  /// </summary>
  public string f;
  /// <summary>
  /// 受信側ユーザーのUser Unique ID
  /// </summary>
  public string t;


  /// <summary>
  /// 送信先ゲームオブジェクトのInstance ID
  /// </summary>
  public int id = -1;

  /// <summary>
  /// パケットの種類
  /// </summary>
  public int c;
  public PACKET_TYPE packet_type
  {
    get { return (PACKET_TYPE)c; }
    set { c = (int)value; }
  }

  /// <summary>
  /// ターン数
  /// </summary>
  public int tn = -1;
  public int turn_no
  {
    get { return tn; }
    set { tn = value; }
  }

  /// <summary>
  /// パケットのシーケンス番号
  /// </summary>
  public int s;
  public int sequence_no
  {
    get { return s; }
    set { s = value; }
  }

  public string rpc;
  public bool r;

  public bool IsResent
  {
    get { return r; }
    set { r = value; }
  }
  public float lt;
  public float lastTime
  {
    get { return lt; }
    set { lt = value; }
  }

  public int ct;

  public string apv;

  public int u;
  public int uniqueId
  {
    get { return u; }
    set { u = value; }
  }



  #endregion Public Variables

  #region Public Functions

  static public int GetClientType()
  {
#if UNITY_IPHONE && !UNITY_EDITOR
    return (int)CLIENT_TYPE.IOS;
#else
    return (int)CLIENT_TYPE.ANDROID;
#endif
  }

  public string Serialize(System.Type type)
  {
    return JSONSerializer.Serialize(this, type);
  }

  public string Serialize<T>() where T : Coop_Model_Base
  {
    return Serialize(typeof(T));
  }

  public string from_user_id { get { return f; } set { f = value; } }
  public string to_user_id { get { return t; } set { t = value; } }
  public int dest_object_id { get { return id; } set { id = value; } }
  public override string ToString()
  {
    return string.Format("Packet#{0}({1}) from user `{2}' to object `{3}' of user `{4}'",
      sequence_no, packet_type, from_user_id, dest_object_id, to_user_id);
  }
  #endregion Public Functions
}
