/*
 * A named list of message names. The constructor splits text into one name per line, and OnExec
 * sends each name to the target through SendMessage with a string value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


//----------------------------------------------------------------------------

[System.Serializable]
public class OrderingAction
{
  public OrderingAction(string message_list)
  {
    // Converting CRLF to LF first stops Windows line ends from leaving '\r' on names; "a\r\nb"
    // gives "a" and "b".
    m_messageList = new List<string>(message_list.Replace("\r\n", "\n").Split('\n'));
  }


  public string name
  {
    set { m_name = value; }
    get { return m_name; }
  }

  public List<string> messageList
  {
    set { m_messageList = value; }
    get { return m_messageList; }
  }

  public string messageSingleString
  {
    get
    {
      string str = string.Empty;
      foreach (string item in m_messageList)
      {
        str += item;
        // A newline is placed between entries but not after the last one: ["a","b"] becomes
        // "a\nb".
        if (item != m_messageList[m_messageList.Count - 1])
          str += '\n';
      }
      return str;
    }
  }

  void OnExec(GameObject target, string value)
  {
    if (target != null)
    {
      foreach (string item in m_messageList)
        target.SendMessage(item, value);
    }
  }


  [SerializeField]
  private string m_name = string.Empty;
  [SerializeField]
  private List<string> m_messageList = new List<string>();
};
