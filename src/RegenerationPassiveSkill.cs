/// <summary>
/// ñúpbVu.
/// </summary>
public class RegenerationPassiveSkill : PassiveSkillBase
{
    /// <summary>
    /// HP.
    /// </summary>
    private HPRegenerator _hpRegenerator;

    /// <summary>
    /// p.
    /// </summary>
    /// <param name="target">Î.</param>
    /// <param name="value">ñúB</param>
    public override void Apply(Player target, float value)
    {
        // Adds a new regenerator each time, so applying twice gives two regenerators.
        this._hpRegenerator = target.gameObject.AddComponent<HPRegenerator>();
        this._hpRegenerator.RegenerationEnabled = true;
        // The value is used as the regeneration percent.
        this._hpRegenerator.RegenerationPercent = value;
    }
}
