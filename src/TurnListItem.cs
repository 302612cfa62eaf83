using UnityEngine;

/// <summary>
/// ターンリストの1行。ひとつの SpeedCounter を表し、行の間隔は Size.y
/// </summary>
public class TurnListItem : MonoBehaviour
{
	[SerializeField]
	private Vector2 m_Size = new Vector2(100f, 64f);

	[SerializeField]
	private TextMesh m_OrderNumberText;

	private Transform m_CacheTrans;

	public SpeedCounter Atb { get; private set; }

	/// <summary>
	/// 1 is the fighter acting next; 0 until numbered.
	/// </summary>
	public int OrderNumber { get; private set; }

	/// <summary>
	/// Local position saved by UpdateCachePosition, the start of a sort animation.
	/// </summary>
	public Vector3 CacheLocalPosition { get; private set; }

	public Vector2 Size { get { return m_Size; } }

	public Transform CacheTrans {
		get {
			if (m_CacheTrans == null) {
				m_CacheTrans = transform;
			}
			return m_CacheTrans;
		}
	}

	public void Initialize(SpeedCounter counter)
	{
		Atb = counter;
	}

	public void UpdateOrderNum(int orderNumber)
	{
		OrderNumber = orderNumber;
		if (m_OrderNumberText != null) {
			m_OrderNumberText.text = orderNumber.ToString();
		}
	}

	public void UpdateCachePosition()
	{
		CacheLocalPosition = CacheTrans.localPosition;
	}
}
