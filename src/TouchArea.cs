/*
 * Tests whether an input position falls inside a width-by-height rectangle centred on this object,
 * after projecting the rectangle's corners to screen space, and draws the same rectangle as an
 * editor gizmo.
 */
using UnityEngine;

public class TouchArea : MonoBehaviour
{
	[SerializeField]
	private float width;

	[SerializeField]
	private float height;

	/// <summary> 指定座標が範囲内かチェック </summary>
	public bool IsInTouchArea(Vector3 inputPosition, Camera targetCamera)
	{
		// The sizes are multiplied by the world scale: a width of 2 under a parent scale of 0.5
		// covers 1 world unit.
		float calcWidth = width * transform.lossyScale.x;
		float calcHeight = height * transform.lossyScale.y;
		float zPos = transform.position.z; // ワールド座標からスクリーン座標への変換で必要

		// スクリーン座標での範囲を矩形にして判定する
		Vector3 minPoint = targetCamera.WorldToScreenPoint(new Vector3(transform.position.x - calcWidth / 2f, transform.position.y - calcHeight / 2f, zPos));
		Vector3 maxPoint = targetCamera.WorldToScreenPoint(new Vector3(transform.position.x + calcWidth / 2f, transform.position.y + calcHeight / 2f, zPos));

		// The rectangle runs from the projected bottom-left corner to the projected top-right
		// corner. Only the input's x and y are tested.
		return new Rect(minPoint.x, minPoint.y, maxPoint.x - minPoint.x, maxPoint.y - minPoint.y).Contains(new Vector2(inputPosition.x, inputPosition.y));
	}

	private void OnDrawGizmos()
	{
		float calcWidth = width * transform.lossyScale.x;
		float calcHeight = height * transform.lossyScale.y;
		float zPos = transform.position.z;

		Gizmos.color = new Color(1.0f, 0.27f, 0.14f);
		Gizmos.DrawWireCube(new Vector3(transform.position.x, transform.position.y, zPos), new Vector3(calcWidth, calcHeight, 0f));
	}
}
