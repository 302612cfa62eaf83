/*
 * Passes each string to GetValueOrAddDefault on a shared static dictionary, with
 * Animator.StringToHash as the factory.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnimatorHashes
{
    private static Dictionary<string, int> _hashes = new Dictionary<string, int>();
    
    public static int GetHash(string s)
    {
        return _hashes.GetValueOrAddDefault(s, (key) => Animator.StringToHash(key));
    }
}
