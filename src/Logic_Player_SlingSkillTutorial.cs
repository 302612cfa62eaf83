/*
 * Relays the result of a sling attack in the tutorial to caller-supplied callbacks. After either
 * result the component removes itself, so only the first reported result counts. The direction and
 * power passed on failure are not used.
 */
using UnityEngine;
using System;
using Message;

/**
 * スリングスキルのチュートリアル用スクリプト
 * スリングスキルが発動したら、UISlingVertTutorialに送ります
 **/ 
public class Logic_Player_SlingSkillTutorial : Logic_Character_Base {

	/// <summary>
	/// 攻撃方向
	/// </summary>
	public Vector3 AttackDirection;

	/// <summary>
	/// 攻撃込め量
	/// </summary>
	public float Power;

	public Action OnSuccess;

	public Action OnFailed;

	public override void Init(CharacterParameter parameter){}

	void Start() {
	}

	void OnDestroy () {
	}

	public void OnAttackSucceeded()
	{
		if(OnSuccess != null) {
			OnSuccess();
		}


		//もう使わないので、消します
		Destroy(this);
	}

	public void OnAttackFailed(Vector3 attackDirection, float power)
	{
		if(OnFailed != null)
		{
			OnFailed();
		}
		//もう使わないので、消します
		Destroy(this);
	}
}
