using UnityEngine;
using Xunit;

public class OrientationTests
{
	// The UIScene's GUI camera (orthographic, at the origin) with its GUIManager, the OrientationManager, and a
	// header under GUI placed by a PositionOrientationHandler: top centre in portrait, right middle in landscape.
	// The phone is held upright; the first frame has run.
	static GameObject Scene()
	{
		UnityHost.Reset();
		UnityHost.SetScreenSize(640, 1136);
		GameObject header = null;
		UnityHost.RegisterScene("UIScene", () => {
			var gui = Scenes.Obj("GUI");
			var camera = gui.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = OrientationManager.PORTRAITCAMERASIZE;
			Scenes.Add<GUIManager>(gui);
			Scenes.Add<SceneManager>(Scenes.Obj("SceneManager"));
			Scenes.Add<OrientationManager>(Scenes.Obj("OrientationManager"));
			header = Placed(Scenes.Obj("Header", gui), gui.transform);
		});
		UnityHost.LoadFirstScene("UIScene");
		UnityHost.RunFrame();
		return header;
	}

	static GameObject Placed(GameObject g, Transform root)
	{
		Scenes.Add<PositionOrientationHandler>(g, "m_Root", root, "portraitPosition", new Vector2(0.5f, 1f),
			"landscapePosition", new Vector2(1f, 0.5f));
		return g;
	}

	static void At(float x, float y, GameObject g)
	{
		Assert.Equal(x, g.transform.position.x, 2);
		Assert.Equal(y, g.transform.position.y, 2);
	}

	[Fact]
	public void TurningThePhoneLaysTheGUIOutForLandscapeOnlyWhileAutoRotationIsOn()
	{
		var header = Scene();

		Assert.Equal(OrientationManager.Orientation.PORTRAIT, OrientationManager.I.CurrentMode);
		At(0f, 400f, header);

		// Turning is allowed after the opening movie, and locked where the game locks it.
		OrientationManager.I.EnableScreenAutoRotation(true);
		OrientationManager.I.EnableScreenAutoRotation(false);
		UnityHost.RotateDevice(ScreenOrientation.LandscapeLeft);
		UnityHost.RunFrame();

		Assert.Equal(OrientationManager.Orientation.PORTRAIT, OrientationManager.I.CurrentMode);
		At(0f, 400f, header);

		OrientationManager.I.EnableScreenAutoRotation(true);
		UnityHost.RunFrame();

		Assert.Equal(OrientationManager.Orientation.LANDSCAPE, OrientationManager.I.CurrentMode);
		// Half the landscape view's width: 225 * 1136 / 640.
		At(399.375f, 0f, header);
	}

	[Fact]
	public void AHandlerShownAfterATurnIsPlacedAtOnceAndAHiddenOneStopsFollowing()
	{
		var header = Scene();
		header.SetActive(false);
		OrientationManager.I.EnableScreenAutoRotation(true);
		UnityHost.RotateDevice(ScreenOrientation.LandscapeRight);
		UnityHost.RunFrame();

		var badge = Scenes.Obj("Badge", GameObject.Find("GUI"));
		badge.SetActive(false);
		Placed(badge, badge.transform.parent);
		badge.SetActive(true);

		At(399.375f, 0f, badge);
		At(0f, 400f, header);
	}
}
