/*
 * Callback handed a single RaycastHit.
 */
using UnityEngine;

public delegate void hitFilter(RaycastHit hitInfo);
