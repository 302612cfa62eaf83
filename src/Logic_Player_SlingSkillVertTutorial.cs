/*
 * Relays the result of a vertical sling attack in the tutorial to callbacks and logs each attempt.
 * Success removes the component. Failure leaves it attached, so it keeps reporting on later
 * attempts until one succeeds.
 */
using UnityEngine;
using System;
using Message;

/**
 * スリングスキルのチュートリアル用スクリプト
 * スリングスキルが発動したら、UISlingVertTutorialに送ります
 **/ 
public class Logic_Player_SlingSkillVertTutorial : Logic_Character_Base {

	/// <summary>
	/// 攻撃方向
	/// </summary>
	public Vector3 AttackDirection;

	/// <summary>
	/// 攻撃込め量
	/// </summary>
	public float Power;

	/// <summary>
	/// チュートリアル成功時に動かすアクション
	/// </summary>
	public Action OnSuccess;

	/// <summary>
	/// チュートリアル失敗時に動かすアクション
	/// </summary>
	public Action OnFailed;


	public override void Init(CharacterParameter parameter){}

	void Start() {
	}

	void OnDestroy () {
	}
	
	public void OnAttackSucceeded()
	{
		Debug.Log("****tutorial attack success");
		if(OnSuccess != null) {
			OnSuccess();
		}

		//もう使わないので、消します
		Destroy(this);
	}

	/// <summary>
	/// Unlike success, this does not destroy the component, so OnFailed can fire many times.
	/// </summary>
	public void OnAttackFailed(Vector3 attackDirection, float power)
	{
		Debug.Log("****tutorial attack failure: " + attackDirection + "," + power);
		if(OnFailed != null)
		{
			OnFailed();
		}
	}
}
