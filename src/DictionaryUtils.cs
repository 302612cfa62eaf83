using System;
using System.Collections.Generic;

public static class DictionaryUtils
{
	/// <summary>
	/// Returns the value of key, first adding the one factory makes from key when there is none.
	/// </summary>
	public static TValue GetValueOrAddDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
	{
		TValue value;
		if (!dictionary.TryGetValue(key, out value))
		{
			value = factory(key);
			dictionary.Add(key, value);
		}
		return value;
	}

	/// <summary>
	/// The value of key, or default(TValue) when there is none.
	/// </summary>
	public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
	{
		TValue value;
		dictionary.TryGetValue(key, out value);
		return value;
	}
}
