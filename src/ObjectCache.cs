/*
 * Creates its value lazily through the creator and reuses it until Clear is called. For
 * UnityEngine.Object subclasses it also recreates the value once the object is destroyed, using
 * Unity's equality.
 */
using System;
using UnityEngine;


public class ObjectCache<T> where T : class
{
  private static readonly Func<System.Object, bool> _nullChecker;

  Func<T>   _creator;
  T         _cache;


  public ObjectCache(Func<T> creator)
  {
    _creator = creator;
  }


  static ObjectCache()
  {
    if (typeof(T).IsSubclassOf(typeof(UnityEngine.Object)))
      ObjectCache<T>._nullChecker = obj => (UnityEngine.Object)obj == (UnityEngine.Object)null;
    else
      ObjectCache<T>._nullChecker = obj => obj == null;
  }


  public T Get()
  {
    if (ObjectCache<T>._nullChecker(_cache))
      _cache = _creator();
    return _cache;
  }


  public void Clear()
  {
    _cache = null;
  }
}
