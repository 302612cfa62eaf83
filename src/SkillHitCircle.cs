/*
 * Toggles only the mesh renderer, hiding the circle while its object stays active.
 */
using UnityEngine;

public class SkillHitCircle : MonoBehaviour 
{
	public void setActive(bool flag)
	{
		MeshRenderer meshRendere = GetComponent<MeshRenderer>();
		meshRendere.enabled = flag;
	}
}
