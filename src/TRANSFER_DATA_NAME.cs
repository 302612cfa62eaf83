/// <summary>
/// Names of transfer data entries, valued 0, 1 and 2.
/// </summary>
public enum TRANSFER_DATA_NAME
{
	USER_BATTLE_DATA,
	PARAMETER_INDEX,
	DEBUG_WEBSOCK
}
