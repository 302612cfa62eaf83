/*
 * Gives each subclass T its own static alias table and effect loader, because statics are separate
 * for each closed generic type; each instance copies the shared aliases in Awake.
 */
using System.Collections.Generic;

public abstract class EffectPlayerTemplate<T> : EffectPlayer
	where T : EffectPlayerTemplate<T>
{
	private static Dictionary<string, string> _sharedEffectPathsForAliases = new Dictionary<string, string>();
	private static EffectLoader _effectLoader = null;

	public static EffectLoader SharedEffectLoader
	{
		get {
			// The loader is built once, from the alias paths present on first access, so paths
			// added to the table later never reach it.
			if (_effectLoader == null) {
				_effectLoader = new EffectLoader();
				foreach (var path in SharedEffectPathsForAliases.Values)
					_effectLoader.EffectPaths.Add(path);
			}
			return _effectLoader;
		}
	}

	protected static Dictionary<string, string> SharedEffectPathsForAliases
	{
		get { return _sharedEffectPathsForAliases; }
	}

	protected override void BeginPlayEffect(string effectPath)
	{
		EffectPlayerTemplate<T>.SharedEffectLoader.EnsureEffectsLoaded();
	}

	protected override void Awake()
	{
		base.Awake();
		foreach (var pair in SharedEffectPathsForAliases)
			EffectPathsForAliases.Add(pair.Key, pair.Value);
	}
}
