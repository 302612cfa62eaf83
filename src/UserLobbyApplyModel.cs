/// <summary>
/// Response model that carries a single UserLobby on top of BaseModel.
/// </summary>
public class UserLobbyApplyModel : BaseModel<UserLobbyApplyModel>
{
	public UserLobby userLobby;
}
