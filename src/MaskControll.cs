/*
 * Fades the exSpriteBorder on this object by tweening only its alpha with iTween while keeping RGB
 * white: FadeOut raises alpha from 0 to 1, FadeIn lowers it from 1 to 0, and each then runs the
 * optional callback.
 */
using UnityEngine;

public class MaskControll : MonoBehaviour {
	private exSpriteBorder m_SpriteBoader = null;
	

	void Awake(){
		m_SpriteBoader = GetComponent<exSpriteBorder>();
	}

	public void FadeOut(System.Action complete = null) {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0.0f,
			"to", 1.0f,
			"onupdate", (System.Action<float>)(value => {
				m_SpriteBoader.color = new Color(1.0f,1.0f,1.0f,value);
			}),
			"oncomplete", (System.Action)(() => {
				if(complete != null)
					complete();
			})
		));
	}

	public void FadeIn(System.Action complete = null) {
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"onupdate", (System.Action<float>)(value => {
				m_SpriteBoader.color = new Color(1.0f,1.0f,1.0f,value);
			}),
			"oncomplete", (System.Action)(() => {
				if(complete != null)
					complete();
			})
		));
	}		
	
}
