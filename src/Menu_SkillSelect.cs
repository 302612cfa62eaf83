/*
 * A popup menu that offers the player's sling skill or a cancel. Initialize fills in the skill
 * name, description and availability from the player's weapon parameters. Open locks input on the
 * in-game face menu, OnOpened slides the panel up from below, and Close slides it back down and
 * unlocks. Pressing the skill button closes the menu and hands a sling-skill start operation to
 * the stored player's operator, so Initialize must run before a press.
 */
using UnityEngine;

public class Menu_SkillSelect : EX2D_GUIController 
{
	//-----------------------------------------------------
	#region variables
	
	[SerializeField] private TextMesh slingSkillTitle;
	[SerializeField] private EX2D_Button slingSkillButton;
	[SerializeField] private EX2D_Button cancelButton;

	[SerializeField] private GameObject skillNameBg;
	[SerializeField] private AutoNewLineTextMesh autoNewLineText;

	[SerializeField] private TextMesh notenoughSling;
	
	private Player player;

	#endregion
	//-----------------------------------------------------
	#region delegation
	
	public override void OnButtonPressed (EX2D_Button iButton)
	{
		Debug.Log(iButton.name);
		// Buttons are matched by GameObject name, so a button sharing a name with slingSkillButton
		// always takes the first branch.
		if(iButton.name == slingSkillButton.name)
			OnSlingSkill();
		else if(iButton.name == cancelButton.name)
			OnCancel();
	}

	public override void Open (string animationName)
	{
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Lock(this);
		
		base.Open (animationName);
	}

	public override void OnOpened ()
	{
		// Shifts the panel 1000 units down, then tweens local y to 0 over 0.3 seconds.
		// base.OnOpened and the face menu refresh run only once the tween completes.
		this.transform.localPosition = Vector3Utils.AddY(transform.localPosition, -1000);
		iTween.MoveTo( gameObject, iTween.Hash("y", 0, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeInOutCubic, "oncomplete", 
			                                       (System.Action)(()=>{
				base.OnOpened();
				GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
			})));
	}
	
	public override void Close (string animationName = "None")
	{
		iTween.MoveTo( gameObject, iTween.Hash("y", -1000, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic, "time", 0.3f, "oncomplete", 
			                                       (System.Action)(()=>{
				base.OnClosed();
				GUIManager.GetMenu<Menu_FaceInGame>().UpdateUI();
		})));

		// Unlocks at once, while the slide-down is still running. base.OnClosed waits for the
		// tween to finish.
		GUIManager.GetMenu<Menu_FaceInGame>().InputLocker.Unlock(this);
	}
	
	#endregion
	//-----------------------------------------------------
	#region behaviour
	
	public void Initialize(Player player)
	{
		this.player = player;
		slingSkillButton.gameObject.SetActive(true);

		// check have weapon
		if(player.Parameter.WeaponParam.HaveSling)
		{
			// set skill name
			skillNameBg.SetActive(true);
			// Only the weapon's first skill is shown.
			SkillModel skillModel = player.Parameter.WeaponParam.Skills[0];
			slingSkillTitle.text = skillModel.name;
			// Each "<BR>" marker in the description becomes a line break.
			autoNewLineText.text = skillModel.description.Replace("<BR>", "\n");
	
			// check skill availiable
			if(player.Status.IsAvailableSlingSkill())
			{
				slingSkillButton.SetGrayScale(false);
				slingSkillButton.collider.enabled = true;
				notenoughSling.renderer.enabled = false;
			}
			else
			{
				slingSkillButton.SetGrayScale(true);
				slingSkillButton.collider.enabled = false;
				notenoughSling.renderer.enabled = true;
				notenoughSling.text = GameString.GetStringInGame("SKILL_NOT_ENOUGH_SP");
			}
		}
		else
		{					
			slingSkillTitle.text = string.Empty;
			autoNewLineText.text = string.Empty;

			// A weapon with exactly this name gets the WEAPON_NOT_HAVE message. Any other name
			// gets SKILL_NOT_HAVE.
			if(player.Parameter.WeaponParam.Name == "w_g_1000_01")
				notenoughSling.text = GameString.GetStringInGame("WEAPON_NOT_HAVE");
			else
				notenoughSling.text = GameString.GetStringInGame("SKILL_NOT_HAVE");

			slingSkillButton.SetGrayScale(true);
			slingSkillButton.collider.enabled = false;
			skillNameBg.SetActive(false);
		}
	}

	/// <summary>
	/// when slingSkillButton pressed
	/// </summary>
	private void OnSlingSkill()
	{
		this.Close();

		PlayerSlingSkillStartOperation op = new PlayerSlingSkillStartOperation();
		op.SkillMode = PLAYER_SKILL_MODE.SLING_SKILL;
		player.Operator.ExecuteOperations(new Operation[]{ op });
	}

	/// <summary>
	/// when cancelButton pressed
	/// </summary>
	private void OnCancel()
	{
		this.Close();
	}
	#endregion
}
