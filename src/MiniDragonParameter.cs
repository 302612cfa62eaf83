/// <summary>
/// Mini dragon attack shapes, fixed in getters: the breath covers 60 degrees out to 6 units, the
/// tail 75 degrees out to 4.
/// </summary>
public class MiniDragonParameter : MonsterParameter
{
	public float BreathAttackCentralAngle { get { return 60f; } }
	public float BreathAttackRange { get { return 6f; } }
	
	public float TailAttackCentralAngle { get { return 75f; } }
	public float TailAttackRange { get { return 4f; } }
}
