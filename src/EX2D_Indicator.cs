/*
 * Pins a 2D marker over a world-space owner. At Start it moves itself under the indicator manager
 * and renders its sprites through that manager's camera. Each frame it turns the owner's world
 * position into main-camera viewport coordinates, adds Margin, and writes x and y to an
 * exViewportPosition. Once the owner is gone, the marker destroys itself.
 */
using UnityEngine;

public class EX2D_Indicator : MonoBehaviour
{
    public Vector2 Margin;
    public float ZPosition;

    public Transform OwnerTransform;
    
    private exViewportPosition mViewPortPosition;

	// Use this for initialization
	private void Start ()
	{
	    if (OwnerTransform == null)
	    {
	        // The owner defaults to the parent as it is at Start, read before the reparent below
	        // replaces it.
	        OwnerTransform = transform.parent;
	    }

		mViewPortPosition = GetComponent<exViewportPosition>();
        if (mViewPortPosition == null)
        {
            mViewPortPosition = gameObject.AddComponent<exViewportPosition>();
        }

	    transform.parent = EX2D_IndicatorManager.GetInstance().transform;
        GetComponent<exSpriteBase>().renderCamera = EX2D_IndicatorManager.GetInstance().RenderCamera;

	    var sprites = GetComponentsInChildren<exSpriteBase>();
	    foreach (var sprite in sprites)
	    {
	        sprite.renderCamera = EX2D_IndicatorManager.GetInstance().RenderCamera;
	    }
	}
	
	// Update is called once per frame
	private void Update ()
	{
	    if (OwnerTransform == null)
	    {
	        Destroy(gameObject);
            return;
	    }

	    var viewPortPos = Camera.mainCamera.WorldToViewportPoint(OwnerTransform.position);
	    viewPortPos += (Vector3)Margin;
	    mViewPortPosition.x = viewPortPos.x;
	    mViewPortPosition.y = viewPortPos.y;
	}
}
