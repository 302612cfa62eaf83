/*
 * Wolf character type that adds nothing to CharacterBase.
 */
using UnityEngine;

public class Wolf : CharacterBase {
}
