using System;

/// <summary>
/// Shop watch model.
/// </summary>
[Serializable]
public class ShopWatchModel : BaseModel<ShopWatchModel>
{
	/// <summary>
	/// True when the server accepted the shop watch request.
	/// </summary>
	public bool success;
}
