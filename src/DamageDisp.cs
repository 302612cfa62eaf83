/*
 * Pops up a damage number on the GUI that bounces above a world position and then squashes away.
 * Disp sets the text, gives the number an upward velocity, and starts an iTween scale-in plus a
 * coroutine that scales it out and deactivates it. UpdatePosition places the number in viewport
 * space, either straight from a viewport point or from a world point plus the bounce offset.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(exSpriteFont))]
public class DamageDisp : MonoBehaviour
{
    private exSpriteFont m_CacheSpriteFont;
    private exViewportPosition m_CacheViewportPosition;

    public Vector2 MinViewport;
    public Vector2 MaxViewport;

    Vector3 m_offset = Vector3.zero;
    Vector3 m_offsetVelocity = Vector3.zero;

    [SerializeField]
    float m_Offset_Y = 0.05f;

    void Awake()
    {
        m_CacheSpriteFont = GetComponent<exSpriteFont>();
        if (m_CacheSpriteFont != null)
        {
            m_CacheSpriteFont.renderCamera = Singleton<GUIManager>.I.GUICamera;
        }
        m_CacheViewportPosition = GetComponent<exViewportPosition>();
        // Starts inactive; Disp activates it.
        this.gameObject.SetActive(false);
    }

    public void UpdatePosition(Vector2 view_pos)
    {
        m_CacheViewportPosition.x = view_pos.x;
        m_CacheViewportPosition.y = view_pos.y + m_Offset_Y;
    }
    public void UpdatePosition(Vector3 pos)
    {
        // Simple gravity: Disp's upward speed of 5 against 9.8 per second squared peaks about 1.28
        // units up and returns after about 1 s; the offset is then zeroed so the number rests on
        // pos.
        if (m_offset.y <= 0.0f &&
            m_offsetVelocity.y < 0.0f)
        {
            m_offset = Vector3.zero;
            m_offsetVelocity = Vector3.zero;
        }
        else
        {
            m_offsetVelocity.y += -9.8f * Time.deltaTime;
            m_offset += m_offsetVelocity * Time.deltaTime;
        }
        var view_pos = Singleton<BattleManager>.I.BattleCamera.camera.WorldToViewportPoint(pos + m_offset);
        // Clamping keeps the number inside the Min/Max viewport box even when pos is off screen.
        view_pos.x = Mathf.Clamp(view_pos.x, MinViewport.x, MaxViewport.x);
        view_pos.y = Mathf.Clamp(view_pos.y, MinViewport.y, MaxViewport.y);
        m_CacheViewportPosition.x = view_pos.x;
        m_CacheViewportPosition.y = view_pos.y + m_Offset_Y;
    }

    public void Disp(int damage)
    {
        if (m_CacheSpriteFont == null)
        {
            return;
        }
        m_offset = Vector3.zero;
        m_offsetVelocity = Vector3.up * 5.0f;

        this.gameObject.SetActive(true);
        m_CacheSpriteFont.text = damage.ToString();
        transform.localScale = Vector3.zero;

        iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
        StartCoroutine(UpdateSprite());
    }

    private IEnumerator UpdateSprite()
    {
        yield return new WaitForSeconds(0.8f);

        // After 0.8 s the number squashes to zero width and four times height over 0.15 s; iTween
        // then calls OnCompleteRemove by name to deactivate it.
        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 0f, "y", 4f, "time", 0.15f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteRemove"));
    }

    private void OnCompleteRemove()
    {
        this.gameObject.SetActive(false);
    }
}
