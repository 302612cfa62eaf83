/*
 * Runs a scripted camera sequence for a skill. Play switches BattleManager to the event camera and
 * starts a coroutine that orbits the skill camera around the owner, shows a short close-up, orbits
 * again, and then switches back to the battle camera. Start must have run so that the skill camera
 * is cached. If no EventParameter is assigned, Play only resets the timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// Kp§//
/// </summary>
public class SkillControll : MonoBehaviour
{
    /// <summary>
    /// oGìp.
    /// </summary>
    private CharacterBase m_Owner;
    private int m_TotalDamage;
    private SkillCamera m_EventCamera;
    
    [SerializeField]
    private float m_Timer;

    [SerializeField]
    private EventParameter m_EventParam;
    public float hoge_x = 0.7f;
    public float hoge_y = 0.6f;
    public float hoge_z = 0.8f;

    void Start()
    {
        m_EventCamera = Singleton<BattleManager>.I.SkillCamera;
    }

    public void Play(CharacterBase owner, int total_damage)
    {
        m_Timer = 0;

        if (m_EventParam == null)
        {
            return;
        }
        // oÝè
        m_Owner = owner;

        // JAðCxgÉ¶¬·éB
        Singleton<BattleManager>.I.ChangeCamera(BattleManager.CAMERA.EVENT);
        // Cxgîñðæ¾.
        StartCoroutine(UpdateEvent());
    }

    IEnumerator UpdateEvent()
    {
        // Waiting on the nested coroutine delays the switch back to the battle camera until the
        // whole sequence has finished.
        yield return StartCoroutine(StartEvent(m_EventParam.StartCameraType));
        Singleton<BattleManager>.I.ChangeCamera(BattleManager.CAMERA.BATTLE);
    }

    /// <summary>
    /// JAðæžµÄNJSEU.
    /// </summary>
    IEnumerator StartEvent(EventParameter.EVENT_START_CAMERA_TYPE type)
    {
        yield return StartCoroutine(UpdateStartCameraA());

        // Waits one frame, then UpdateEvent returns to the battle camera.
        while (true)
        {
            yield return null;
            break;
        }
    }

    /// <summary>
    /// JAAÌXV.
    /// </summary>
    private IEnumerator UpdateStartCameraA()
    {
        var owner_right = m_Owner.CacheTrans.right;
        var owner_up = m_Owner.CacheTrans.up;
        var owner_forward = m_Owner.CacheTrans.forward;

        var camera_timer = 0f;
        var done = true;
        var camera_move_speed = 42f;

        var rotation_y = .0f;

        // The offset is built from the owner's own axes, so the camera starts to the owner's left,
        // slightly above it and in front of it, whichever way the owner faces.
        var diff_vec = owner_right * -1.7f + owner_up * 0.4f + owner_forward * 1.3f;

        // The look-at point is one unit above the owner and is captured once, so the camera does
        // not follow the owner if it moves during the sequence.
        m_EventCamera.Lookat = m_Owner.CacheTrans.position + Vector3.up * 1f;
        m_EventCamera.CacheTrans.position = m_EventCamera.Lookat + diff_vec;

        while (done)
        {
            camera_timer += Time.deltaTime;
            if (camera_timer >= 0.9f)
            {
                done = false;
            }
            // At 42 degrees per second, the first 0.9 seconds turn the offset about 38 degrees
            // around the vertical axis.
            rotation_y -= camera_move_speed * Time.deltaTime;

            m_EventCamera.CacheTrans.position = m_EventCamera.Lookat + Quaternion.AngleAxis(rotation_y, Vector3.up) * diff_vec;

            yield return null;
        }

        

        // A fixed close-up in front of the owner is held for 0.4 seconds, and camera_timer does
        // not advance during this wait.
        m_EventCamera.CacheTrans.position = m_EventCamera.Lookat + owner_forward * 1.4f + owner_up * 0.33f + owner_right*0.4f;
        yield return new WaitForSeconds(0.4f);
        m_Timer += 0.4f;
        done = true;
        // camera_timer resumes from about 0.9, so the second orbit lasts about 1.1 seconds,
        // roughly 46 more degrees, continuing from the angle where the first orbit stopped.
        while (done)
        {
            camera_timer += Time.deltaTime;
            if (camera_timer >= 2.0f)
            {
                done = false;
            }
            rotation_y -= camera_move_speed * Time.deltaTime;

            m_EventCamera.CacheTrans.position = m_EventCamera.Lookat + Quaternion.AngleAxis(rotation_y, Vector3.up) * diff_vec;

            yield return null;
        }


    }

}
