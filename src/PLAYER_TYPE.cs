/// <summary>
/// PLAYER is an alias of FRIEND, both 0, so ENEMY takes the value 1.
/// </summary>
public enum PLAYER_TYPE
{
	FRIEND,
	PLAYER = FRIEND,
	ENEMY
}
