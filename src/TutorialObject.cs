/*
 * Marks a scene object as a tutorial target: it registers itself by type at Start only if the
 * tutorial is already enabled, and it removes the blocker and arrow the manager adds.
 */
using UnityEngine;

/// <summary>
/// チュートリアル対象にするオブジェクトに付与
/// Start時にTutorialManagerにオブジェクトを登録する
/// </summary>
public class TutorialObject : MonoBehaviour {
	public TutorialObjectTypes type;
	public InstructionArrow.ArrowType arrowType;

	void Start() {
		if( TutorialManager.I.TutorialEnabled ) {
			TutorialManager.I.Register (type, gameObject);
		}
	}

	public void RemoveTutorialComponents() {
		if( GetComponent<ButtonInputBlocker>() ) Destroy( GetComponent<ButtonInputBlocker>() );
		if( GetComponent<InstructionArrow>() ) Destroy( GetComponent<InstructionArrow>() );
	}
}
