/*
 * Plays the opening movie and then hands off to the opening menu. Awake prepares the UI music, and
 * Start does two things. With no cookie, it queues staggered downloads of the talk images. It also
 * starts a coroutine that plays the full-screen movie only on a first run, meaning there is no
 * battle save, no lobby load and no cookie. The coroutine then opens Menu_Opening, closes this
 * panel and frees the screen orientation.
 */
using UnityEngine;
using System.Collections;

public class Menu_Movie : EX2D_GUIController
{
	readonly string[] REQ_DOWNLOAD_IMAGE_PATH = new[] {
		"talk/erie_languid.png",
		"talk/erie_normal.png",
		"talk/erie_serious.png",
		"talk/erie_sleep.png",
		"talk/erie_smile.png",
		"talk/erie_kirakira.png",
		"talk/erie_smile2.png",
		"talk/erie_anger.png",
		"talk/erie_think.png",
		"talk/erie_surprise.png",

		"talk/boris_lough.png",
		"talk/boris_normal.png",
		"talk/boris_smile.png",
	};

	/// <summary>
	/// Static, so it is shared by all instances, but each coroutine run overwrites it before
	/// reading it.
	/// </summary>
	static bool m_PlayedAnimation = false;

	void Awake()
	{
		Singleton<Sounds>.I.PrepareUIBGM();
	}

	void Start()
	{
		LoadInitAssets();

		StartCoroutine(PlayVideoCoroutine());
	}

	void LoadInitAssets(){
		if (CookieManager.HasCookie())
		{
			return;
		}


		for(int i = 0; i < REQ_DOWNLOAD_IMAGE_PATH.Length; i++){
			// Requests are spaced 0.4 s apart, so the last of the 13 paths (index 12) starts after
			// 4.8 s.
			Singleton<HTTPRequest2>.I.LoadImage(REQ_DOWNLOAD_IMAGE_PATH[i], delay: 0.4f * i);
		}
	}
	IEnumerator PlayVideoCoroutine()
	{
		// A battle save key or a lobby load counts as already played and skips the movie.
		m_PlayedAnimation = PlayerPrefs.HasKey(SerializeHelper.BATTLE_SAVE_DATA) || Singleton<LoginManager>.I.IsLoadingLobbyScene;

		if (!m_PlayedAnimation)
		{
			var mode = FullScreenMovieControlMode.Hidden;
			// With a cookie the movie is skipped too, and control falls straight through to
			// opening the next menu.
			if (!CookieManager.HasCookie())
			{
				// do not skip when first time.
				yield return null; // to flush Screen touch event

				Handheld.PlayFullScreenMovie("op_movie.mp4", Color.black, mode, FullScreenMovieScalingMode.AspectFill);
				yield return new WaitForEndOfFrame();
				yield return new WaitForSeconds(3.0f);
				m_PlayedAnimation = true;

				Native.TrackPageView(Native.PAGE_OP, "E");
			}
		}

		// The next menu is opened before this panel closes.
		GUIManager.GetMenu<Menu_Opening>().OpenPanel();

		this.ClosePanel();
		// All four orientations are allowed again once the movie is done.
		Screen.orientation = ScreenOrientation.AutoRotation;
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToLandscapeLeft = true;
		Native.unlockOrientation();
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}
}
