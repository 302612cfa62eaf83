/*
 * Keeps each string's GetHashCode result in a static dictionary shared by every caller.
 */
using System;
using System.Collections.Generic;

public static class StringHashes
{
    private static Dictionary<string, int> _hashes = new Dictionary<string, int>();
    
    public static int GetHash(string s)
    {
        // Checked first because Dictionary rejects null keys.
        if (s == null)
        {
            throw new ArgumentNullException();
        }
        else
        {
            return DictionaryUtils.GetValueOrAddDefault(_hashes, s, key => key.GetHashCode());
        }
    }
}
