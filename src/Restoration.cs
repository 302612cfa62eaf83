/*
 * Converts objects of types marked with RestorableClassAttribute to and from lists of key/value
 * RestorationStruct entries. Dump reads each field carrying RestoreFieldAttribute under the
 * attribute's Key, then appends any pairs from an IRestorable's own Dump. Restore does the
 * reverse, filling each such field from the matching entry, the attribute's DefaultValue, or the
 * field type's default value. DumpGameObject and RestoreGameObject nest this one level deeper,
 * with one entry per restorable component keyed by the component type's simple name and holding
 * that component's dumped list. Two static caches, one for per-type restorable flags and one for
 * per-type field maps, fill on first lookup and are never cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

#pragma warning disable 0219

/// <summary>
/// Restoration utility class.
/// </summary>
public static class Restoration
{
    /// <summary>
    /// Restorable flags.
    /// </summary>
    private static Dictionary<Type, bool> _restorableFlags = new Dictionary<Type, bool>();

    /// <summary>
    /// Field cache.
    /// </summary>
    private static Dictionary<Type, Dictionary<RestoreFieldAttribute, FieldInfo>> _fields =
        new Dictionary<Type, Dictionary<RestoreFieldAttribute, FieldInfo>>();

    /// <summary>
    /// Restore the fields of the object.
    /// </summary>
    /// <param name="obj">Object to restore.</param>
    /// <param name="dict">Source dictionary.</param>
    public static void Restore(object obj, List<RestorationStruct> dict)
    {

        // Logs every incoming entry before any checks, so this runs even when obj is null or not
        // restorable.
        foreach (RestorationStruct rs in dict)
        {
            Debug.Log(rs.key +  "," + rs.obj);
        }
        // The finally block means OnRestored still fires when a check or a conversion throws,
        // possibly after only some fields were written.
        try
        {
            if (obj == null)
                throw new ArgumentNullException();

            Type objType = obj.GetType();
            if (!IsRestorableType(objType))
                throw new InvalidOperationException(string.Format("Type `{0}' does not have RestorableClass attribute.", objType));

            foreach (var kv in (GetFieldsToRestore(objType)))
            {
                var attr = kv.Key;
                var fieldInfo = kv.Value;
                object val = null;

                // Entries are matched by key; if several share a key, the first one in the list
                // wins.
                if (dict.Where((e) => e.key == attr.Key).Count() > 0)
                {
                    // ChangeType coerces the stored value to the field's type, e.g. a stored int 3
                    // becomes 3.0f for a float field; a value that cannot be converted throws and
                    // ends the loop.
                    val = Convert.ChangeType(dict.Where((e) => e.key == attr.Key).FirstOrDefault().obj, fieldInfo.FieldType);
                }
                else if (attr.DefaultValue != null)
                {
                    val = attr.DefaultValue;
                }
                else
                {
                    // With no entry and no default, value types get their zero value (0 for int,
                    // false for bool) and reference types get null, so every marked field is
                    // overwritten.
                    val = fieldInfo.FieldType.IsValueType ?
                        Activator.CreateInstance(fieldInfo.FieldType) : null;
                }
                Debug.Log(attr.Key + "," + fieldInfo + "," + val);
                fieldInfo.SetValue(obj, val);
            }

            var restorable = obj as IRestorable;
            if (restorable != null)
            {
                // The IRestorable receives the whole list, including entries already used for the
                // attributed fields.
                restorable.Restore(dict);
            }
        }
        finally
        {
            var handled = obj as IRestorationHandler;
            if (handled != null)
                handled.OnRestored();
        }
    }

    /// <summary>
    /// Dump this instance.
    /// </summary>
    /// <param name="obj">Object to dump.</param>
    public static List<RestorationStruct> Dump(object obj)
    {
        if (obj == null)
            throw new ArgumentNullException();

        Type objType = obj.GetType();
        if (!IsRestorableType(objType))
            throw new InvalidOperationException(string.Format(
                "Type `{0}' does not have RestorableClass attribute.", objType));
        List<RestorationStruct> ret = new List<RestorationStruct>();

        foreach (var kv in (GetFieldsToRestore(objType)))
        {
            var attr = kv.Key;
            var fieldInfo = kv.Value;
            // When the attribute names a Type, the value is stored as that type; Restore later
            // converts it back to the field's own type.
            object val = Convert.ChangeType(fieldInfo.GetValue(obj), attr.Type ?? fieldInfo.FieldType);
            ret.Add(new RestorationStruct(attr.Key , val));
            Debug.Log(attr.Key + "," + val);
        }

        var restorable = obj as IRestorable;
        if (restorable != null)
        {
            IDictionary pairs = restorable.Dump();
            foreach (DictionaryEntry d in pairs)
            {
                // Keys returned by an IRestorable must be strings, or this cast throws.
                ret.Add(new RestorationStruct((string)d.Key, d.Value));
            }
        }
        return ret;
    }

    /// <summary>
    /// Restore specified game object.
    /// </summary>
    /// <param name="go">Game object.</param>
    /// <param name="dict">Dictionary.</param>
    public static void RestoreGameObject(GameObject go, List<RestorationStruct> dict)
    {
        foreach (RestorationStruct restorationStruct in dict)
        {
            string typeName = restorationStruct.key;
            // The lookup uses the key, which DumpGameObject set to the simple type name; if no
            // such component exists, comp is null and Restore throws ArgumentNullException.
            Component comp = go.GetComponent(typeName);
            Restore(comp, (List<RestorationStruct>)restorationStruct.obj);
        }
    }

    /// <summary>
    /// Dump the specified Game object.
    /// </summary>
    /// <param name="go">Game object.</param>
    public static List<RestorationStruct> DumpGameObject(GameObject go)
    {
        List<RestorationStruct> dict = new List<RestorationStruct>();
        // Game Object Components.
        foreach (Component comp in go.GetComponents<Component>())
        {
            // Null entries in the component array are skipped instead of passed to GetType.
            if (comp == null)
                continue;

            Type compType = comp.GetType();
            if (IsRestorableType(compType))
            {
                // Components are keyed by simple type name, so a second restorable component of
                // the same type would produce a key that cannot be told apart on restore.
                if (dict.Where((e) => e.key == compType.Name) .Count() > 0)
                {
                    throw new InvalidOperationException(
                        string.Format("Multiple components of type `{0}' are in the game object.", compType));
                }
                dict.Add(new RestorationStruct(compType.Name, Dump(comp)));
            }
        }
        return dict;
    }

    /// <summary>
    /// Determines whether the specified type is RestorableClass.
    /// </summary>
    /// <param name="type">Target type.</param>
    public static bool IsRestorableType(Type type)
    {
        if (_restorableFlags.ContainsKey(type))
        {
            return _restorableFlags[type];
        }
        // The attribute is looked up with inherit set to false, so a subclass of a restorable
        // class is restorable only if it carries the attribute itself.
        bool ret = type.GetCustomAttributes(typeof(RestorableClassAttribute), false).Any();
        _restorableFlags.Add(type, ret);
        return ret;
    }

    /// <summary>
    /// Determines whether the specified object is RestorableObject.
    /// </summary>
    /// <param name="obj">Target object.</param>
    public static bool IsRestorable(object obj)
    {
        return IsRestorableType(obj.GetType());
    }

    /// <summary>
    /// Gets the fields to restore.
    /// </summary>
    /// <returns>Restorable fields.</returns>
    /// <param name="type">Type of a restorable class.</param>
    private static Dictionary<RestoreFieldAttribute, FieldInfo> GetFieldsToRestore(Type type)
    {
        if (_fields.ContainsKey(type))
        {
            return _fields[type];
        }

        Dictionary<RestoreFieldAttribute, FieldInfo> fields = new Dictionary<RestoreFieldAttribute, FieldInfo>();
        foreach (FieldInfo fieldInfo in (type.GetFields(BindingFlags.Public | BindingFlags.NonPublic |
                                           BindingFlags.Instance)))
        {
            // Every field returned, including inherited non-private ones whose DeclaringType is a
            // base class, must come from a restorable type; otherwise the whole lookup throws and
            // nothing is cached for this type.
            if (IsRestorableType(fieldInfo.DeclaringType))
            {
                var attr = (RestoreFieldAttribute)fieldInfo
                    .GetCustomAttributes(typeof(RestoreFieldAttribute), true)
                    .FirstOrDefault();
                if (attr != null)
                {
                    // Attribute instances serve as the map keys, so each attributed field gets its
                    // own entry.
                    fields.Add(attr, fieldInfo);
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
        _fields.Add(type, fields);
        return fields;
    }
}
