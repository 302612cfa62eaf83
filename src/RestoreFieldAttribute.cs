/*
 * Field attribute with a key, an optional Type and a settable DefaultValue, plus a serializable
 * key/object pair.
 */
using System;

[AttributeUsage(AttributeTargets.Field)]
public class RestoreFieldAttribute : Attribute
{
    public RestoreFieldAttribute(string key, Type type)
    {
        Key = key;
        Type = type;
    }

    /// <summary>
    /// The key-only form passes null as the Type.
    /// </summary>
    public RestoreFieldAttribute(string key):this(key, null){}
    
    public string Key { get; private set; }
    public Type Type { get; private set; }
    
    /// <summary>
    /// Can be set only as a named argument in the attribute usage, since no constructor takes it.
    /// </summary>
    public object DefaultValue { get; set; }
}

/// <summary>
/// Both values are fixed at construction and exposed read-only.
/// </summary>
[Serializable]
public class RestorationStruct
{
    private string m_key;
    private object m_obj;

    public RestorationStruct(string key, object obj)
    {
        m_key = key;
        m_obj = obj;
    }

    public string key{
        get{ return m_key;}
    }

    public object obj{
        get{ return m_obj; }
    }

}
