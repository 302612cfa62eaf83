using System;

/// <summary>
/// Unfollow model. 
/// </summary>
[Serializable]
public class UnfollowModel : BaseModel<UnfollowModel>
{
	/// <summary>
	/// Carries the server result text and the refreshed user data after an unfollow.
	/// </summary>
	public string result;
	public MyModel my;
}
