/*
 * Spawns an arrow sprite from a prefab as a child of this object, points it according to an
 * ArrowType, and bobs it along that direction just outside a target sprite. Initialize must run
 * first: it loads the prefab, reads the curve and sprite, computes the margin and direction, and
 * places the arrow for the first time. Update repeats the same position formula each frame, but
 * only once the sprite exists. Disabling the component destroys it, and OnDestroy then destroys
 * the spawned arrow object.
 */
using System;
using UnityEngine;
using ex2D;

/// <exclude/>
public class InstructionArrow : MonoBehaviour
{
	public enum ArrowType
	{
		VerticalUp,
		VerticalDown,
		HorizontalRight,
		HorizontalLeft,

		DiagonalLeftUp,
		DiagonalRightUp,
		DiagonalLeftDown,
		DiagonalRightDown,
	}

	[SerializeField]
	private string arrowPrefabPath = "Prefabs/UI/InstructionArrow";

	public GameObject	arrow;

	private AnimationCurve	curve;

	private float	speed = 2f;

	/// <summary>
	/// Unit direction the arrow moves along; its sign on each axis also picks which side of the
	/// target the margin places it on.
	/// </summary>
	private Vector3	animVector;

	/// <summary>
	/// Sum of the target's and the arrow's mesh bounds maximum in x and y; scaled by animVector, it
	/// puts the arrow just past the target's edge.
	/// </summary>
	private Vector3	margin;

	private exSprite	sprite;

	void OnDisable()
	{
		// Destroying the component triggers OnDestroy, which also removes the arrow object.
		Destroy(this);
	}

	public void Initialize(exSprite targetSprite, ArrowType type)
	{
		arrow = Instantiate(Resources.Load(arrowPrefabPath)) as GameObject;
		// The arrow stays hidden until its first animated position is computed at the end of
		// Initialize.
		arrow.renderer.enabled = false;
		arrow.transform.parent = this.transform;
		arrow.transform.localPosition = Vector3.zero;

		curve = arrow.GetComponent<AnimationCurveParam>().curve;
		sprite = arrow.GetComponent<exSprite>();

		Vector2 vec2Margin = new Vector2(targetSprite.meshFilter.mesh.bounds.max.x, targetSprite.meshFilter.mesh.bounds.max.y);
		Vector2 vec2Size = new Vector2(sprite.meshFilter.mesh.bounds.max.x, sprite.meshFilter.mesh.bounds.max.y);
		// Example: a target max corner of (50, 30) and an arrow max corner of (10, 10) give a
		// margin of (60, 40, 0).
		margin = new Vector3(vec2Margin.x + vec2Size.x, vec2Margin.y + vec2Size.y, 0f);

		// Any value not listed falls back to the VerticalDown direction without touching the
		// sprite's scale or rotation.
		switch (type)
		{
			case ArrowType.VerticalUp:
				animVector = new Vector3(0, -1, 0f);
				sprite.scale = new Vector2(1f, 1f);
				sprite.Commit();
				break;
			case ArrowType.VerticalDown:
				animVector = new Vector3(0, 1, 0f);
				sprite.scale = new Vector2(1f, -1f);
				sprite.Commit();
				break;
			case ArrowType.HorizontalLeft:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
				animVector = new Vector3(-1, 0, 0f);
				break;
			case ArrowType.HorizontalRight:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
				animVector = new Vector3(1, 0, 0f);
				break;

			case ArrowType.DiagonalLeftUp:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, 135f);
				sprite.scale = new Vector2(1f, -1f);
				sprite.Commit();
				animVector = new Vector3(-1f, -1f, 0f);
				break;
			case ArrowType.DiagonalLeftDown:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
				animVector = new Vector3(-1f, 1f, 0f);
				sprite.scale = new Vector2(1f, -1f);
				sprite.Commit();
				break;
			case ArrowType.DiagonalRightUp:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, 45f);
				animVector = new Vector3(1f, -1f, 0f);
				break;
			case ArrowType.DiagonalRightDown:
				sprite.transform.localEulerAngles = new Vector3(0f, 0f, 135f);
				sprite.scale = new Vector2(1f, 1f);
				sprite.Commit();
				animVector = new Vector3(1f, 1f, 0f);
				break;
			default:
				animVector = new Vector3(0, 1, 0f);
				break;
		}

		// A diagonal such as (-1, -1) becomes about (-0.707, -0.707), so diagonal arrows swing the
		// same 20 units as straight ones; the margin is scaled by the same factors.
		animVector.Normalize();
		// Time.time * speed % 1 gives a phase from 0 to 1 that repeats every 0.5 s at speed 2; for
		// example t = 1.3 gives 2.6 % 1 = 0.6. With VerticalUp and margin (60, 40), y is -40 - 20
		// * curve(0.6), and z is fixed at -500.
		float ofs = curve.Evaluate(Time.time * speed % 1f);
		sprite.transform.localPosition = animVector * ofs * 20 + new Vector3(margin.x * animVector.x, margin.y * animVector.y, -500f);
		sprite.renderer.enabled = true;
	}

	void Update()
	{
		// sprite stays null until Initialize runs, so nothing moves before that.
		if (sprite != null)
		{
			float ofs = curve.Evaluate(Time.time * speed % 1f);
			sprite.transform.localPosition = animVector * ofs * 20f + new Vector3(margin.x * animVector.x, margin.y * animVector.y, -500f);
		}
	}

	void OnDestroy()
	{
		Destroy(sprite.gameObject);
	}
}
