/*
 * Head equipment data, holding only the inherited serialized skill list.
 */
using System;
using UnityEngine;

[Serializable]
public class HeadParameter : EquipmentParameter
{
}
