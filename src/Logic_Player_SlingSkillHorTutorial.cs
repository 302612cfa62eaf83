/*
 * Watches the player's move direction each physics step during the horizontal sling tutorial. It
 * reports through callbacks whether the aim is within 10 degrees of AttackDirection, or off to the
 * left or right. Success fires OnSuccess and removes this component.
 */
using UnityEngine;

/**
 * 横持ちスリングスキルの、向きで判定するチュートリアル用
 * スリングスキルが発動したら、UISlingHorTutorialへ送ります
 **/
public class Logic_Player_SlingSkillHorTutorial : Logic_Character_Base {

	//現在補正ありか
	private bool isTooLeft;
	private bool isTooRight;

	private Player Owner;

	//向くべき方向
	public Vector3 AttackDirection;

	public System.Action OnSuccess;

	/// <summary>
	///	左を向きすぎた時
	/// </summary>
	public System.Action OnTooLeft;

	/// <summary>
	///	右を向きすぎた時
	/// </summary>
	public System.Action OnTooRight;

	public override void Init (CharacterParameter chara) {}

	void Awake () {
		Owner = GetComponent<CharacterBase>() as Player;
	}

	void Start () {
		// Runs the same check as FixedUpdate, so an aim that already matches succeeds at once. For
		// example, a MoveDir of (1,0,0) against an AttackDirection of (0,0,1) is 90 degrees off
		// and has a larger x, so OnTooRight fires once.
		if(Vector3.Angle(Owner.Move.MoveDir, AttackDirection) <= 10) {
			OnCorrectDirection();
		} else if (Owner.Move.MoveDir.x > AttackDirection.x && !isTooLeft) {
			isTooLeft = true;
			isTooRight = false;
			OnTooRight();
		} else if (Owner.Move.MoveDir.x < AttackDirection.x && !isTooRight) {
			isTooRight = true;
			isTooLeft = false;
			OnTooLeft();
		}
	}

	void OnDestroy () {
	}

	void FixedUpdate () {

		if(Vector3.Angle(Owner.Move.MoveDir, AttackDirection) <= 10) {
			OnCorrectDirection();
		} else if (Owner.Move.MoveDir.x > AttackDirection.x && !isTooLeft) {
			isTooLeft = true;
			isTooRight = false;
			OnTooRight();
		} else if (Owner.Move.MoveDir.x < AttackDirection.x && !isTooRight) {
			isTooRight = true;
			isTooLeft = false;
			OnTooLeft();
		}
	}

	void OnCorrectDirection() {

		if(OnSuccess != null) {
			OnSuccess();
		}

		//必要なくなったので、消してOK
		enabled = false;
		Destroy (this);
	}
}
