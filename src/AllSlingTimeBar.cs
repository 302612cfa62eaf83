/*
 * Keeps the bar length in the _BarLength float of this renderer's own material instance, where the
 * shader reads it.
 */
using UnityEngine;

public class AllSlingTimeBar : MonoBehaviour
{
	Material _material;

	public float NormalizedLength
	{
		get { return _material.GetFloat("_BarLength"); }
		set { _material.SetFloat("_BarLength", value); }
	}

	void Awake()
	{
		_material = renderer.material;
	}
}
