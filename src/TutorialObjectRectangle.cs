/*
 * Editor-only marker that draws a wire box of the serialized size around this object, moved by an
 * offset, and exposes both values through read-only properties.
 */
using UnityEngine;

public class TutorialObjectRectangle : MonoBehaviour
{
	[SerializeField]
	private Vector2 _size;

	[SerializeField]
	private Vector3 _Offset;

	private void OnDrawGizmos()
	{
		float calcWidth = size.x * transform.lossyScale.x;
		float calcHeight = size.y * transform.lossyScale.y;
		// The offset is scaled per axis, so it follows a non-uniform world scale.
		Vector3 calcOffset = Vector3.Scale(_Offset, transform.lossyScale);

		Gizmos.color = new Color(0.5f, 0.2f, 0.9f, 1f);
		Gizmos.DrawWireCube(transform.position + calcOffset, new Vector3(calcWidth, calcHeight, 0.1f));
	}

	public Vector2 size { get { return _size; } }
	public Vector3 Offset { get { return _Offset; } }
}
