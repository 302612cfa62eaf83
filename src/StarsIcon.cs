/*
 * Shows a rating as a row of star sprites. Stars below the given count get the first frame of
 * StarClips; the rest get the second frame or, when animating, are hidden. HideStars and
 * ResetStars collapse or restore every star.
 */
using UnityEngine;

public class StarsIcon : MonoBehaviour {
	public exSprite[] Stars;
	public exSpriteAnimClip StarClips;
	public int DefaultStarCount;
	public bool IsAnimate;
	exSprite[] mBgStars;

	public void HideStars(){
		for(int i = 0; i < Stars.Length; i++){
			Stars[i].transform.localScale = Vector3.zero;
			Stars[i].gameObject.active = false;
		}
	}

	public void ResetStars(){
		for(int i = 0; i < Stars.Length; i++){
			Stars[i].transform.localScale = Vector3.one;
			Stars[i].gameObject.active = true;
		}
	}

	public void SetStars(int count){
		for(int i = 0; i < Stars.Length; i++){
			Stars[i].gameObject.active = true;
			if( i < count ){
				Stars[i].SetSprite(StarClips.frameInfos[0].atlas, StarClips.frameInfos[0].index, false);
				if(IsAnimate){
					Stars[i].transform.localScale = Vector3.zero;
					// Stars pop in one after another: each scales up from zero over 0.5 s, delayed
					// 0.3 s per index, so with count 3 they start at 0, 0.3 and 0.6 s.
					iTween.ScaleTo(Stars[i].gameObject, iTween.Hash("scale", Vector3.one * 1.0f, "time", 0.5f, "delay", 0.3f * i, "easetype", iTween.EaseType.easeOutBack));
				}
			} else {
				if(IsAnimate){
					Stars[i].gameObject.active = false;
				}else{
					Stars[i].SetSprite(StarClips.frameInfos[1].atlas, StarClips.frameInfos[1].index, false);
				}
			}
		}
	}

}
