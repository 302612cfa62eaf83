/*
 * The bull adds nothing to the shared monster status logic.
 */
using UnityEngine;

public class Logic_Bull_Status : Logic_Monster_Status
{
}
