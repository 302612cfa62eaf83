/// <summary>
/// 共通の定義
/// </summary>
public static class Define
{
	/// <summary>
	/// Layer of the characters' models, the one the battle's raycasts test.
	/// </summary>
	public static readonly int LAYER_CHARACTER = Layers.GetLayer("StageObject");
}
