/*
 * Plays a scene's camera cuts in order on a camera. Each cut instantiates one of its animated
 * objects, Update copies that object's pose and scale-encoded lens values onto the camera every
 * frame and fires the cut's timed events, and when the clip stops the next cut starts. Play first
 * records the camera's transform and lens settings, and OnDestroy puts them back unless that was
 * switched off. Past the last cut nothing plays, and AutoDestroy then removes the component.
 */
using UnityEngine;
using System.Collections.Generic;

class CameraAnimePlayer : MonoBehaviour{

    public bool AutoDestroy = false;

    [SerializeField]
    private Camera m_targetCamera = null; // 映す視点
    [SerializeField]
    private CameraAnimeSceneData m_sceneData;

    // 再生中のカメラアニメーション情報
    private GameObject m_currentData;               // 現在再生中のオブジェクト
    private GameObject m_eventTarget = null;        // イベントを呼ぶ場所
    private int m_currentPlayStepID;
    private Transform m_animeParent = null;

    // やけくそで簡単に退避
    private Vector3 m_backupPosition = Vector3.zero;
    private Quaternion m_backupRotation = Quaternion.identity;
    private Vector3 m_backupScale = Vector3.one;
    private float m_backupNear = 0.0f;
    private float m_backupFar = 0.0f;
    private float m_backupFov = 0.0f;
    private bool m_isReturnBackCameraTransform = true;

    public CameraAnimeSceneData sceneData
    {
        get{ return m_sceneData;}
        set{ m_sceneData = value;}
    }

    public GameObject eventTarget
    {
        get{ return m_eventTarget; }
        set{ m_eventTarget = value; }
    }

    public bool isReturnBackCameraTransform
    {
        set { m_isReturnBackCameraTransform = value; }
    }
    
    public Transform animeParent
    {
        set { m_animeParent = value; }
    }
    
    /// <summary>
    /// Clip time seen on the previous frame; with the current time it bounds the window in which
    /// events fire.
    /// </summary>
    private float m_playTimeOld = 0;

    public CameraAnimeCut GetCurrentCut()
    {
        if(m_sceneData!=null)
        {
            return m_sceneData.GetDataList(m_currentPlayStepID);
        }

        return null;
    }

    private GameObject CreateCurrentAnimeObj()
    {
        var _cut = GetCurrentCut();
        if (_cut != null)
        {
            // Random.Range with ints excludes the upper bound, so any entry can be picked and the
            // list must not be empty.
            var _fbx = _cut.m_dataList[Random.Range(0, _cut.m_dataList.Count)];
            var _current = (GameObject)Instantiate(_fbx);

            if (m_animeParent != null)
            {
                _current.transform.parent = m_animeParent;
            }
            // Switching the event list and zeroing the previous time together make the new cut's
            // events count from time 0.
            m_currentCutEventList = _cut.m_eventList;
            m_playTimeOld = 0;
            return _current;
        }
        return null;
    }

    List<CameraAnimeCut.Event> m_currentCutEventList = null;
    private GameObject CreateNextAnimeObj()
    {
        // Past the last cut GetDataList returns null, so m_currentData becomes null and playback
        // ends.
        m_currentPlayStepID += 1;
        return CreateCurrentAnimeObj();
    }

    void Awake()
    {
        // Replaces any serialized camera with the first Camera on this object or its children.
        m_targetCamera = GetComponentInChildren<Camera>();
    }

    void Start()
    {
    }

    /// <summary>
    /// Play must run before the component is destroyed, or OnDestroy restores the field defaults
    /// instead of real camera values.
    /// </summary>
    public void Play(int start_cut_index = 0)
    {
        m_backupPosition = m_targetCamera.transform.position;
        m_backupRotation = m_targetCamera.transform.rotation;
        m_backupScale = m_targetCamera.transform.localScale;
        m_backupNear = m_targetCamera.nearClipPlane;
        m_backupFar = m_targetCamera.farClipPlane;
        m_backupFov = m_targetCamera.fieldOfView;

        // アニメーションを再生させる
        m_currentPlayStepID = start_cut_index;
        m_currentData = CreateCurrentAnimeObj();
        return;
    }

    void Update()
    {
        if (m_currentData != null)
        {
             // アニメーションでカメラ移動を行う
            m_targetCamera.transform.position = m_currentData.transform.position;
            // Turns the object's orientation half a turn about Y to give the camera's facing.
            m_targetCamera.transform.rotation = m_currentData.transform.rotation * Quaternion.Euler(0, 180, 0);
            // 以下は拡張データ x=near,y=far,z=fov
            m_targetCamera.camera.nearClipPlane = m_currentData.transform.localScale.x;
            m_targetCamera.camera.farClipPlane  = m_currentData.transform.localScale.y;
            m_targetCamera.camera.fieldOfView   = m_currentData.transform.localScale.z;
 
            Animation _anime = m_currentData.GetComponent<Animation>();
            AnimationState currentPlayState = _anime[_anime.clip.name];
            float playTime = currentPlayState.time;
            // イベントを再生
            if (m_currentCutEventList != null && m_eventTarget != null)
            {
                if(m_currentCutEventList.Count > 0)
                {
                    // When the clip time went backwards, as on a loop or rewind, no events fire
                    // that frame.
                    if (playTime >= m_playTimeOld)
                    {
                        foreach(CameraAnimeCut.Event _evt in m_currentCutEventList)
                        {
                            // The window is half-open: with old 0.5 and now 0.6, an event at 0.5
                            // fires and one at 0.6 waits for the next frame.
                            if(m_playTimeOld <= _evt.time && _evt.time < playTime)
                            {

                                // The action name selects a list of message names from the scene's
                                // table, and each is sent to eventTarget with the event's arg,
                                // ignoring missing receivers.
                                var removeActionList = m_sceneData.m_orderingActionTable[_evt.action];
                                if (removeActionList != null)
                                {
                                    foreach(string orderingAction in removeActionList)
                                    {
                                        m_eventTarget.SendMessage(orderingAction, _evt.arg, SendMessageOptions.DontRequireReceiver);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reset to 0 whenever a new cut object is created.
            m_playTimeOld = playTime;

            // 終了
            if (!_anime.IsPlaying(_anime.clip.name))
            {
                // The finished object is destroyed before the next cut's object is created.
                Destroy(m_currentData);
                PlayNextAnime();
            }

        }
        else
        {
            // Destroy(this) removes only this component, running OnDestroy and its camera restore;
            // this branch is also reached before Play is called.
            if(AutoDestroy)
                Destroy(this);
        }
    }

    void PlayNextAnime()
    {
        m_currentData = CreateNextAnimeObj();
    }

    public GameObject GetCurrentAnimeObj()
    {
        return m_currentData;
    }

    public bool IsPlaying { get { return m_currentData != null; } }

    void OnGUI()
    {
    }

    void LateUpdate()
    {
    }

    void OnDestroy()
    {
        if (m_currentData != null)
        {
            Destroy(m_currentData);
            m_currentData = null;
        }
        // バックアップデータを適用する
        if (m_isReturnBackCameraTransform)
        {
            m_targetCamera.transform.position = m_backupPosition;
            m_targetCamera.transform.rotation = m_backupRotation;
            m_targetCamera.transform.localScale = m_backupScale;
            m_targetCamera.nearClipPlane = m_backupNear;
            m_targetCamera.farClipPlane = m_backupFar;
            m_targetCamera.fieldOfView = m_backupFov;
        }
    }
}
