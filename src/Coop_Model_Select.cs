/*
 * Player-select packet telling the partner whether selection finished or was cancelled, and
 * carrying the party's character ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class Coop_Model_Select : Coop_Model_Base
{
  public Coop_Model_Select() { }

  /// <summary>
  /// Presets the PLAYER_SELECT type and the coop manager destination (1000); the caller fills in
  /// the selection fields.
  /// </summary>
  public Coop_Model_Select(CoopManager manager)
  {
    c = (int)PACKET_TYPE.PLAYER_SELECT;
    id = 1000;
  }

  /// <summary>
  /// キャラ選択終わっていたらtrue, falseならキャンセル.
  /// </summary>
  public bool sc;
  public bool SelectComplete { get { return sc; } set { sc = value; } }
  /// <summary>
  /// 相方がキャンセルしていたらtrue.
  /// </summary>
  public bool pc;
  public bool PartnerCancelled { get { return pc; } set { pc = value; } }

  /// <summary>
  /// パーティメンバーのキャラクターIDの配列
  /// </summary>
  public List<int> cids;
  public List<int> CharacterIds { get { return cids; } set { cids = value; } }
}
