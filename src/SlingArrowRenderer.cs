/*
 * Scales a sprite border's height to show how far the sling arrow is pulled.
 */
using UnityEngine;

/// <summary>
/// 本来のスリング矢印
/// </summary>
public class SlingArrowRenderer : MonoBehaviour {

    exSpriteBorder CacheBorder;
    readonly float MAX_LENGTH = 400.0f;

    void Awake()
    {
        CacheBorder = GetComponent<exSpriteBorder>();
    }

	public void SetActive(bool flag)
	{
		gameObject.SetActive (flag);
	}

	public void SetLength( float percent )
	{
		// A percent of 0.5 gives a height of 200; Awake must have cached the border first.
		CacheBorder.height = MAX_LENGTH * percent;
		CacheBorder.Commit();
	}
}
