/// <summary>
/// Human enemy values: a display name and head, body and weapon resource paths; GetName returns the
/// stored name.
/// </summary>
public class EnemyParameter : MonsterParameter
{
	public string CharacterName = string.Empty;
	
	public string HeadPath;
	public string BodyPath;
	public string WeaponPath;
	
	public override string GetName()
	{
		return this.CharacterName;
	}
}
