/*
 * Declares serialized GameObject fields, each tagged with AutoSet through a different argument
 * form (a bool, a search type, or a search type with a bool), so that every form is exercised.
 */
using UnityEngine;

public class AutoAttachTest : MonoBehaviour {

	[AutoSet(false)]
	[SerializeField]
	private GameObject test;

	[SerializeField]
	[AutoSet(false)]
	private GameObject parent;

	[AutoSet(AutoSetSearchType.Parent)]
	[SerializeField]
	private GameObject test5;


	[AutoSet(true)]
	[SerializeField]
	private GameObject test4;


	[SerializeField]
	[AutoSet(AutoSetSearchType.SceneAll , true)]
	private GameObject test3;

	[SerializeField]
	[AutoSet(AutoSetSearchType.SceneAll , true)]
	private GameObject AutoAttacH;
	
}
