/// <summary>
/// Sends a plant skill attack with its nearest target as a character id and an in-range flag, using
/// -1 when there is no target.
/// </summary>
[OperationPacket(typeof(PlantSkillAttackOperation), typeof(Converter))]
public class Coop_Model_PlantSkillAttack : Coop_Model_OperationPacket
{
	/// <summary>
	/// -1 means no target and stays so unless ToPacket finds a NearestTarget.
	/// </summary>
	public int nti = -1;
	public int NearestTargetId {
		get { return nti; }
		set { nti = value; }
	}
	public bool ir;
	public bool InRange {
		get { return ir; }
		set { ir = value; }
	}
	public Coop_Model_PlantSkillAttack()
	{
		this.packet_type = PACKET_TYPE.PLANT_SKILL_ATTACK;
	}
	public class Converter : IOperationPacketConverter
	{
		public Converter()
		{
		}
		public Operation ToOperation(Coop_Model_OperationPacket packet)
		{
			var p = packet as Coop_Model_PlantSkillAttack;
			var o = new PlantSkillAttackOperation();
			// With no target, InRange is not copied either, so the operation keeps its own default
			// even if the sender set ir.
			if(p.NearestTargetId != -1){
				o.NearestTarget = StageObjectManager.I.GetCharacter(p.NearestTargetId);
				o.InRange = p.InRange;
			}
			return o;
		}
		public Coop_Model_OperationPacket ToPacket(Operation operation)
		{
			var o = operation as PlantSkillAttackOperation;
			var p = new Coop_Model_PlantSkillAttack();
			// NearestTarget is tested as a bool; a false result leaves nti at -1.
			if(o.NearestTarget) p.NearestTargetId = o.NearestTarget.Id;
			p.InRange = o.InRange;
			return p;
		}
	}
}
