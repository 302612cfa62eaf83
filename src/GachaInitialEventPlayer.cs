/*
 * Plays the first-visit opening of the gacha menu, or skips it when the shop model says it has
 * already been seen. In the full path, a coroutine hides the menu UI and brings the display car
 * and camera in. It then shows the page, opens the showcase, equipment list and slime panels, and
 * finishes with the car opening and the slime running in. Sound effects and the change to menu
 * music are scheduled with Invoke by method name. The caller's onFinished runs from the showcase's
 * open callback, not when the coroutine ends.
 */
using System.Collections;

using UnityEngine;

public class GachaInitialEventPlayer : MonoBehaviour
{
	public void StartInitialEvent(Menu_Gacha menu_gacha, ShopItemsModel shopItemsModel, System.Action onFinished)
	{
		// A model that is not on its first viewing skips the animation; onFinished then runs
		// synchronously before this method returns.
		if (!shopItemsModel.firstWatching)
		{
			SkipInitialEvent(menu_gacha);

			if (onFinished != null)
			{
				onFinished();
			}
	
			return;
		}

		StartCoroutine(InitialEventCoroutine(menu_gacha, onFinished));
	}

	private void SkipInitialEvent(Menu_Gacha menu_gacha)
	{
		// Skipping only activates the page; nothing else in the menu is hidden or moved.
		menu_gacha.PageLocator.gameObject.SetActive(true);
	}

	private IEnumerator InitialEventCoroutine(Menu_Gacha menu_gacha, System.Action onFinished)
	{
		Sounds.I.PlayBGM(BGMClips.BGM_GachaOp_DL);
		// Schedules the switch to menu music 2 seconds before the opening track ends; Invoke finds
		// FadeInMenuBGM by its name string, so renaming that method silently breaks it.
		Invoke("FadeInMenuBGM", Sounds.I.GetCurrentBgmLength() - 2f);

		menu_gacha.HideUI();

		menu_gacha.gachaShowCase.HideWithoutCar();
		menu_gacha.m_GachaEquipmentListDisplay.Hide();
		menu_gacha.GachaSlimeHige.Hide();
		menu_gacha.gachaShowCase.SetDisplayCarInitialTransform();

		GachaController gacha_controller = GUIBgManager.I.GetGachaController();

		var cameraObj = gacha_controller.GetChildCamera();

		// Appear is started without waiting, so it runs alongside the camera approach that is
		// awaited next.
		StartCoroutine(menu_gacha.gachaShowCase.gachaDisplayCar.Appear());

		yield return StartCoroutine(menu_gacha.gachaShowCase.gachaDisplayCar.AppearCamera(cameraObj));

		// The camera is handed back to the controller only after AppearCamera completes.
		gacha_controller.SetCameraChild(cameraObj);

		menu_gacha.gachaShowCase.SetDisplayCarUITransform();

		menu_gacha.PageLocator.gameObject.SetActive(true);

		// The break and open sounds are timed to the car's motion: 0.75 seconds after the page
		// appears and 0.2 seconds after MoveStart finishes.
		Invoke("PlayBreakSE", 0.75f);

		yield return StartCoroutine(menu_gacha.gachaShowCase.gachaDisplayCar.MoveStart());

		Invoke("PlayOpenSE", 0.2f);

		menu_gacha.Background.GetComponent<ToggleColorTweener>().PlayTween("Show", null);

		menu_gacha.m_GachaEquipmentListDisplay.SetPopupTweenCenter(menu_gacha.gachaShowCase.ShowCaseCenterPosition);
		menu_gacha.m_GachaEquipmentListDisplay.StartOpen(() => {}, true);

		menu_gacha.GachaSlimeHige.Wait();
		menu_gacha.GachaSlimeHige.SetPopupTweenCenter(menu_gacha.gachaShowCase.ShowCaseCenterPosition);
		menu_gacha.GachaSlimeHige.StartOpen(() => {}, true);

		menu_gacha.SetEquipmentsForAds();

		// onFinished fires when the showcase finishes opening, so the caller may resume while the
		// car is still opening and the slime is running in.
		menu_gacha.gachaShowCase.StartOpen(
			() =>
			{
				if (onFinished != null)
				{
					onFinished();
				}
			}
		, true);

		yield return StartCoroutine(menu_gacha.gachaShowCase.gachaDisplayCar.Open());

		// Idle is set only after RunIn completes.
		yield return (StartCoroutine(menu_gacha.GachaSlimeHige.RunIn()));

		menu_gacha.GachaSlimeHige.Idle();
	}
	
	private void FadeInMenuBGM()
	{
		Sounds.I.StopBGM();
		Sounds.I.FadeInBGM(BGMClips.BGM_Menu_DL, 1f);
	}

	private void PlayBreakSE()
	{
		Sounds.I.PlayUISE(Sounds.I.UISEParameter.GachaCarBreak);
	}

	private void PlayOpenSE()
	{
		Sounds.I.PlayUISE(Sounds.I.UISEParameter.GachaCarOpen);
	}
}
