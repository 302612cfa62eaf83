/*
 * Serializable model wrapping one UserLobby entry over BaseModel.
 */
using System;

[Serializable]
public class UserLobbyModel : BaseModel<UserLobbyModel>
{
	public UserLobby userLobby;
}
