/*
 * Computes a struct lazily through the creator and keeps it until Clear resets it.
 */
using System;
using UnityEngine;


public class ValueTypeCache<T> where T : struct
{
  private static readonly Func<object, bool> _nullChecker;

  Func<T> _creator;
  T? _cache;


  public ValueTypeCache(Func<T> creator)
  {
    _creator = creator;
  }


  public T Get()
  {
    if (_cache == null)
      _cache = _creator();
    return _cache.Value;
  }


  public void Clear()
  {
    _cache = null;
  }
}
