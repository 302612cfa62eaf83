/*
 * Copies a stage object's HP, combo count, position and rotation, and separately its speed state,
 * into co-op status records, and applies received records back onto the object. Characters and
 * stage gimmicks keep HP in different places, so both directions branch on the owner's type. Any
 * other kind of owner sends no hp and ignores received hp.
 */
using UnityEngine;

public class Logic_Character_Sync : MonoBehaviour {

	struct PositionRotationPair
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	private const float MIN_SEND_INTERVAL = 0.12f;
	private const float MAX_SEND_INTERVAL = 0.7f;

	public bool Lerping { get { return m_Lerping; } }
	private StageObjectBase Owner = null;
	private PositionRotationPair m_OldInfo, m_StartInfo, m_TargetInfo;
	private float m_LerpSpeed = 5.0f;
	private bool m_Lerping = false;
	private float m_LerpTimer;
	private int m_ReceivedFrameCount;
	private int m_LastSendFrameCount;

	private static Logger _logger = Logging.GetLogger("root.stage-object-sync");

	void Awake()
	{
		// Needs a StageObjectBase on the same GameObject; its starting pose is stored as the
		// previous pose.
		Owner = GetComponent<StageObjectBase>();
		m_OldInfo.position = Owner.CacheTrans.position;
		m_OldInfo.rotation = Owner.CacheTrans.rotation;
	}

	private float packet_send_timer = 0.0f;

	void Update()
	{
	}

	public Coop_Model_Status.Status CreateSyncStatus()
	{
		Coop_Model_Status.Status status = new Coop_Model_Status.Status();
		status.id = Owner.Id;
		if (Owner is CharacterBase) {
			var owner = (CharacterBase)Owner;
			status.hp = owner.Status.HP;
		} else if (Owner is StageGimmickBase) {
			var owner = (StageGimmickBase)Owner;
			status.hp = owner.HP;
		}
		status.position = Owner.CacheTrans.position;
		status.rotation = Owner.CacheTrans.rotation;
		
		var counter = Owner.ComponentCache.GetComponent<ComboCounter>(false);
		// Combo is sent only when a ComboCounter exists; otherwise the record keeps its default.
		if (counter)
		{
			status.combo = counter.ComboCount;
		}
		
		status.other = string.Empty;
		return status;
	}

	public Coop_Model_BattleChange.Status CreateSpeedSyncStatus()
	{
		var status = new Coop_Model_BattleChange.Status();
		status.Id = Owner.Id;
		var speedCounter = Owner.ComponentCache.GetComponent<SpeedCounter>(false);
		if (speedCounter) {
			status.Speed = speedCounter.GetGroup().GetCurrentSpeedForSync();
			status.Priority = speedCounter.Priority;
			status.Immobile = speedCounter.Immobile;
		}
		
		return status;
	}

	public void SyncStatus(Coop_Model_Status.Status status)
	{
		if (Owner is CharacterBase)
		{
			var owner = (CharacterBase)Owner;
			_logger.LogDebug("Sync HP of `{0}': {1} -> {2}", owner, owner.Status.HP, status.hp);
			// A change from alive to zero runs the death path (IsDie and the DIE state, or
			// collider off and Kill for gimmicks) instead of only writing HP. Any other value,
			// including 0 on an object already at 0, is simply written.
			if (owner.Status.HP > 0 && status.hp == 0)
			{
				owner.Status.HP = 0;
				owner.Status.IsDie = true;
				GetComponent<Logic_Character_State>().Change(Logic_Character_State.STATE.DIE);
			}
			else
			{
				owner.Status.HP = status.hp;
			}
		}
		else if (Owner is StageGimmickBase)
		{
			var owner = (StageGimmickBase)Owner;
			_logger.LogDebug("Sync HP of `{0}': {1} -> {2}", owner, owner.HP, status.hp);
			if (owner.HP > 0 && status.hp == 0)
			{
				owner.HP = 0;
				owner.CacheCollider.enabled = false;
				owner.Kill(null);
			}
			else
			{
				owner.HP = status.hp;
			}
		}
		
		ComboCounter counter = Owner.ComponentCache.GetComponent<ComboCounter>(false);
		if (counter)
		{
			_logger.LogDebug("Sync combo count of `{0}': {1} -> {2}", Owner, counter.ComboCount, status.combo);
			counter.SetComboCount(status.combo);
		}
		
		// Position and rotation snap to the received values with no smoothing.
		Owner.CacheTrans.position = status.position;
		Owner.CacheTrans.rotation = status.rotation;
	}

	public void SyncSpeedStatus(Coop_Model_BattleChange.Status status)
	{
		var speedCounter = Owner.ComponentCache.GetComponent<SpeedCounter>(false);
		if (speedCounter) {
			_logger.LogDebug("Sync Speed of `{0}': ({1}, {2}) -> ({3},{4})", Owner, speedCounter.Priority, speedCounter.CurrentSpeed, status.Priority, status.Speed);
			// Reset comes before AddSpeed so the group's speed is replaced by the received value
			// rather than added to it.
			speedCounter.GetGroup().Reset();
			speedCounter.GetGroup().AddSpeed(status.Speed);
			speedCounter.Priority = status.Priority;
			speedCounter.Immobile = status.Immobile;
		}
	}

}
