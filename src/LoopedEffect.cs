/*
 * Wraps one effect path as an effect that can be turned on and off. Begin plays the path through
 * the owning EffectPlayer and keeps the instance. End stops that instance and clears it. Each
 * accepted change raises RunningChanged, and the effect counts as running while an instance is
 * held.
 */
using UnityEngine;
using System;


/// <summary>
/// [vÊð¶¬µÜ·.
/// </summary>
public class LoopedEffect
{
    EffectPlayer _effectPlayer;
    string _effectPath;
    EffectBase _effectInstance;

    public event EventHandler RunningChanged;

    public LoopedEffect(EffectPlayer effectPlayer, string effectPath)
    {
        this._effectPlayer = effectPlayer;
        this._effectPath = effectPath;
        this._effectInstance = null;
    }

    /// <summary>
    /// ü¶¬ÉïçããÈçÎAAÌü¶¬©ç^D
    /// </summary>
    public EffectPlayer EffectPlayer
    {
        get
        {
            return this._effectPlayer;
        }
    }

    /// <summary>
    /// GtFNgpXè®ª¹·D
    /// </summary>
    /// <value>GtFNgpX</value>
    public string EffectPath
    {
        get
        {
            return this._effectPath;
        }
    }

    /// <summary>
    /// <c>EffectBase</c>CX^XðæŸµÜ·.
    /// </summary>
    /// <value><c>EffectBase</c>CX^X</value>
    public EffectBase EffectInstance
    {
        get
        {
            return this._effectInstance;
        }
    }

    /// <summary>
    /// Whether the looped effect is currently playing.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            return this._effectInstance != null;
        }
    }

    /// <summary>
    /// |[ðñÉð¶¬TúìŸD
    /// </summary>
    public bool Begin()
    {
        if (this.IsRunning)
            return false;
        // When PlayEffect fails it returns null, so IsRunning stays false after this call, even
        // though the event still fires and true is returned.
        this._effectInstance = this._effectPlayer.PlayEffect(this._effectPath, false); // ¶¬(©ªC¿µÈ¢ÆðI¹³¹é)

        this.OnRunningChanged(EventArgs.Empty);

        return true;
    }

    /// <summary>
    /// |[IíçµÜD
    /// </summary>
    public bool End()
    {
        if (!this.IsRunning)
            return false;
        this._effectPlayer.StopEffect(this.EffectInstance); // üÁ·

        // The field is cleared before the event is raised, so RunningChanged handlers see
        // IsRunning as false.
        this._effectInstance = null;

        this.OnRunningChanged(EventArgs.Empty);

        return true;
    }

    /// <summary>
    /// An exception thrown by a handler propagates out of Begin or End.
    /// </summary>
    protected virtual void OnRunningChanged(EventArgs e)
    {
        if (this.RunningChanged != null)
            this.RunningChanged(this, e);
    }
}
