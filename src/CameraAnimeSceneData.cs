/*
 * Asset for one scene: an ordered list of camera cuts and the action table the player uses to turn
 * event names into messages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 一つのシーンのデータ
[System.Serializable]
public class CameraAnimeSceneData : ScriptableObject
{
    [SerializeField]
    public OrderingActionTable m_orderingActionTable;

    [SerializeField]
    public List<CameraAnimeCut> m_cameraAnimeList = new List<CameraAnimeCut>();

    public List<CameraAnimeCut> cameraAnimeList
    {
        get { return m_cameraAnimeList; }
        set { m_cameraAnimeList = value; }
    }

    public CameraAnimeCut GetDataList(int id)
    {
        // Only the upper bound is checked; the null returned past the end is what stops playback
        // in the player.
        if (id < m_cameraAnimeList.Count)
        {
            return m_cameraAnimeList[id];
        }
        return null;
    }

    public void CopyFrom(CameraAnimeSceneData src)
    {
        // Assigns the list reference, so both assets then share the same list.
        m_cameraAnimeList = src.cameraAnimeList;
        m_orderingActionTable = src.m_orderingActionTable;
    }

    public CameraAnimeCut AddDataList(string name)
    {
        var _cut = new CameraAnimeCut();
        _cut.m_name = name;
        m_cameraAnimeList.Add(_cut);
        return _cut;
    }
}
