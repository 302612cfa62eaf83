/*
 * ExecuteInEditMode lets Unity call this component's Awake and Update outside play mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StageEditorSystems : MonoBehaviour
{
	void Awake()
	{
	}

	void Update()
	{
	}
}
