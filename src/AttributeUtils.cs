/*
 * Extension helpers that report whether a type carries at least one attribute of a given type,
 * optionally including inherited ones.
 */
using System;
using System.Linq;

public static class AttributeUtils
{
    public static bool HasAttribute(this Type type, Type attributeType, bool inherit)
    {
        return type.GetCustomAttributes(attributeType, inherit).Any();
    }

    public static bool HasAttribute<T>(this Type type, bool inherit) where T : Attribute
    {
        return type.HasAttribute(typeof(T), inherit);
    }
}
