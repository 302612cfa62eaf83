/*
 * Serializable model wrapping a list of UserLobby entries over BaseModel.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserLobbyListModel : BaseModel<UserLobbyListModel>
{
	public List<UserLobby> lobbies;
}
