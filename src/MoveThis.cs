/*
 * Moves its object by a fixed vector every frame, in its own axes when Local is set and otherwise
 * in world axes. The speeds are not scaled by frame time, so they are in units per frame.
 */
using UnityEngine;

public class MoveThis : MonoBehaviour
{
	public float		TranslationSpeedX;
	public float		TranslationSpeedZ;
	public float		TranslationSpeedY	= 1.0f;
	public bool			Local				= true;
	
	void	Update()
	{
		if( Local )
			transform.Translate( new Vector3( TranslationSpeedX, TranslationSpeedY, TranslationSpeedZ ) );
		else
			transform.Translate( new Vector3( TranslationSpeedX, TranslationSpeedY, TranslationSpeedZ ), Space.World );
	}
}
