/*
 * Test component with a reference field and an array field, both tagged AutoSet.
 */
using UnityEngine;

public class AutoAttachArrayTest : MonoBehaviour
{
	[SerializeField]
	[AutoSet]
	private AutoAttachTest testtest;

	[AutoSet(true)][SerializeField] private GameObject[] zzz;
}
