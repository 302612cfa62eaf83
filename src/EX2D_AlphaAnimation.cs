using UnityEngine;

public class EX2D_AlphaAnimation : MonoBehaviour
{
	private exSprite 		mSprite;
	public	Color 			mColor;

	public void Start ()
	{
		// Cached once; Update assumes an exSprite is on this object.
		mSprite = GetComponent<exSprite>();
	}
	
	// Update is called once per frame
	public void Update ()
	{
		// Reapplied every frame so an animated mColor shows on the sprite.
		mSprite.color = mColor;
	}
}
