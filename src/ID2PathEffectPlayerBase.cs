/*
 * A base for components that play effects by an ID instead of a path. Each call first makes the
 * subclass's EffectLoader ensure its table is loaded, then maps the ID to a path and passes it to
 * the EffectPlayer on the same object. Subclasses override GetChasingTarget so that looped effects
 * follow a transform.
 */
using UnityEngine;

/// <summary>
/// Id -> Path ÌÝé|[
/// </summary>
public abstract class ID2PathEffectPlayerBase<TEffectID> : MonoBehaviour
{
    private EffectPlayer _basePlayer;

    /// <summary>
    /// Ý[_[
    /// </summary>
    protected abstract ID2PathEffectLoader<TEffectID> EffectLoader
    {
        get;
    }

    /// <summary>
    /// ðšðåÄ¢éÌ
    /// </summary>
    public EffectPlayer BasePlayer
    {
        get
        {
            // The player is looked up lazily and looked up again whenever the cached reference
            // tests false, which includes a destroyed component.
            if (!this._basePlayer)
            {
                this._basePlayer = this.GetComponent<EffectPlayer>();
            }
            return this._basePlayer;
        }
    }

    /// <summary>
    /// *[vµÈ¢*Ý¦ð¶¬µ½è£â·éNX
    /// </summary>
    /// <param name="effectID">Ý[_[ÅÇÁo¦éÊÆ¯¶key</param>
    /// <param name="position">ýòÌÊu</param>
    public virtual void PlayEffectOneShot(TEffectID effectID, Vector3 position)
    {
        this.EffectLoader.EnsureEffectsLoaded();

        var effectPath = this.EffectLoader.GetEffectPath(effectID);
        this.BasePlayer.PlayEffectOneShot(effectPath, position);
    }

    /// <summary>
    /// [vÊÝðð¾µÜ·B
    /// </summary>
    /// <param name="effectID">Ý[_[ÅÇÁo¦éÊÆ¯¶key</param>
    /// <returns>Ý¦ðÇrµ³¹éêŽ</returns>
    public virtual LoopedEffect GetLoopedEffect(TEffectID effectID)
    {
        this.EffectLoader.EnsureEffectsLoaded();

        var effectPath = this.EffectLoader.GetEffectPath(effectID);
        return this.BasePlayer.GetLoopedEffect(
            effectPath,
            () => this.GetChasingTarget(effectID));
    }

    protected virtual Transform GetChasingTarget(TEffectID effectID)
    {
        return null;
    }
}
