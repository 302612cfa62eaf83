/// <summary>
/// Model on BaseModel carrying a single user lobby.
/// </summary>
public class CoopNodeGetModel : BaseModel<CoopNodeGetModel>
{
	public UserLobby userLobby;
}
