/*
 * Moves an exSprite arrow back and forth along a direction chosen by its arrow type. Initialize
 * picks the unit direction, mirroring or rotating the sprite for some types, and records the
 * starting local position. Update then offsets from that recorded position by a curve sample,
 * scaled by 20 units.
 */
using UnityEngine;

[RequireComponent(typeof(exSprite))]
public class ArrowAnimation : MonoBehaviour {

	private exSprite sprite;
	public enum ArrowType
	{
		vertical,
		HorizontalRight,
		HorizontalLeft,
		diagonal,
	}
	
	[SerializeField] private ArrowType arrowType;
	[SerializeField] private AnimationCurve curve;
	[SerializeField] private float speed = 2.0f;
	
	private Vector3 animVector;
	private Vector3 currentVector;
	
	void Awake()
	{
		sprite = this.gameObject.GetComponent<exSprite>();
		
		arrowType = ArrowType.vertical;
		
		Initialize();
	}
	
	public void Initialize()
	{
		currentVector = transform.localPosition;
		switch(arrowType){
			case ArrowType.vertical:
				animVector = new Vector3(0,1,0);
				break;
			case ArrowType.HorizontalRight:
				animVector = new Vector3(-1,0,0);
				break;
			case ArrowType.HorizontalLeft:
				sprite.width = sprite.width * -1;
				sprite.Commit();
				animVector = new Vector3(1,0,0);
				break;
			case ArrowType.diagonal:
				sprite.transform.localEulerAngles = new Vector3(0,0,45);
				animVector = new Vector3(-1,-1,0);
				break;
			default:
				animVector = new Vector3(0,1,0);
				break;
		}
		// Normalizing turns the diagonal (-1,-1,0) into about (-0.707,-0.707,0), so every type
		// travels the same distance.
		animVector.Normalize();
		this.transform.localPosition = new Vector3(sprite.width/2 * animVector.x,sprite.height/2 * animVector.y,0f);

	}
	
	void Update () {
		// Time.time*speed wraps into [0,1), so with speed 2 a cycle lasts 0.5 s; at Time.time 1.3
		// the curve is sampled at 0.6.
		float chg = curve.Evaluate( Time.time * speed % 1.0f );
		this.transform.localPosition = currentVector + ( chg * animVector * 20.0f );
	}
}
