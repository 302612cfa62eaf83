using System.Collections.Generic;

/// <summary>
/// An effect loader whose effects are named by an ID.
/// </summary>
public class ID2PathEffectLoader<TEffectID> : EffectLoader
{
	private Dictionary<TEffectID, string> _effectPaths;

	public ID2PathEffectLoader(Dictionary<TEffectID, string> effectPaths)
	{
		_effectPaths = effectPaths;
		EffectPaths.AddRange(effectPaths.Values);
	}

	/// <summary>
	/// Null for an ID that has no effect.
	/// </summary>
	public string GetEffectPath(TEffectID effectID)
	{
		string path;
		_effectPaths.TryGetValue(effectID, out path);
		return path;
	}
}
