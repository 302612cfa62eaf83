using System.Collections;
using UnityEngine;

/// <summary>
/// T must have a public no-argument constructor.
/// </summary>
public delegate void WWWJSONResponce<T>(WWW www, T data) where T : new();
