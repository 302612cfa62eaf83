/*
 * Holds inspector settings for quest balloons: the balloon prefab, the parent of the locators, an
 * auto-open flag, gizmo drawing options and a free-form multiline parameter text. The class has no
 * methods.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


/// <summary>
/// クエスト吹き出し設定データ
/// </summary>
public class QuestBalloonSetter : MonoBehaviour
{
    // 吹き出し.Prefab
    public ListItemQuestBalloon m_BalloonPrefab;

    // 吹き出しArtを参照する(Transform名=サーバID)
    public Transform m_BalloonLocatorParent;

    // 再生中の吹き出しリスト.
    private List<GameObject> m_BalloonList = new List<GameObject>();

    // テスト用、データ取得生成のタイミング取り自動化用
    // 通常クエストにあるAppearCategoryDataの設定が終わったタイミングで、同様のタイミング取り自動化
    public bool m_isOpenAutomaticaly = false;

    /// <summary>
    /// Serializable, so Unity shows and saves this nested group inside m_Gizmo.
    /// </summary>
    [Serializable]
    public class GizmoSetting
    {
        public bool m_IsDrawPlaying = false;
        public bool m_IsEnable = true;
        public bool m_IsWireBalloon = false;
        public Color m_GizmoBalloonColor = Color.white;
    }

    // Gizmoの設定
    public GizmoSetting m_Gizmo;


    // データ
    [Multiline]
    public string m_Params;
}
