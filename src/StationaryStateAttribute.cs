/*
 * Marks state classes that Logic_Character_State.IsStationary reports as stationary.
 */
using System;

public sealed class StationaryStateAttribute : Attribute {
}
