/*
 * Joins path parts with one slash at each join, so "a/" and "/b" give "a/b".
 */
using System;
using System.Linq;

public static class AssetPathUtils
{
    public static string CombinePaths(params string[] paths)
    {
        return paths.Aggregate((a, b) => a.TrimEnd('/') + '/' + b.TrimStart('/'));
    }
}
