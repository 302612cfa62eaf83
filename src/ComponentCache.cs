/*
 * Caches each component type's lookup on one game object, so repeated queries reuse the first
 * result until ClearCache or ClearAllCache drops it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ComponentCache
{
    private GameObject _gameObject;
    /// <summary>
    /// Components added or removed after a type's first lookup are not seen until that type's entry
    /// is cleared.
    /// </summary>
    private Dictionary<Type, Component[]> _dict = new Dictionary<Type, Component[]>();

    public ComponentCache(GameObject gameObject)
    {
        _gameObject = gameObject;
    }

    public GameObject GameObject
    {
        get { return _gameObject; }
    }

    public IEnumerable<Component> GetComponents(Type componentType)
    {
        return _dict.GetValueOrAddDefault(componentType, key => _gameObject.GetComponents(key));
    }

    public IEnumerable<T> GetComponents<T>() where T : Component
    {
        return GetComponents(typeof(T)).Cast<T>();
    }

    public Component GetComponent(Type componentType, bool enforceExisting = false)
    {
        var component = GetComponents(componentType).FirstOrDefault();
        // The bool test uses Unity's object operator, so a destroyed component counts as missing
        // just like null.
        if(enforceExisting && !component)
        {
            var message = string.Format("The component `{0}' is not added to the game object `{1}' or already destroyed.", componentType, _gameObject);
            throw new InvalidOperationException(message);
        }
        return component;
    }

    public T GetComponent<T>(bool enforceExisting = false) where T : Component
    {
        // The cast holds because the lookup was made with typeof(T).
        return (T)GetComponent(typeof(T), enforceExisting);
    }

    public void ClearCache(Type componentType)
    {
        _dict.Remove(componentType);
    }

    public void ClearAllCache()
    {
        _dict.Clear();
    }
}
