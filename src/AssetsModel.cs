using System;
using System.Collections.Generic;

/// <summary>
/// Api model.
/// </summary>
[Serializable]
public class AssetsModel : BaseModel<UserMyModel>
{
	/// <summary>
	/// The only payload field; error and cache fields come from BaseModel.
	/// </summary>
	public List<string> assets;
}
