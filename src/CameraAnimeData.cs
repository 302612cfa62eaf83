/*
 * Asset holding an animation object, a list of animation event keys and a target object; OnSave
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CameraAnimeData : ScriptableObject{
    [SerializeField]
    public GameObject m_animeFbx = null; // カメラアニメファイル
    [SerializeField]
    public List<AnimationEvent> m_keyList = null; // イベントキー
    [SerializeField]
    public GameObject m_target = null; // ターゲットになるオブジェクト

    public void OnSave()
    {
    }
}
