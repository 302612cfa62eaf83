/*
 * Plays, tracks and stops visual effects for one game object and passes creation and destruction
 * to the EffectManager singleton. PlayEffect resolves the path through the alias table, creates
 * the effect, turns off its self-destruction, points any Chaser at this object, and records the
 * effect in a playing set. StopEffect destroys the effect and drops it from that set. The one-shot
 * helpers and autostop schedule StopEffect after the effect's maximum duration. LoopedEffect
 * wrappers are cached per path. Awake must run before the overloads without a position, which read
 * the cached transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;


/// <summary>
/// Ý¦ð¶¬µ½è£â·éNX
/// </summary>
public class EffectPlayer : MonoBehaviour
{
    // Wcxvpeebg
    private Transform _transform;
    // v¼tFNg
    private HashSet<EffectBase> _playingEffect = new HashSet<EffectBase>();
    // [vÊkÊ
    private Dictionary<string, LoopedEffect> _loopedEffects = new Dictionary<string, LoopedEffect>();
    // GtFNgpXÅ·sNX
    private Dictionary<string, string> _effectPathsForAliases = new Dictionary<string, string>();

    /// <summary>
    /// üðèë¼tFNgXg
    /// @\Š­pê·é©Ç¤©Í½è£·é½ßC©Ø·Š°Ï·éK¦ðÈ­µÄ­¾³¢B
    /// </summary>
    public IEnumerable<EffectBase> PlayingEffects
    {
        get
        {
            return _playingEffect.Existing();
        }
    }

    /// <summary>
    /// GtFNgpXÅ·sNX
    /// </summary>
    public Dictionary<string, string> EffectPathsForAliases
    {
        get
        {
            // Returns the live dictionary, so entries added by callers apply from the next
            // PlayEffect call; keys are requested paths and values are the paths actually played.
            return this._effectPathsForAliases;
        }
    }

    /// <summary>
    /// ÝððéµÜ·B
    /// </summary>
    /// <param name="effectPath">EffectPathÌæª(GtFNgpXæp)</param>
    /// <param name="position">ýòÌÊu</param>
    /// <param name="autostop">Whether the effect is stopped automatically after its maximum duration.</param>
    /// <returns><c>EffectBase</c>ÌCX^XZL^Ü½Í<c>null</c>B</returns>
	public EffectBase PlayEffect(string effectPath, Vector3 position, bool autostop = false)
    {
        if (!Singleton<EffectManager>.I)
        {
            Debug.LogError("The effect manager not found!", this);
            return null;
        }

        if (string.IsNullOrEmpty(effectPath))
        {
            Debug.LogWarning("The effect path is null or empty.", this);
            return null;
        }

        // If the table maps "A" to "B", PlayEffect("A") creates "B", and a path with no entry is
        // used unchanged. Only one step is resolved: an alias that points to another alias is not
        // followed.
        effectPath = this._effectPathsForAliases.GetValueOrDefault(effectPath) ?? effectPath; // GtFNgpXÌ·s

        EffectBase effect = null;

        // The finally block calls EndPlayEffect even on the early return or an exception, so an
        // override can pair its setup with its teardown.
        BeginPlayEffect(effectPath);
        try
        {
            effect = Singleton<EffectManager>.I.CreateEffect(effectPath, position); // ¶¬
            if (!effect)
            {
                Debug.LogError(string.Format("The effect `{0}' has not been created.", effectPath), this);
                return null;
            }
            // With self-destruction off, the effect lives until StopEffect is called, so this
            // player owns its lifetime.
            effect.EnableAutoDestroy = false; // (©ªC¿µÈ¢ÆðI¹³¹é)

            if (autostop)
                AIUtil.InvokeAfterSeconds(this, () => StopEffect(effect), effect.GetMaxDuration());
            Chaser chaser = effect.GetComponent<Chaser>(); // õ¢©¯éR|[lgÅèÈçDI[êÉÏX
            if (chaser)
            {
                // The Chaser follows this object's transform rather than staying at the spawn
                // position.
                chaser.Target = this._transform; // Åons¯éè
            }
            // The effect is added only after creation succeeds; this set is what ClearEffects and
            // OnDestroy stop.
            this._playingEffect.Add(effect);
        }
        finally
        {
            EndPlayEffect(effectPath);
        }

        return effect;
    }

    /// <summary>
    /// ÝððéµÜ·B
    /// </summary>
    /// <param name="effectPath">EffectPathÌæª</param>
    /// <returns><c>EffectBase</c>ÌCX^XZL^Ü½Í<c>null</c>B</returns>
    public EffectBase PlayEffect(string effectPath, bool autostop = false)
    {
        return this.PlayEffect(effectPath, this._transform.position, autostop);
    }

    /// <summary>
    /// *[vµÈ¢*Ý¦ð¶¬µ½è£â·éNX
    /// </summary>
    /// <param name="effectPath">EffectPathÌæª</param>
    /// <param name="position">ýòÌÊu</param>
    /// <returns></returns>
    public YieldInstruction PlayEffectOneShot(string effectPath, Vector3 position)
    {
        // The effect is played without autostop because the stop is scheduled below; null is
        // returned when creation failed.
        var effect = this.PlayEffect(effectPath, position);

        if (!effect)
            return null;

        var waitTime = effect.GetMaxDuration();

        return AIUtil.InvokeAfterSeconds(this, () => StopEffect(effect), waitTime);
    }

    /// <summary>
    /// *[vµÈ¢*Ý¦ð¶¬µ½è£â·éNX
    /// </summary>
    /// <param name="effectPath">EffectPathÌæª</param>
    /// <returns></returns>
    public YieldInstruction PlayEffectOneShot(string effectPath)
    {
        return this.PlayEffectOneShot(effectPath, this._transform.position);
    }

    /// <summary>
    /// ÝððéµÜ·B
    /// </summary>
    /// <param name="effect"><c>EffectBase</c>ÌCX^X</param>
    public void StopEffect(EffectBase effect)
    {
        if (!Singleton<EffectManager>.I)
        {
            Debug.LogError("The effect manager not found!", this);
            return;
        }

        if (!effect)
        {
            Debug.LogWarning("The effect is null.", this);
            return;
        }

        // Removing an effect that is not in the set leaves the set unchanged.
        Singleton<EffectManager>.I.DestroyEffect(effect);
        this._playingEffect.Remove(effect);
    }

    public void ClearEffects()
    {
        if (!Singleton<EffectManager>.I)
        {
            Debug.LogError("The effect manager not found!", this);
            return;
        }

        // The loop runs over an array copy because StopEffect removes entries during the loop;
        // Clear then empties whatever the loop did not remove.
        foreach (var obj in this._playingEffect.Existing().ToArray())
        {
            this.StopEffect(obj);
        }

        this._playingEffect.Clear();
    }

    /// <summary>
    /// [vÊÝðð¾µÜ·B
    /// </summary>
    /// <param name="effectPath">EffectPathÌæª</param>
    /// <param name="chasingTarget"><c>null</c>ÈçÎAõ¢©¯éÌÍs¢Ü¹H[vÊÌ¶¬Éìœé|[Ì</param>
    /// <returns></returns>
    public LoopedEffect GetLoopedEffect(string effectPath, Func<Transform> chasingTarget = null)
    {
        // The wrapper is created once per path. Later calls with the same path return the cached
        // wrapper and ignore their chasingTarget argument.
        return this._loopedEffects.GetValueOrAddDefault(
            effectPath,
            path =>
            {
                var effectInstance = new LoopedEffect(this, path);
                if (chasingTarget != null)
                {
                    // On each start of the loop, chasingTarget is called again and the new
                    // instance's Chaser is retargeted. Ending the loop also raises the event, but
                    // the handler returns early.
                    effectInstance.RunningChanged += (sender, e) =>
                    {
                        if (!effectInstance.IsRunning)
                            return;
                        var chaser = effectInstance.EffectInstance.GetComponent<Chaser>();
                        if (chaser)
                        {
                            var target = chasingTarget();
                            chaser.ChangeTarget(target);
                        }
                    };
                }
                return effectInstance;
            });
    }
    /// <summary>
    /// Ýð¶¬µÜ·B
    /// </summary>
    protected virtual void BeginPlayEffect(string effectPath)
    {
    }

    /// <summary>
    /// Ý¶¬µÜ·B
    /// </summary>
    protected virtual void EndPlayEffect(string effectPath)
    {
    }

    protected virtual void Awake()
    {
        this._transform = transform;
    }

    protected virtual void OnDestroy()
    {
        if (Singleton<EffectManager>.I)
        {
            this.ClearEffects();
        }
        else
        {
            // Without the manager, effects cannot be destroyed, so only the tracking set is
            // emptied.
            this._playingEffect.Clear();
        }
    }
}
