/*
 * Keeps user status panels up to date by fetching "/user/my" and then "/user/myext" and showing
 * both results in a portrait and a landscape FaceStatus. LoadAPIData counts one success after both
 * requests finish. Update calls Refresh every frame, and the isRequesting flag keeps a single pair
 * of requests in flight, with the next pair starting right after the previous one completes.
 */
using System;
using UnityEngine;

public class Menu_Face : EX2D_GUIController
{
    #region Member Variables
    private bool isRequesting = false;
    [SerializeField]
    private FaceStatus m_Status_Portlait = null;
    [SerializeField]
    private FaceStatus m_Status_Landscape = null;

    private MyModel m_MyModel = null;
    private MyExtModel m_MyExtModel = null;
    #endregion

    #region Overrides
    protected override void LoadAPIData()
    {
        ++m_ConnectCount;
        RequestModels( () => ++m_LoadSuccessCount );
    }

    /// <summary>
    /// The second request starts only inside the first one's callback, and onCompleted runs only
    /// after both responses are stored.
    /// </summary>
    private void RequestModels( Action onCompleted )
    {
        Singleton<HTTPRequest2>.I.RequestAPI<UserMyModel>(
            "/user/my",
            (mymodel) =>
            {
                this.m_MyModel = mymodel.my;

                Singleton<HTTPRequest2>.I.RequestAPI<UserMyExtModel>(
                    "/user/myext",
                    (myext) =>
                    {
                        this.m_MyExtModel = myext.myExt;

                        if (onCompleted != null)
                            onCompleted();
                    }
                );
            }
        );
    }

    protected override void OnLoadedData()
    {
        OnOrientationChanged(Singleton<OrientationManager>.I.CurrentMode);
        ReflectUserStatus();
    }

    public override void OnOrientationChanged(OrientationManager.Orientation orientation)
    {
    }

    public void ReflectUserStatus()
    {
        // Nothing happens until both models are stored; both orientation views are updated each
        // time, whatever the current orientation.
        if( m_MyModel != null && m_MyExtModel != null )
        {
            m_Status_Landscape.ReflectUserStatus( m_MyModel, m_MyExtModel );
            m_Status_Portlait.ReflectUserStatus( m_MyModel, m_MyExtModel );
        }
    }

    void Awake()
    {
    }
    #endregion

    void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        // isRequesting is cleared only in the completion callback, so a frame that comes while a
        // pair is pending returns at once.
        if( isRequesting ) return;
        isRequesting = true;

        RequestModels( () =>
        {
            ReflectUserStatus();
            isRequesting = false;
        });
    }
}
