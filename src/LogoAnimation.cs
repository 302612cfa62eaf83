/*
 * A subclass of EffectBase that adds no members; all its behaviour comes from EffectBase.
 */
using UnityEngine;

public class LogoAnimation : EffectBase
{
}
