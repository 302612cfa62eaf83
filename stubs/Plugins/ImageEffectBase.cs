// Stand-in of the Standard Assets image-effect base class (ImageEffectBase).
using UnityEngine;

/// <summary>An effect on a camera drawn with a material made from shader; it turns itself off without a shader.</summary>
[RequireComponent(typeof(Camera))]
public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	Material material_;

	protected virtual void Start()
	{
		if (shader == null) enabled = false;
	}

	protected Material material
	{
		get {
			if (material_ == null) {
				material_ = new Material(shader);
				material_.hideFlags = HideFlags.HideAndDontSave;
			}
			return material_;
		}
	}

	protected virtual void OnDisable()
	{
		if (material_ != null) DestroyImmediate(material_);
	}
}
