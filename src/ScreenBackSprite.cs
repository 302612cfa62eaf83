/*
 * Scales the sprite every frame to fill the GUI camera's vertical view while keeping the texture's
 * aspect ratio, then multiplies the result by _scaleOffset.
 */
using UnityEngine;

public class ScreenBackSprite : MonoBehaviour {

	// Use this for initialization
	void Start () {
    UpdateScale();
	}
	
	// Update is called once per frame
	void Update () {
    UpdateScale();
	}

  void UpdateScale(){

    float imageAspect = (float)this.renderer.material.GetTexture ("_MainTex").width / this.renderer.material.GetTexture ("_MainTex").height;
    // An orthographic size of 5 shows 10 units of height, so a 2:1 texture becomes 20 by 10 before
    // the offset is applied.
    Vector2 spriteScale = new Vector2 ( 
                                       + Singleton<GUIManager>.I.GUICamera.orthographicSize * imageAspect * 2f,
                                       + Singleton<GUIManager>.I.GUICamera.orthographicSize * 2f                  
                                      );
    this.transform.localScale = new Vector3 (
                                             spriteScale.x * _scaleOffset.x, 
                                             spriteScale.y * _scaleOffset.y , 
                                             1.0f
                                            );

  }

  public Vector2 _scaleOffset = Vector2.one;

}
