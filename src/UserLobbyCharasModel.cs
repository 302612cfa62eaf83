/*
 * Serializable model pairing one lobby with the owner's and guest's character lists. The
 * parameterless constructor leaves all three null; the other stores the passed references.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// User lobby charas model.
/// </summary>
[Serializable]
public class UserLobbyCharasModel : BaseModel<UserLobbyCharasModel>
{
	public List<CharaModel> ownerCharas;
	public List<CharaModel> guestCharas;
	public UserLobby userLobby;

	public UserLobbyCharasModel ()
	{
	}

	public UserLobbyCharasModel (List<CharaModel> ownerCharas, List<CharaModel> guestCharas, UserLobby userLobby)
	{
		this.ownerCharas = ownerCharas;
		this.guestCharas = guestCharas;
		this.userLobby = userLobby;
	}
}
