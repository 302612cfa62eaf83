using UnityEngine;

/// <summary>
/// Keeps the outline of the UnlitRarefy shader as wide when the model is scaled: the width that
/// CharacterModelUtil set is divided by the model's scale. Init takes that width again.
/// </summary>
public class UnlitRarefyScaleModifier : MonoBehaviour
{
	private const string OUTLINE = "_Outline";

	private float m_BaseOutline;
	private float m_Scale;

	void Awake()
	{
		Init();
	}

	public void Init()
	{
		m_BaseOutline = renderer.sharedMaterial.GetFloat(OUTLINE);
		m_Scale = 0f;
	}

	void LateUpdate()
	{
		float scale = transform.lossyScale.x;
		if (scale == m_Scale || scale == 0f) {
			return;
		}
		m_Scale = scale;
		foreach (var mat in renderer.materials) {
			mat.SetFloat(OUTLINE, m_BaseOutline / scale);
		}
	}
}
