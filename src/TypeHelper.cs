/*
 * Reflection helpers that search every assembly loaded in the current AppDomain, either listing
 * all types or finding one type by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class TypeHelper
{
    //  全型取得
    public static IEnumerable<Type> GetAllTypes()
    {
        // The query is lazy. Each enumeration calls GetTypes on every loaded assembly, and
        // GetTypes throws ReflectionTypeLoadException if some types can't load.
        return from asm in AppDomain.CurrentDomain.GetAssemblies()
               from type in asm.GetTypes()
               select type;
    }
    
    //  型取得
    //  型取得失敗時, 例外発生モードと無しモードがあります.
    public static Type GetType(string typeName, bool enforceExisting = false)
    {
        //  型名なし
        if (typeName == null)
        {
            if (enforceExisting)
                throw new ArgumentNullException("typeName cannot be null.");
            else
                return null;
        }

        //  型名が空かどうか.
        if (typeName == string.Empty)
        {
            if (enforceExisting)
                throw new ArgumentException("typeName cannot be empty.");
            else
                return null;
        }

        //  型取得
        var result = from asm in AppDomain.CurrentDomain.GetAssemblies()
                     let type = asm.GetType(typeName)
                     where type != null
                     select type;

        // Assembly.GetType needs a namespace-qualified name, so "System.String" matches but
        // "String" doesn't. The first match in assembly order wins, and when nothing matches,
        // First throws InvalidOperationException.
        if (enforceExisting)
            return result.First();
        else
            return result.FirstOrDefault();
    }
}
