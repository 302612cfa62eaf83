// Stand-in of the Unity engine: LayerMask, with a fixed table of this game's layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, the game's LayerMaskDef layers (src/HTTPLogic.cs) and the other
		// names the code passes to NameToLayer / Layers.GetLayer. 22 is the character layer
		// (src/LibraInputHandler.cs masks 1 << 22 for characters).
		static readonly string[] s_Names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"Floor", "GUI", "Wall", "Player", "Dialog", "GUIBG", "GUIClip", "GUIOverClip",
			"GUIModel", "GUIRecipe", "DamageCollison", "OtherCollision", "IgnoreAll", "SlingSkillCollider", "StageObject", "ReboundCollider",
			"PhysicsEffect", "CutIn", "CutInOverlay", "", "", "", "EvolveEventBaseObj", "EvolveEventEvolveObj" };

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName);
		}

	}
}
