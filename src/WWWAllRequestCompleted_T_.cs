/*
 * Generic callback handed the list of all results of type T.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void WWWAllRequestCompleted<T>(List<T> results);
