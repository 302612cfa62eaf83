/// <summary>
/// Bee monster tuning values: worker count and speed, plus queen range, speed, height and a turn
/// count.
/// </summary>
public class BeeParameter : MonsterParameter
{
	public int WorkerNum;
	public float WorkerSpeed;
	public float QueenRange;
	public float QueenSpeed;
	public float QueenHeight = 3f;
	public int CompleteHomeTurnNum = 5;
}
