/*
 * Adds no members to EffectBase and only gives this effect its own component type.
 */
using UnityEngine;

public class SleepingBubble : EffectBase {
}
