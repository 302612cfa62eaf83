/*
 * Draws a ring under a unit and fills it according to the unit's HP, feeding a normalized ratio
 * into the material's _HPRatio property. Create instantiates the prefab, parents it and starts it
 * empty. Sync subscribes to a unit's HP and max-HP events, which call SetHP to tween the ratio.
 * Each LateUpdate turns the ring's yaw toward the battle camera, places it from the parent's
 * position and sizes it to the parent's sphere collider.
 */
using System;
using System.Linq;
using UnityEngine;

public static class LivedExtensions {
	public static float GetNormalizedHP(this ILived lived) {
		// Casting both values to float keeps fractions: HP 30 of MaxHP 120 gives 0.25. With MaxHP
		// 0, float division gives infinity or NaN instead of throwing.
		return (float)lived.HP / (float)lived.MaxHP;
	}
}

public class HPRing : MonoBehaviour {
    public const float ANIMATION_TIME = 0.8f;
    private const string PREFAB_PATH = "Prefabs/Battle/UI/HpRing";
    [SerializeField]
    private GameObject m_RingObject;
    [SerializeField]
    private exSprite frameSprite;

    private Material m_RingMaterial;
    private Transform m_CacheTrans;

    public bool FitForCollider = true;

    private ILived _syncedObj;
    private SphereCollider _parentCollider;

    /// <summary>
    /// Holds the ratio currently shown. Each tween step writes it, so a new tween starts from
    /// wherever the previous one was cut off.
    /// </summary>
    private float _prevHP;

    /// <summary>
    /// Creates an instance of ring with the specified parent, position, scale, and initial color.
    /// </summary>
    public static HPRing Create(Transform parent, Vector3 position, float scale, Color color) {
        UnityEngine.Object prefab = Resources.Load(PREFAB_PATH);
        HPRing ring = ((GameObject)Instantiate(prefab)).GetComponentInChildren<HPRing>();
        // m_CacheTrans must already be set here by Awake, which Unity runs inside Instantiate when
        // the instance is active.
        ring.m_CacheTrans.parent = parent;
        ring.m_CacheTrans.localPosition = position;
        ring.m_CacheTrans.localScale = Vector3.one * scale;
        ring._parentCollider = parent.GetComponent<SphereCollider>();
        ring._prevHP = 0f;
        // Starting from 0, SetHP(0) becomes a tween toward -0.01.
        ring.SetHP(0f);
        ring.SetColor(color);
        return ring;
    }

    void Awake() {
        m_RingMaterial = m_RingObject.renderer.material;
        m_CacheTrans = transform;
    }

    public void SetColor(Color color) {
        m_RingMaterial.color = color;

        frameSprite.color = color;
        frameSprite.Commit();
    }

    public void Sync(ILived syncedObj) {
        // Unsubscribing from the previous unit first keeps the ring from following two units at
        // once.
        if (_syncedObj != null) {
            _syncedObj.MaxHPChanged -= HPChanged;
            _syncedObj.HPChanged -= HPChanged;
        }
        _syncedObj = syncedObj;
        _syncedObj.MaxHPChanged += HPChanged;
        _syncedObj.HPChanged += HPChanged;
    }

    private void HPChanged(object sender, System.EventArgs e) {
        ILived lived = (ILived)sender;
        // Both events recompute the ratio from the sender's current HP and MaxHP, so a max-HP
        // change also rescales the fill.
        SetHP(lived.GetNormalizedHP());
    }

    void LateUpdate() {
        Vector3 normalized = Vector3Utils.ProjectOnPlane(Singleton<BattleManager>.I.BattleCamera.CachedTransform.position - m_CacheTrans.position, Vector3.up).normalized;
        // The direction to the camera is flattened onto the horizontal plane and turned 90 degrees
        // about up. Only the resulting yaw is kept, so pitch and roll stay zero.
        Quaternion q = Quaternion.LookRotation(normalized) * Quaternion.AngleAxis(90f, Vector3.up);
        m_CacheTrans.rotation = Quaternion.Euler(0f, q.eulerAngles.y, 0f);
        m_CacheTrans.position = Vector3Utils.YReplacedBy(m_CacheTrans.parent.position, 0.01f);
        if (FitForCollider) {
            if ((bool)_parentCollider) {
                // The ring's diameter matches the collider: radius 0.5 gives scale 1 on x and z,
                // with y kept at 1.
                m_CacheTrans.localScale = new Vector3(_parentCollider.radius * 2f, 1f, _parentCollider.radius * 2f);
            } else {
                Debug.LogWarning("Parent's sphere collider not found.", this);
                m_CacheTrans.localScale = Vector3Utils.YReplacedBy(m_CacheTrans.localScale, 1f);
            }
        } else {
            m_CacheTrans.localScale = Vector3Utils.YReplacedBy(m_CacheTrans.localScale, 1f);
        }
    }

    public void SetHP(float hp) {
        // An exact zero is sent as -0.01, so the material receives a value below zero rather than
        // 0.
        if (hp == 0f) {
            hp = -0.01f;
        }
        // Stopping first keeps two tweens from writing _HPRatio at the same time.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", _prevHP,
            "to", hp,
            "time", ANIMATION_TIME,
            "name", "HpRing",
            "onupdate", new System.Action<float>((value) => {
                m_RingMaterial.SetFloat("_HPRatio", _prevHP = value);
            }),
            "oncomplete", new System.Action(() => {
                _prevHP = hp;
            }),
            "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// Skips the tween and sets both the material ratio and _prevHP at once, with the same zero
    /// handling.
    /// </summary>
    public void SetHPImmediate(float hp) {
        if (hp == 0f) {
            hp = -0.01f;
        }
        iTween.Stop(gameObject);
        m_RingMaterial.SetFloat("_HPRatio", _prevHP = hp);
    }
}
