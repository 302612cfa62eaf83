/*
 * A ScriptableObject holding a list of OrderingActions. The indexer looks up an action's message
 * list by name, and CopyFrom takes another table's actions.
 */
using UnityEngine;
using System.Collections.Generic;


//----------------------------------------------------------------------------
// ランタイムでも参照するActionTable.
//----------------------------------------------------------------------------

[System.Serializable]
public class OrderingActionTable : ScriptableObject
{
  //--------------------------------------------------------------------------
  public List<OrderingAction> actionList
  {
    get { return _actionList; }
    set { _actionList = value; }
  }

  public void CopyFrom(OrderingActionTable src)
  {
    // The list itself is new, but the OrderingAction objects are shared, so editing an action
    // changes it in both tables.
    _actionList = new List<OrderingAction>(src.actionList);
  }


  //--------------------------------------------------------------------------

  [SerializeField]
  private List<OrderingAction> _actionList = new List<OrderingAction>();


  //--------------------------------------------------------------------------

  // 名前からアクションの命令メッセージリストを返す. ない場合は null を返す

  public List<string> this[string name]
  {
    get
    {
      foreach (var act in _actionList)
      {
        // When names repeat, the first action in list order wins.
        if (act.name == name)
          return act.messageList;
      }
      return null;
    }
  }
};
