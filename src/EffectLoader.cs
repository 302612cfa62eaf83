using System.Collections.Generic;

/// <summary>
/// Loads a set of effects into the EffectManager once; MakeDirty makes the next
/// EnsureEffectsLoaded load them again (the manager of the next battle is a new one).
/// </summary>
public class EffectLoader
{
	private List<string> _effectPaths = new List<string>();
	private bool _loaded;

	public List<string> EffectPaths
	{
		get { return _effectPaths; }
	}

	public void EnsureEffectsLoaded()
	{
		if (_loaded) {
			return;
		}
		foreach (var path in _effectPaths) {
			Singleton<EffectManager>.I.LoadEffect(path);
		}
		_loaded = true;
	}

	public void MakeDirty()
	{
		_loaded = false;
	}
}
