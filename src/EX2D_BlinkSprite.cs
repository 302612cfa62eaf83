/*
 * Switches a sprite's material to the ex2D blink shader and feeds it the Inspector's colors,
 * intensity bounds and duration. The target defaults to this object, and Start applies the change
 * when playAutomatically is set.
 */
using UnityEngine;

public class EX2D_BlinkSprite : MonoBehaviour
{
	[SerializeField]
	GameObject	spriteObject;
	[SerializeField]
	Color glowColor = Color.white;
	[SerializeField]
	Color tintColor = Color.white;
	[SerializeField]
	float upperIntensity = 1.0f;
	[SerializeField]
	float lowerIntensity;
	[SerializeField]
	float duration = 1.0f;
	[SerializeField]
	bool playAutomatically;
	
	private void Awake()
	{
		if( null == spriteObject)
		{
			spriteObject = gameObject;
		}
	}

	public void Start ()
	{
		if(playAutomatically)
			Play();
	}
	
	void Play ()
	{
		// The parameters are set after the shader swap so they land on the blink shader's
		// properties.
		spriteObject.renderer.material.shader = Shader.Find("ex2D/Alpha Blended Blink");
		spriteObject.renderer.material.SetColor("_GlowColor", glowColor);
		spriteObject.renderer.material.SetColor("_TintColor", tintColor);
		spriteObject.renderer.material.SetFloat("_UpperIntensity", upperIntensity);
		spriteObject.renderer.material.SetFloat("_LowerIntensity", lowerIntensity);
		spriteObject.renderer.material.SetFloat("_Duration", duration);
	}
}
