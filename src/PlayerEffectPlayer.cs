using UnityEngine;

/// <summary>
/// The effect player of a player character; it plays by path and alias like every EffectPlayer.
/// </summary>
public class PlayerEffectPlayer : EffectPlayerTemplate<PlayerEffectPlayer>
{
}
