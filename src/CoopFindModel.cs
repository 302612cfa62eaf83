using System;

/// <summary>
/// Serializable lobby data with player data, a tutorial flag, and multiplay allowed by default.
/// </summary>
[Serializable]
public class CoopFindModel : BaseModel<CoopFindModel>
{
	public UserLobby userLobby;

	public MyModel my;

	public int tutorialFlag;

	public bool canMultiPlay = true;
}
