/*
 * Shows the in-battle instruction text and charge gauge for a skill launch. SetLaunchType stores
 * the launch and effect types and lays out the display. Continuous skills hide the gauge and
 * centre the text, while charge skills show the gauge and move the text up. SetChargeGauge then
 * drives the gauge fill and the text, which reads the stored types, so SetLaunchType has to come
 * first for the text to match.
 */
using ex2D;
using ex2D.Detail;
using UnityEngine;

public class Menu_SkillLaunchHelper : EX2D_GUIController
{
	#region Serialized Fields

	[SerializeField]
	private TextMesh instructText;
	[SerializeField]
	private GameObject gauge;
	[SerializeField]
	private exSpriteBorder chargeBorder;
	#endregion
	#region Private Fields
	private SKILL_LAUNCH_TYPE launchType;
	private SKILL_EFFECT_TYPE effectType;
	/// <summary>
	/// Text position used while the gauge is shown: 10 units above centre, at the same depth as the
	/// continuous layout.
	/// </summary>
	private Vector3 offsetTextPos = new Vector3(0, 10, -1);
	#endregion
	#region Public
	public void SetLaunchType(SKILL_LAUNCH_TYPE launchType, SKILL_EFFECT_TYPE effectType)
	{
		this.launchType = launchType;
		this.effectType = effectType;

		switch (this.launchType)
		{
			case SKILL_LAUNCH_TYPE.CONTINUOUS:
				gauge.SetActive(false);
				instructText.transform.localPosition = new Vector3(0, 0, -1);
				SetText();
				break;
			case SKILL_LAUNCH_TYPE.CHARGE_WAIT:
				instructText.transform.localPosition = offsetTextPos;
				gauge.SetActive(true);
				// CHARGE_WAIT starts full and CHARGE_BONUS starts empty, so the first text
				// differs. A full gauge picks the ready text, and an empty one picks the waiting
				// text.
				SetChargeGauge(1);
				break;
			case SKILL_LAUNCH_TYPE.CHARGE_BONUS:
				instructText.transform.localPosition = offsetTextPos;
				gauge.SetActive(true);
				SetChargeGauge(0);
				break;
		}
	}

	public void SetChargeGauge(float normalizedValue)
	{
		// The clamped value becomes the border's horizontal scale. For example, 1.4 becomes 1 and
		// shows the ready text, and -0.2 becomes 0.
		normalizedValue = Mathf.Clamp(normalizedValue, 0, 1);
		chargeBorder.scale = new Vector2(normalizedValue, 1);
		chargeBorder.Commit();
		SetText(normalizedValue);
	}

	/// <summary>
	/// Text and colour depend on launch type, effect type and whether the gauge is full. For charge
	/// types, a full gauge gives red for FOCUS and green otherwise, and anything below 1 gives
	/// white waiting text. CONTINUOUS ignores the value, and types not listed leave the text
	/// unchanged.
	/// </summary>
	private void SetText(float normalizedValue = 0)
	{
		switch (launchType)
		{
			case SKILL_LAUNCH_TYPE.CONTINUOUS:
				if (effectType == SKILL_EFFECT_TYPE.FOCUS)
				{
					instructText.color = Color.white;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_CONTINUOUS.ToString());
				}
				else
				{
					instructText.color = Color.green;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_RECOVERY.ToString());
				}
				break;
			case SKILL_LAUNCH_TYPE.CHARGE_WAIT:
				if (normalizedValue >= 1 && effectType == SKILL_EFFECT_TYPE.FOCUS)
				{
					instructText.color = Color.red;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_FOCUS.ToString());
				}
				else if (normalizedValue >= 1)
				{
					instructText.color = Color.green;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_RECOVERY.ToString());
				}
				else
				{
					instructText.color = Color.white;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_CHARGE_WAIT.ToString());
				}
				break;
			case SKILL_LAUNCH_TYPE.CHARGE_BONUS:
				if (normalizedValue >= 1 && effectType == SKILL_EFFECT_TYPE.FOCUS)
				{
					instructText.color = Color.red;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_CHARGE_BONUS_MAX.ToString());
				}
				else if (normalizedValue >= 1)
				{
					instructText.color = Color.green;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_RECOVERY.ToString());
				}
				else
				{
					instructText.color = Color.white;
					instructText.text = GameString.GetStringInGame(Message.Ingame_msg.SKILL_INSTRUCT_CHARGE_BONUS.ToString());
				}
				break;
		}
	}
	#endregion
}
