using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the effects of the sling's rubber by RubberEffectID, and holds the rubber, the aiming
/// arrow and the sling effect of the character.
/// </summary>
public class RubberEffectPlayer : ID2PathEffectPlayerBase<RubberEffectID> {
    /// <summary>
    /// Shared by every instance and built on first access from the EffectManager's EffectParam.
    /// IdleEffect has no effect in EffectParam, so it plays nothing.
    /// </summary>
    private static ID2PathEffectLoader<RubberEffectID> _sharedEffectLoader;

    [SerializeField]
    private EffectGom m_Rubber;

    [SerializeField]
    private ArrowRenderer m_ArrowRenderer;

    [SerializeField]
    private EffectBase m_SlingEffect;

    public static ID2PathEffectLoader<RubberEffectID> SharedEffectLoader {
        get {
            if (_sharedEffectLoader == null) {
                _sharedEffectLoader = new ID2PathEffectLoader<RubberEffectID>(
                    new Dictionary<RubberEffectID, string> {
                        { RubberEffectID.AttackWaitingDust, Singleton<EffectManager>.I.EffectParam.Player_AttackWaitingDust },
                    });
            }
            return _sharedEffectLoader;
        }
    }

    protected override ID2PathEffectLoader<RubberEffectID> EffectLoader {
        get {
            return SharedEffectLoader;
        }
    }

    public EffectGom Rubber {
        get { return m_Rubber; }
    }

    public ArrowRenderer ArrowRenderer {
        get { return m_ArrowRenderer; }
    }

    public EffectBase SlingEffect {
        get { return m_SlingEffect; }
    }
}
