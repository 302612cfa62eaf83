/*
 * Declares Pro as a Dialog subclass with no members of its own.
 */
using UnityEngine;

public class Pro : Dialog
{

}
