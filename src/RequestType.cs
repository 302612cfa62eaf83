/// <summary>
/// Request kinds: GENERAL is 0, IMAGE is 1 and ASSETBUNDLE is 2.
/// </summary>
public enum RequestType
{
	GENERAL,
	IMAGE,
	ASSETBUNDLE
}
