/*
 * Toggles background music and sound effects and keeps the on/off buttons in step with the flags
 * held by the Sounds singleton. Each setting has a pair of buttons, and one of each pair is
 * active: the On button while the flag is set, the Off button otherwise. Pressing the visible
 * button flips the flag, and AssignSettingsToButton then swaps which one is shown.
 */
using UnityEngine;

public class Menu_Setting : EX2D_GUIController
{
	public GameObject	ButtonSEOn;
	public GameObject	ButtonSEOff;
	public GameObject	ButtonBGMOn;
	public GameObject	ButtonBGMOff;

    public override void Open(string animationName)
    {
        base.Open(animationName);
        // 設定を反映
		AssignSettingsToButton();
	}


	protected override void PlayOpenAnimation(string animationName)
	{
		base.PlayOpenAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	protected override void PlayCloseAnimation(string animationName)
	{
		base.PlayCloseAnimation(animationName);
		EX2D_GUITransition.ExecAnimation(gameObject, animationName);
	}

	public void AssignSettingsToButton()
	{

		if(Singleton<Sounds>.I.m_IsBGMEnabled)
		{
			ButtonBGMOn.SetActiveRecursively(true);
			ButtonBGMOff.SetActiveRecursively(false);
		}
		else
		{
			ButtonBGMOn.SetActiveRecursively(false);
			ButtonBGMOff.SetActiveRecursively(true);
		}

		if(Singleton<Sounds>.I.m_IsSEEnabled)
		{
			ButtonSEOn.SetActiveRecursively(true);
			ButtonSEOff.SetActiveRecursively(false);
		}
		else
		{
			ButtonSEOn.SetActiveRecursively(false);
			ButtonSEOff.SetActiveRecursively(true);
		}
	}


    // オブジェクト内のボタンが押されたら呼ばれます
    public override void OnButtonPressed(EX2D_Button iButton)
    {
		switch (iButton.name)
		{
            // A visible BGMOff button means music is currently off, so pressing it enables music
            // and starts the menu track at once. BGMOn stops whatever music is playing.
            case "BGMOff": Singleton<Sounds>.I.m_IsBGMEnabled = true; Singleton<Sounds>.I.PlayBGM(BGMClips.BGM_Menu_DL); break;
            case "BGMOn": Singleton<Sounds>.I.m_IsBGMEnabled = false; Singleton<Sounds>.I.StopBGM(); break;
            case "SEOff": Singleton<Sounds>.I.m_IsSEEnabled = true; break;
            case "SEOn": Singleton<Sounds>.I.m_IsSEEnabled = false; break;
            case "Close": OnEscape(); break;
        }

        // 反映
        AssignSettingsToButton();
	}

	public override void OnEscape()
	{
		base.OnEscape();

		// Escape and the Close button both end here and close with the "DownOut" animation.
		Close("DownOut");
	}
}
