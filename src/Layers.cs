using UnityEngine;

public static class Layers
{
	/// <summary>
	/// The number of the layer named name, -1 when there is none.
	/// </summary>
	public static int GetLayer(string name)
	{
		return LayerMask.NameToLayer(name);
	}
}
