/*
 * Adds nothing to CharacterAnimation; the dragon uses the base behavior unchanged.
 */
using UnityEngine;

public class Logic_Dragon_Animation : CharacterAnimation {
}
