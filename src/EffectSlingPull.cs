/*
 * Draws a slingshot band as two two-point LineRenderers that meet at the pulled position. Init
 * sets the raised anchor and shows the lines, UpdateLineEffect moves the band on each call, and
 * Final hides the lines. Init must come first so the anchor is set.
 */
using UnityEngine;

/// <summary>
/// スリングショットの線を引くスクリプト
/// </summary>
public class EffectSlingPull : MonoBehaviour {
	private const float SLING_WIDTH = 0.5f;
	private const int MAX_LINE_VERTEX_NUM = 2;

	[SerializeField]
	private LineRenderer[] m_LineRenderer = null;

	private Vector3 m_SlingStartPos;

	private void Awake() {
		// Needs at least two renderers, since UpdateLineEffect writes to entries 0 and 1.
		for(int i = 0; i < m_LineRenderer.Length; i ++) {
			m_LineRenderer[i].SetVertexCount(MAX_LINE_VERTEX_NUM);
			m_LineRenderer[i].SetWidth(1f, 1f);
			m_LineRenderer[i].enabled = false;
		}
	}

	public void Init(Vector3 start_pos) {
		m_SlingStartPos = start_pos + new Vector3(0f, 1f, 0f);
		
		foreach(var obj in m_LineRenderer)
		{
			obj.enabled = true;	
		}
	}

	public void UpdateLineEffect(Vector3 forward, Vector3 current_pos) {
		// Lineは、常にカメラのほうを向いている必要がある
		Vector3 cross = Vector3.Cross(forward, Vector3.up);
		// Cross is horizontal and at right angles to forward. For forward (0,0,1) it is (−1,0,0),
		// so the first band starts at the anchor plus (−0.5,0,0) and the second ends at the anchor
		// plus (0.5,0,0). A vertical forward makes both ends meet at the anchor.
		Vector3[] vertices = new Vector3[] {
				m_SlingStartPos + cross * SLING_WIDTH,
				current_pos - forward * 0.8f + new Vector3(0, 1.0f, 0f)
		};

		for(int i = 0; i < MAX_LINE_VERTEX_NUM; i++) {
			m_LineRenderer[0].SetPosition(i, vertices[i]);
		}

		vertices = new Vector3[] {
				current_pos - forward * 0.8f + new Vector3(0f, 1.0f, 0f),
				m_SlingStartPos - cross * SLING_WIDTH
		};
		for(int i = 0; i < MAX_LINE_VERTEX_NUM; i++) {
			m_LineRenderer[1].SetPosition(i, vertices[i]);
		}

	}

	public void Final() {
		foreach(var obj in m_LineRenderer) {
			obj.enabled = false;
		}
	}
}
