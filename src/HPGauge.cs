/*
 * Instantiates the gauge prefab from Resources in Awake and drives its material through two shader
 * floats. The HPRatio and SkillRatio properties only store values; the shader changes only through
 * SetHPRatio and SetSkillRatio, which need Awake to have found the prefab.
 */
using UnityEngine;

public class HPGauge : MonoBehaviour {
    private Material m_HPGaugeMaterial = null;

    private string HP_GAUGE_PATH = "Model/UI/UI_gauge";

    private float m_HPRatio = 1.0f;
    public float HPRatio {
        get { return m_HPRatio; }
        set { m_HPRatio = value; }
    }

    private float m_SkillRatio = 1.0f;
    public float SkillRatio {
        get { return m_SkillRatio; }
        set { m_SkillRatio = value; }
    }

    void Awake() {
        GameObject objHPGauge = GameObject.Instantiate(Resources.Load(HP_GAUGE_PATH)) as GameObject;
        if (objHPGauge != null) {
            // renderer.material gives this renderer its own material instance, so the shader
            // writes affect only this gauge.
            m_HPGaugeMaterial = objHPGauge.renderer.material;
        }
    }

    public void SetHPRatio(float ratio) {
        m_HPGaugeMaterial.SetFloat("_HPRatio", ratio);
    }

    public void SetSkillRatio(float ratio) {
        m_HPGaugeMaterial.SetFloat("_SkillRatio", ratio);
    }
}
