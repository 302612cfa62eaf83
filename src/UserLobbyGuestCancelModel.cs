/*
 * Serializable model holding a lobby and the owner's characters, with an empty constructor and one
 * that stores both passed references.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserLobbyGuestCancelModel : BaseModel<UserLobbyGuestCancelModel>
{
	public UserLobby userLobby;
	public List<CharaModel> ownerCharas;

	public UserLobbyGuestCancelModel ()
	{
	}

	public UserLobbyGuestCancelModel (UserLobby userLobby, List<CharaModel> ownerCharas)
	{
		this.userLobby = userLobby;
		this.ownerCharas = ownerCharas;
	}
}
